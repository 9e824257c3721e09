/*
 * Common contract for input, hidden and output neurons, which layers store and MLP calls without
 * knowing the kind.
 */
namespace Multilayer_NN_lib
{
    interface iNeuron
    {
        double Get_Y();
        void Set_Y(double value);
        double RecalculateSigma();
        bool isConnected(iNeuron Neuron);
        Input GetInput(iNeuron n);
        Input GetInput(int i);
        void AddSigma(double value);
        void UpdateWeights();
    }
}

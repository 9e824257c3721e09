/*
 * Holds one layer's neurons: the one-argument constructor makes an input layer of Input_Neurons,
 * and the other makes hidden or output neurons wired to every neuron of PrevLayer. Each neuron
 * gets its own bias link to a new Input_Neuron with value 1, and that link's weight starts random
 * like the others.
 */
namespace Multilayer_NN_lib
{
    class Layer
    {
        iNeuron[] _neurons;

        public Layer(int NumberOfNeurons)
        {
            // The array's runtime type is Input_Neuron[], so storing a different neuron type into
            // _neurons would throw ArrayTypeMismatchException.
            _neurons = new Input_Neuron[NumberOfNeurons];
            for (int i = 0; i < NumberOfNeurons; i++)
                _neurons[i] = new Input_Neuron();
        }
        public Layer(Layer PrevLayer, int NumberOfNeurons, ActivationFunctionDel ActivationFunctionDelegate, ActivationFunctionDel ActivationFunctionDerivativeDelegate, double LearningRate, bool isOutputLayer)
        {
            if (!isOutputLayer)
            {
                _neurons = new Hidden_Neuron[NumberOfNeurons];
                for (int i = 0; i < NumberOfNeurons; i++)
                    _neurons[i] = new Hidden_Neuron(PrevLayer, LearningRate, ActivationFunctionDelegate, ActivationFunctionDerivativeDelegate,new Input(new Input_Neuron(1)));
            }
            else
            {
                _neurons = new Output_Neuron[NumberOfNeurons];
                for (int i = 0; i < NumberOfNeurons; i++)
                    _neurons[i] = new Output_Neuron(PrevLayer, LearningRate, ActivationFunctionDelegate, ActivationFunctionDerivativeDelegate, new Input(new Input_Neuron(1)));
            }
        }
        public iNeuron this[int n]
        {
            get { return _neurons[n]; }
        }
        public int NumberOfNeurons
        {
            get { return _neurons.Length; }
        }
    }
}

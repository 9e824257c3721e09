/*
 * Input_Neuron is a neuron with no inputs whose output is whatever Set_Y stores; it serves both
 * for input-layer values and, built with 1, as each neuron's bias source. Its learning members do
 * nothing, so backpropagation stops at it. Input is one weighted link from a source neuron to the
 * neuron that owns the link.
 */
using System;

namespace Multilayer_NN_lib
{
    class Input_Neuron : iNeuron
    {
        double _y;
        double _sigmaSum;
        public Input_Neuron()
        { }
        public Input_Neuron(double Value)
        {
            _y = Value;
        }
        public void AddSigma(double value)
        {
            _sigmaSum += value;
        }
        /// <summary>
        /// Having no inputs, it never reports a connection, so Draw draws no lines into the input
        /// layer.
        /// </summary>
        public bool isConnected(iNeuron Neuron)
        {
            return false;
        }

        public Input GetInput(iNeuron Neuron)
        {
            return null;
        }
        public Input GetInput(int i)
        {
            return null;
        }
        public void Set_Y(double value)
        {
            _y = value;
        }
        public double Get_Y()
        {
            return _y;
        }
        public double RecalculateSigma()
        { return 0; }
        public void UpdateWeights()
        { }
    }
    class Input
    {
        double _weight;
        double y_in;
        iNeuron _input_Neuron;
        private static Random rnd = new Random();

        public Input(iNeuron Input_Neuron)
        {
            _input_Neuron = Input_Neuron;
            // The initial weight is uniform in [-1, 1); one static generator is shared by every
            // link.
            _weight = rnd.NextDouble() * 2 - 1;
        }
        public Input(iNeuron Input_Neuron, double Weight)
        {
            _input_Neuron = Input_Neuron;
            _weight = Weight;
        }
        public double Weight
        {
            get { return _weight; }
            set { _weight = value; }
        }
        public double Y_IN
        {
            get { return y_in; }
            set { y_in = value; }
        }
        public iNeuron Input_Neuron
        {
            get { return _input_Neuron; }
            set { _input_Neuron = value; }
        }
    }
}

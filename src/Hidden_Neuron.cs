/*
 * A neuron fed by every neuron of the previous layer plus a bias input at index 0; Set_Y computes
 * its activation and UpdateWeights adjusts its weights. During backpropagation the neurons of the
 * next layer push weighted sigmas into _sigma_in through AddSigma. RecalculateSigma turns that sum
 * into this neuron's sigma, forwards sigma times each weight to sources that are not
 * Input_Neurons, and clears the sum for the next sample. Layers must therefore be updated from the
 * output backwards, so that each neuron's _sigma_in is complete before its own UpdateWeights runs.
 */
namespace Multilayer_NN_lib
{
    class Hidden_Neuron : iNeuron
    {
        const double alpha = 1;

        protected Input[] _inputs;
        protected ActivationFunctionDel _activation_function_delegate;
        protected ActivationFunctionDel _activation_function_derivative_delegate;
        protected double _learning_rate;
        protected double _y;
        protected double _v;
        protected bool _isCalculated;
        protected double _sigma_in;

        public Hidden_Neuron(Layer Previous_Layer, double LearningRate, ActivationFunctionDel Activation_Function_Delegate, ActivationFunctionDel Activation_Function_Derivative_Delegate, Input Bias)
        {
            _inputs = new Input[Previous_Layer.NumberOfNeurons + 1];
            _inputs[0] = Bias;
            for (int i = 0; i < Previous_Layer.NumberOfNeurons; i++)
                _inputs[i + 1] = new Input(Previous_Layer[i]);
            _activation_function_delegate = Activation_Function_Delegate;
            _activation_function_derivative_delegate = Activation_Function_Derivative_Delegate;
            _learning_rate = LearningRate;
            _isCalculated = false;
        }
        public void Set_Y(double value)
        {
            // The net input is kept because RecalculateSigma evaluates the derivative at it, not
            // at the output.
            _v = value;
            _y = _activation_function_delegate(value);
        }
        public double Get_Y()
        {
            return _y;
        }

        public Input GetInput(int i)
        {
            return _inputs[i];
        }
        public void setWeight(int i, double value)
        {
            _inputs[i].Weight = value;
        }

        public void AddSigma(double value)
        {
            _sigma_in += value;
        }
        public virtual double RecalculateSigma()
        {
            double sigma = _sigma_in * _activation_function_derivative_delegate(_v);
            foreach (Input i in _inputs)
            {
                if (typeof(Input_Neuron) != i.Input_Neuron.GetType())
                    i.Input_Neuron.AddSigma(sigma * i.Weight);
            }
            _sigma_in = 0;
            return sigma;
        }
        public void UpdateWeights()
        {
            double sigma = RecalculateSigma();
            foreach (Input i in _inputs)
            {
                double y = i.Input_Neuron.Get_Y();
                // Example: weight 0.5, rate 0.1, sigma 0.2 and source output 1 give 0.5 + 0.02 =
                // 0.52; sigma was already pushed backwards with the old weights.
                i.Weight = alpha * i.Weight + _learning_rate * sigma * y;
            }
            _isCalculated = false;
        }

        public bool isConnected(iNeuron Neuron)
        {
            foreach(Input i in _inputs)
                if (i.Input_Neuron == Neuron)
                    return true;
            return false;
        }
        public Input GetInput(iNeuron Neuron)
        {
            foreach (Input i in _inputs)
                if (i.Input_Neuron == Neuron)
                    return i;
            return null;
        }
        public double Output
        {
            get { return _y; }
        }
    }
}

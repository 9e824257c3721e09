/*
 * An output neuron whose sigma comes from its own error, Desired minus y, times the activation
 * derivative at the net input, instead of from sums pushed by a later layer. Like Hidden_Neuron,
 * it forwards sigma times each weight to the previous layer and clears _sigma_in.
 */
using System;

namespace Multilayer_NN_lib
{
    class Output_Neuron : Hidden_Neuron
    {
        double _desired;
        public Output_Neuron(Layer Previous_Layer, double LearningRate, ActivationFunctionDel Activation_Function_Delegate, ActivationFunctionDel Activation_Function_Derivative_Delegate, Input Bias) :
            base(Previous_Layer, LearningRate, Activation_Function_Delegate, Activation_Function_Derivative_Delegate, Bias) { }
        public override double RecalculateSigma()
        {
            double error = _desired - _y;
            double sigma = error * _activation_function_derivative_delegate(_v);
            foreach (Input i in _inputs)
            {
                if (typeof(Input_Neuron) != i.Input_Neuron.GetType())
                    i.Input_Neuron.AddSigma(sigma * i.Weight);
            }
            _sigma_in = 0;
            return sigma;
        }
        public double CalculateError()
        {
            // The output is rounded at 0.5, so with Desired 1 an output of 0.4 gives 1 and an
            // output of 0.7 gives 0.
            return Math.Pow(_desired - (_y > 0.5 ? 1 : 0),2);
        }
        public double Desired
        {
            get { return _desired; }
            set { _desired = value; }
        }
    }
}

/*
 * Holds one sample's feature vector and its Desired target; both are kept as the references given,
 * so in-place changes such as Normalize alter the caller's array.
 */
namespace Multilayer_NN_lib
{
    public class Sample
    {
        double[] _features;
        Desired _desired;
        public Sample() { }
        public Sample(double[] Features)
        {
            _features = Features;
        }
        public Sample(double[] Features, Desired Desired)
        {
            _features = Features;
            _desired = Desired;
        }

        public Desired Desired
        {
            get { return _desired; }
            set { _desired = value; }
        }
        public double[] Features
        {
            get { return _features; }
            set { _features = value; }
        }
    }
}

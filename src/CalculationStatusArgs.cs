/*
 * Carries MLP event data: the epoch-and-sample constructor reports progress and sets Status to
 * Calculating, while the status constructor sets only Status and leaves both counters zero.
 */
using System;

namespace Multilayer_NN_lib
{
    public class CalculationStatusArgs : System.EventArgs
    {
        public int Epoch;
        public int Sample;
        public CalculationStatus Status;
        public CalculationStatusArgs(int Epoch, int Sample)
        {
            this.Epoch = Epoch;
            this.Sample = Sample;
            this.Status = CalculationStatus.Calculating;
        }
        public CalculationStatusArgs(CalculationStatus status)
        {
            this.Status = status;
        }
    }
}

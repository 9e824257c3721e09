/*
 * Builds a layered perceptron and trains it by per-sample backpropagation in a background delegate
 * call, reporting progress and status through events. StartOnlineTraining and StartDrawing launch
 * Online_Train or Draw with BeginInvoke, and EndCalculation or EndDrawing sets the final state.
 * _calcState is shared by the caller's thread and the worker: the Stop methods move it to
 * CancelPending, which Online_Train checks before each sample. After training, Classify runs the
 * samples once more and writes the outputs to a file; Draw renders the topology into bmp.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Drawing;

namespace Multilayer_NN_lib
{
    public delegate double ActivationFunctionDel(double n);
    public class MLP
    {
        delegate void CalculationDelegate(int Epochs, double Threshold, TrainingSamples Training_Samples);
        delegate void DrawDelegate();
        public delegate void CalculationStatusEventHandler(object sender, CalculationStatusArgs e);
        public delegate void CalculationProgressEventHandler(object sender, CalculationStatusArgs e);
        public event CalculationStatusEventHandler CalculationStatusChanged;
        public event CalculationProgressEventHandler CalculationProgressChanged;
        CalculationStatus _calcState = CalculationStatus.Completed;
        Layer[] _layers;
        /// <summary>
        /// Mean error of each finished epoch, in order; a new list replaces it at every training
        /// start.
        /// </summary>
        public List<double> _all_error;
        /// <summary>
        /// Draw replaces this with a new bitmap each time; read it after the status reaches
        /// CompletedDrawing.
        /// </summary>
        public Bitmap bmp;

        /// <summary>
        /// Index 0 is the input layer and the last index the output layer. Entry 0 of the function
        /// and rate arrays is never read, but each array needs as many entries as NumberOfNeurons.
        /// Example: {4, 3, 2} gives 4 inputs, 3 hidden and 2 output neurons.
        /// </summary>
        public MLP(int[] NumberOfNeurons, ActivationFunctionDel[] ActivationFunctions, ActivationFunctionDel[] ActivationFunctionDerivatives, double[] LearningRates)
        {
            _layers = new Layer[NumberOfNeurons.Length];
            _layers[0] = new Layer(NumberOfNeurons[0]);
            for (int i = 1; i < NumberOfNeurons.Length; i++)
                _layers[i] = new Layer(_layers[i - 1], NumberOfNeurons[i], ActivationFunctions[i], ActivationFunctionDerivatives[i], LearningRates[i], i == NumberOfNeurons.Length - 1);
        }

        public void StartOnlineTraining(int Epochs, double Threshold, TrainingSamples Training_Samples)
        {
            lock (this)
            {
                if (_calcState == CalculationStatus.Completed ||
                    _calcState == CalculationStatus.Cancelled ||
                    _calcState == CalculationStatus.CompletedDrawing)
                {
                    CalculationDelegate del = new CalculationDelegate(Online_Train);
                    del.BeginInvoke(Epochs, Threshold, Training_Samples, new AsyncCallback(this.EndCalculation), del);
                    // The state is set after BeginInvoke but still under the lock, and
                    // EndCalculation takes the same lock, so the final state cannot be written
                    // before Calculating.
                    _calcState = CalculationStatus.Calculating;
                    FireStatusChangedEvent(_calcState);
                }
            }
        }
        /// <summary>
        /// Like training, drawing starts only from a finished state.
        /// </summary>
        public void StartDrawing()
        {
            lock (this)
            {
                if (_calcState == CalculationStatus.Completed ||
                    _calcState == CalculationStatus.Cancelled ||
                    _calcState == CalculationStatus.CompletedDrawing)
                {
                    DrawDelegate del = new DrawDelegate(Draw);
                    del.BeginInvoke(new AsyncCallback(this.EndDrawing), del);
                    _calcState = CalculationStatus.Drawing;
                    FireStatusChangedEvent(_calcState);
                }
            }
        }
        /// <summary>
        /// Only requests a stop; Online_Train returns at its next sample check, and EndCalculation
        /// then reports Cancelled.
        /// </summary>
        public void StopTraining()
        {
            lock (this)
            {
                if (_calcState == CalculationStatus.Calculating)
                {
                    _calcState = CalculationStatus.CancelPending;
                    FireStatusChangedEvent(_calcState);
                }
            }
        }
        /// <summary>
        /// Draw never reads the state, so drawing runs to its end; a stop only turns the final
        /// status into Cancelled.
        /// </summary>
        public void StopDrawing()
        {
            lock (this)
            {
                if (_calcState == CalculationStatus.Drawing)
                {
                    _calcState = CalculationStatus.CancelPending;
                    FireStatusChangedEvent(_calcState);
                }
            }
        }

        void EndDrawing(IAsyncResult ar)
        {
            try
            {
                DrawDelegate del = (DrawDelegate)ar.AsyncState;
                bool failed = false;
                try { del.EndInvoke(ar); }
                catch { failed = true; }
                lock (this)
                {
                    // A pending cancel becomes Cancelled even if the work ran to its end; work that
                    // threw ends as Cancelled too.
                    if (failed || _calcState == CalculationStatus.CancelPending)
                        _calcState = CalculationStatus.Cancelled;
                    else
                        _calcState = CalculationStatus.CompletedDrawing;
                    FireStatusChangedEvent(_calcState);
                }
            }
            catch { }
        }
        /// <summary>
        /// Runs when Online_Train ends; EndInvoke rethrows anything Online_Train threw, which
        /// counts as failure. The mapping matches EndDrawing except that success ends as Completed,
        /// and the outer catch drops exceptions from status handlers.
        /// </summary>
        void EndCalculation(IAsyncResult ar)
        {
            try
            {
                CalculationDelegate del = (CalculationDelegate)ar.AsyncState;
                bool failed = false;
                try { del.EndInvoke(ar); }
                catch { failed = true; }
                lock (this)
                {
                    if (failed || _calcState == CalculationStatus.CancelPending)
                        _calcState = CalculationStatus.Cancelled;
                    else
                        _calcState = CalculationStatus.Completed;
                    FireStatusChangedEvent(_calcState);
                }
            }
            catch { }
        }

        void FireStatusChangedEvent(CalculationStatus status)
        {
            CalculationStatusEventHandler handler = CalculationStatusChanged;
            if (handler != null)
            {
                CalculationStatusArgs args = new CalculationStatusArgs(status);
                // A handler whose target implements ISynchronizeInvoke, such as a Windows Forms
                // control, is queued onto that object's thread without waiting; any other handler
                // runs on the calling thread. Only Target is checked, which with several
                // subscribers is that of the last one added.
                if (handler.Target is System.ComponentModel.ISynchronizeInvoke)
                {
                    System.ComponentModel.ISynchronizeInvoke target = handler.Target as System.ComponentModel.ISynchronizeInvoke;
                    target.BeginInvoke(handler, new object[] { this, args });
                }
                else
                    handler(this, args);
            }
        }
        void FireProgressChangedEvent(int Epoch, int Sample)
        {
            // Handler exceptions are swallowed, so a failing progress handler cannot stop
            // training.
            try
            {
                CalculationProgressEventHandler handler = CalculationProgressChanged;
                if (handler != null)
                {
                    CalculationStatusArgs args = new CalculationStatusArgs(Epoch, Sample);
                    if (handler.Target is System.ComponentModel.ISynchronizeInvoke)
                    {
                        System.ComponentModel.ISynchronizeInvoke target = handler.Target as System.ComponentModel.ISynchronizeInvoke;
                        target.BeginInvoke(handler, new object[] { this, args });
                    }
                    else
                        handler(this, args);
                }
            }
            catch
            { }
        }

        /// <summary>
        /// Each epoch visits the samples in a new random order, runs a forward pass, adds up the
        /// output errors and updates the weights. Progress is reported as (0,0) at start, (epoch,
        /// samples so far) after each sample, (epoch+1, 0) after each epoch, and (Epochs, sample
        /// count) at the end, even if the threshold stopped training early.
        /// </summary>
        void Online_Train(int Epochs, double Threshold, TrainingSamples Training_Samples)
        {
            _all_error = new List<double>();
            FireProgressChangedEvent(0, 0);
            double error = double.MaxValue;
            // Training stops after Epochs epochs or once an epoch's mean error is at or below
            // Threshold; the MaxValue start makes the first epoch run whenever Epochs is positive.
            for (int i = 0; i < Epochs && Threshold < error; i++)
            {
                error = 0.0;
                int sample_counter = 0;
                foreach (Sample S in Training_Samples)
                {
                    // A cancel returns at once, so no final progress event is fired, Classify does
                    // not run and the current epoch's error is not recorded.
                    if (_calcState == CalculationStatus.CancelPending)
                        return;
                    int j;
                    for (j = 0; j < _layers[0].NumberOfNeurons; j++)
                        _layers[0][j].Set_Y(S.Features[j]);
                    // Each target is 0 or 1, taken from the sample's one-hot Desired; a sample
                    // without a loaded Desired throws here, and the run ends as Cancelled.
                    for (j = 0; j < _layers[_layers.Length - 1].NumberOfNeurons; j++)
                    {
                        ((Output_Neuron)_layers[_layers.Length - 1][j]).Desired = S.Desired[j];
                    }

                    double Input = 0.0;
                    for (int l = 1; l < _layers.Length; l++)
                    {
                        for (j = 0; j < _layers[l].NumberOfNeurons; j++)
                        {
                            Input = 0.0; //reset Input
                            // k runs one past the previous layer's count because index 0 is the
                            // bias input, whose source outputs 1; with 3 previous neurons the sum
                            // has 4 terms.
                            for (int k = 0; k < _layers[l - 1].NumberOfNeurons + 1; k++)
                            {
                                double weight = _layers[l][j].GetInput(k).Weight;
                                double neuron = _layers[l][j].GetInput(k).Input_Neuron.Get_Y();
                                Input += weight * neuron;
                            }
                            _layers[l][j].Set_Y(Input);
                        }
                    }
                    // Counts misclassified outputs: CalculateError gives 1 when an output rounded
                    // at 0.5 differs from its 0 or 1 target, and 0 otherwise.
                    for (j = 0; j < _layers[_layers.Length - 1].NumberOfNeurons; j++)
                        error += ((Output_Neuron)_layers[_layers.Length - 1][j]).CalculateError();

                    // Output layer first, so each neuron's share reaches the layer below before
                    // that layer updates; layer 0 is skipped.
                    for (int l = _layers.Length - 1; l > 0; l--)
                    {
                        for (j = 0; j < _layers[l].NumberOfNeurons; j++)
                            _layers[l][j].UpdateWeights();
                    }
                    FireProgressChangedEvent(i, ++sample_counter);
                }
                FireProgressChangedEvent(i + 1, 0);
                // Example: 3 wrong outputs over 10 samples give 3 / (2 * 10) = 0.15.
                error /= 2 * Training_Samples.NumberOfSamples;
                _all_error.Add(error);
            }
            FireProgressChangedEvent(Epochs, Training_Samples.NumberOfSamples);
            Classify(Training_Samples);
        }
        /// <summary>
        /// Runs a forward pass over the samples in stored order and writes each output value,
        /// tab-separated, one line per sample, overwriting Output.txt in the working directory.
        /// Desired._allNames must already be set, or the first line throws.
        /// </summary>
        int[,] Classify(TrainingSamples Training_Samples)
        {
            int[,] c = new int[Desired._allNames.Length, Desired._allNames.Length];
            string str="";
            for (int k = 0; k < Training_Samples.NumberOfSamples; k++)
            {
                int j;
                for (j = 0; j < _layers[0].NumberOfNeurons; j++)
                    _layers[0][j].Set_Y(Training_Samples[k].Features[j]);

                double Input = 0.0;
                for (int l = 1; l < _layers.Length; l++)
                {
                    for (j = 0; j < _layers[l].NumberOfNeurons; j++)
                    {
                        Input = 0.0; //reset Input
                        for (int z = 0; z < _layers[l - 1].NumberOfNeurons + 1; z++)
                        {
                            double weight = _layers[l][j].GetInput(z).Weight;
                            double neuron = _layers[l][j].GetInput(z).Input_Neuron.Get_Y();
                            Input += weight * neuron;
                        }
                        _layers[l][j].Set_Y(Input);
                    }
                }
                for (j = 0; j < _layers[_layers.Length - 1].NumberOfNeurons; j++)
                    str += _layers[_layers.Length - 1][j].Get_Y()+"\t";
                str += "\r\n";
            } 
            File.WriteAllText(@"Output.txt",str,Encoding.ASCII);
            return c;
        }
        /// <summary>
        /// Each layer becomes a column of 5-by-5 dots spaced 7 pixels apart and centred vertically,
        /// with a line from each dot to every next-layer neuron that has an input from it.
        /// </summary>
        void Draw()
        {
            int MaxNumber = int.MinValue;
            foreach (Layer l in _layers)
                if (l.NumberOfNeurons > MaxNumber)
                    MaxNumber = l.NumberOfNeurons;
            // The bitmap is square and sized by the widest layer, 7 pixels per neuron.
            bmp = new Bitmap(7 * MaxNumber, 7 * MaxNumber);
            Graphics g = Graphics.FromImage(bmp);
            Pen pen = new Pen(Color.Black);
            SolidBrush brush = new SolidBrush(Color.Red);
            for (int i = 0; i < _layers.Length; i++)
            {
                for (int j = 0; j < _layers[i].NumberOfNeurons; j++)
                {
                    // Example: with a widest layer of 4 and a layer of 2, j = 0 gives 14 - 7 + 1 =
                    // 8 and j = 1 gives 15.
                    int Y = 7 * MaxNumber / 2 - _layers[i].NumberOfNeurons * 7 / 2 + (j * 7 + 1);
                    // Example: with 3 layers and width 4, X = 28 / 4 = 7, so the columns sit at x
                    // = 7, 14 and 21.
                    int X = 7 * MaxNumber / (_layers.Length + 1);
                    if (i < _layers.Length - 1)
                        for (int k = 0; k < _layers[i + 1].NumberOfNeurons; k++)
                        {
                            if (_layers[i + 1][k].isConnected(_layers[i][j]))
                            {
                                int Y1 = 7 * MaxNumber / 2 - _layers[i + 1].NumberOfNeurons * 7 / 2 + (k * 7 + 1);
                                g.DrawLine(pen, new Point(i * X + X + 2, Y + 2), new Point((i + 1) * X + X + 2, Y1 + 2));
                            }
                        }
                    g.FillEllipse(brush, new Rectangle(i * X + X, Y, 5, 5));
                }
            }
            pen.Dispose();
            brush.Dispose();
            g.Dispose();
        }
    }
}

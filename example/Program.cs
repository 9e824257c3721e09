/*
 * Trains a sigmoid network on the samples and desired responses named by the arguments. It then
 * prints each epoch's error and each sample's class name beside its line of Output.txt, and saves
 * the network's drawing. Training and drawing run off the main thread. One AutoResetEvent, set by
 * the status handler on a final status, makes Main wait for each in turn.
 */
using System;
using System.IO;
using System.Threading;
using System.Drawing.Imaging;
using Multilayer_NN_lib;

namespace Example
{
    /// <summary>
    /// A caller's part: loads a samples file and a desired file, trains, prints the errors and the
    /// outputs, and saves the drawing of the network as network.png.
    /// Arguments: samples file, desired file, rows, columns.
    /// </summary>
    class Program
    {
        static int Main(string[] args)
        {
            int rows = int.Parse(args[2]), columns = int.Parse(args[3]);
            TrainingSamples samples = new TrainingSamples();
            try
            {
                samples.LoadSamples(args[0], rows, columns);
                samples.LoadDesired(args[1]);
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
                return 1;
            }
            samples.Normalize();

            ActivationFunctionDel sigmoid = v => 1 / (1 + Math.Exp(-v));
            // The derivative is given the pre-activation (see Hidden_Neuron.Set_Y).
            ActivationFunctionDel derivative = v => sigmoid(v) * (1 - sigmoid(v));
            // There are three layers: rows × columns inputs, a hidden layer of the same size, and
            // one output per desired class. The first entry of each array belongs to the input
            // layer, which gets no function and a rate of 0.
            MLP mlp = new MLP(new int[] { rows * columns, rows * columns, samples.NumberOfDesiredResponses },
                new ActivationFunctionDel[] { null, sigmoid, sigmoid },
                new ActivationFunctionDel[] { null, derivative, derivative },
                new double[] { 0, 0.5, 0.5 });
            // Auto-reset, so the first WaitOne consumes the training's final signal and the second
            // WaitOne waits anew for the drawing's.
            AutoResetEvent finished = new AutoResetEvent(false);
            mlp.CalculationStatusChanged += (sender, e) =>
            {
                if (e.Status == CalculationStatus.Completed || e.Status == CalculationStatus.Cancelled || e.Status == CalculationStatus.CompletedDrawing)
                    finished.Set();
            };
            mlp.CalculationProgressChanged += (sender, e) =>
            {
                // A sample-0 event with epoch e > 0 marks that e epochs have ended, and \r
                // rewrites the same console line each time.
                if (e.Sample == 0 && e.Epoch > 0)
                    Console.Write("\rEpochs done: " + e.Epoch);
            };

            mlp.StartOnlineTraining(1000, 0, samples);
            finished.WaitOne();
            Console.WriteLine();
            for (int i = 0; i < mlp._all_error.Count; i++)
                Console.WriteLine("Epoch {0}: error {1}", i + 1, mlp._all_error[i]);
            // Line k of Output.txt is paired with sample k by index.
            string[] outputs = File.ReadAllLines("Output.txt");
            for (int k = 0; k < samples.NumberOfSamples; k++)
                Console.WriteLine(samples[k].Desired.Name + "\t" + outputs[k]);

            mlp.StartDrawing();
            finished.WaitOne();
            mlp.bmp.Save("network.png", ImageFormat.Png);
            Console.WriteLine("Wrote Output.txt and network.png");
            return 0;
        }
    }
}

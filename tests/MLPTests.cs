/*
 * Tests the network's background training and drawing through its events. Each test builds a
 * network with Network, whose handlers log every status and progress event and set ended on
 * Completed, Cancelled or CompletedDrawing. The test then starts a run, blocks in WaitForEnd and
 * checks the logged statuses joined by spaces. xUnit makes a new instance of the class per test,
 * so the logs and the event start empty each time.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Threading;
using Multilayer_NN_lib;
using Xunit;

namespace Tests
{
    public class MLPTests
    {
        List<CalculationStatus> statuses = new List<CalculationStatus>();
        List<int[]> progress = new List<int[]>();
        ManualResetEvent ended = new ManualResetEvent(false);

        /// <summary>
        /// Index 0, the input layer, keeps a null function and derivative and a rate of 0; every
        /// later layer gets sigmoid and 0.5.
        /// </summary>
        MLP Network(params int[] sizes)
        {
            ActivationFunctionDel sigmoid = v => 1 / (1 + Math.Exp(-v));
            ActivationFunctionDel derivative = v => sigmoid(v) * (1 - sigmoid(v));
            ActivationFunctionDel[] f = new ActivationFunctionDel[sizes.Length], d = new ActivationFunctionDel[sizes.Length];
            double[] rates = new double[sizes.Length];
            for (int i = 1; i < sizes.Length; i++)
            {
                f[i] = sigmoid;
                d[i] = derivative;
                rates[i] = 0.5;
            }
            MLP mlp = new MLP(sizes, f, d, rates);
            mlp.CalculationStatusChanged += (sender, e) =>
            {
                statuses.Add(e.Status);
                if (e.Status == CalculationStatus.Completed || e.Status == CalculationStatus.Cancelled || e.Status == CalculationStatus.CompletedDrawing)
                    ended.Set();
            };
            mlp.CalculationProgressChanged += (sender, e) => progress.Add(new[] { e.Epoch, e.Sample });
            return mlp;
        }
        /// <summary>
        /// Builds four 2×2 samples separated by blank lines, each with a one-hot desired row over
        /// the classes left and right, normalized as the example does.
        /// </summary>
        static TrainingSamples Samples()
        {
            TrainingSamples ts = new TrainingSamples();
            ts.LoadSamples(TrainingSamplesTests.WriteFile("8 1\n9 2\n\n1 8\n2 9\n\n9 2\n7 1\n\n2 9\n1 7\n"), 2, 2);
            ts.LoadDesired(TrainingSamplesTests.WriteFile("left right\n1 0\n0 1\n1 0\n0 1\n"));
            ts.Normalize();
            return ts;
        }
        void WaitForEnd()
        {
            // Every wait has a limit, so a run that never ends fails the test.
            Assert.True(ended.WaitOne(TimeSpan.FromSeconds(60)), "no final status");
        }

        [Fact]
        public void Training_ReportsProgressAndErrorsAndWritesEachSamplesOutputs()
        {
            File.Delete("Output.txt");
            MLP mlp = Network(4, 3, 2);
            mlp.StartOnlineTraining(3, -1, Samples());
            WaitForEnd();
            Assert.Equal("Calculating Completed", string.Join(" ", statuses));
            Assert.Equal(3, mlp._all_error.Count);
            // With four samples, the first event comes before any sample with epoch 0 and sample
            // 0, and the sample count rises per event. The sixth event opens epoch 1, and the last
            // reports 3 epochs and 4 samples.
            Assert.Equal(new[] { 0, 0 }, progress[0]);
            Assert.Equal(new[] { 0, 1 }, progress[1]);
            Assert.Equal(new[] { 1, 0 }, progress[5]);
            Assert.Equal(new[] { 3, 4 }, progress[progress.Count - 1]);
            // Output.txt is expected to use \r\n line endings; RemoveEmptyEntries drops the empty
            // entry after the final line break.
            string[] lines = File.ReadAllText("Output.txt").Split(new[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
            Assert.Equal(4, lines.Length);
            foreach (string line in lines)
                Assert.Equal(2, line.TrimEnd('\t').Split('\t').Length);
        }

        [Fact]
        public void Training_StopsOnceAnEpochsErrorReachesTheThreshold()
        {
            MLP mlp = Network(4, 3, 2);
            // Each epoch's error is at most 1 with two outputs.
            mlp.StartOnlineTraining(50, 1, Samples());
            WaitForEnd();
            Assert.Single(mlp._all_error);
        }

        [Fact]
        public void Training_IgnoresAStartWhileRunning()
        {
            MLP mlp = Network(4, 3, 2);
            // The three calls are made while this thread holds the network's monitor. The expected
            // statuses show that the second start and the drawing did nothing while the first run
            // was under way.
            lock (mlp)
            {
                mlp.StartOnlineTraining(2, -1, Samples());
                mlp.StartOnlineTraining(2, -1, Samples());
                mlp.StartDrawing();
            }
            WaitForEnd();
            Assert.Equal("Calculating Completed", string.Join(" ", statuses));
        }

        [Fact]
        public void Training_ThatThrowsEndsInCancelled()
        {
            TrainingSamples ts = new TrainingSamples();
            ts.LoadSamples(TrainingSamplesTests.WriteFile("1\n2\n"), 1, 1);
            // The second sample has no desired row, so the worker throws.
            ts.LoadDesired(TrainingSamplesTests.WriteFile("a\n1\n"));
            Network(1, 1).StartOnlineTraining(1, -1, ts);
            WaitForEnd();
            // A failure inside the worker is expected to end the run as Cancelled, with no
            // Completed.
            Assert.Equal("Calculating Cancelled", string.Join(" ", statuses));
        }

        [Fact]
        public void StopTraining_CancelsAndWritesNoOutput()
        {
            // Deleted first so a file left by another test cannot decide the check at the end.
            File.Delete("Output.txt");
            MLP mlp = Network(4, 3, 2);
            // Stopping from the first progress event, before the first sample, so that a short
            // run cannot finish first.
            mlp.CalculationProgressChanged += (sender, e) => mlp.StopTraining();
            mlp.StartOnlineTraining(1000, -1, Samples());
            WaitForEnd();
            // CancelPending comes between the start and the final Cancelled.
            Assert.Equal("Calculating CancelPending Cancelled", string.Join(" ", statuses));
            Assert.False(File.Exists("Output.txt"));
        }

        [Fact]
        public void Drawing_DrawsEveryNeuronAsARedDotJoinedByBlackLines()
        {
            // Layers of 5, 1 and 5 neurons should give 11 red dots on a 35×35 bitmap, with at
            // least one black line pixel.
            MLP mlp = Network(5, 1, 5);
            mlp.StartDrawing();
            WaitForEnd();
            Assert.Equal("Drawing CompletedDrawing", string.Join(" ", statuses));
            Assert.Equal(new Size(35, 35), mlp.bmp.Size);
            bool[,] red = new bool[35, 35];
            bool black = false;
            for (int x = 0; x < 35; x++)
                for (int y = 0; y < 35; y++)
                {
                    Color c = mlp.bmp.GetPixel(x, y);
                    red[x, y] = c.ToArgb() == Color.Red.ToArgb();
                    black |= c.ToArgb() == Color.Black.ToArgb();
                }
            Assert.True(black);
            Assert.Equal(11, CountDots(red));
        }
        /// <summary>
        /// Counts 4-connected regions of true cells by flood fill with an explicit stack. Each
        /// visited cell is cleared so its region is counted once, which leaves the array all false.
        /// Out-of-range or already cleared points are dropped when popped, not when pushed.
        /// </summary>
        static int CountDots(bool[,] red)
        {
            int dots = 0;
            for (int x = 0; x < red.GetLength(0); x++)
                for (int y = 0; y < red.GetLength(1); y++)
                    if (red[x, y])
                    {
                        dots++;
                        Stack<Point> todo = new Stack<Point>();
                        todo.Push(new Point(x, y));
                        while (todo.Count > 0)
                        {
                            Point p = todo.Pop();
                            if (p.X < 0 || p.Y < 0 || p.X >= red.GetLength(0) || p.Y >= red.GetLength(1) || !red[p.X, p.Y])
                                continue;
                            red[p.X, p.Y] = false;
                            todo.Push(new Point(p.X + 1, p.Y));
                            todo.Push(new Point(p.X - 1, p.Y));
                            todo.Push(new Point(p.X, p.Y + 1));
                            todo.Push(new Point(p.X, p.Y - 1));
                        }
                    }
            return dots;
        }

        [Fact]
        public void StopDrawing_EndsInCancelled()
        {
            MLP mlp = Network(4, 3, 2);
            lock (mlp)
            {
                mlp.StartDrawing();
                mlp.StopDrawing();
            }
            WaitForEnd();
            // Stopping right after starting, under the same monitor, gives Drawing, CancelPending
            // and Cancelled, with no CompletedDrawing.
            Assert.Equal("Drawing CancelPending Cancelled", string.Join(" ", statuses));
        }
    }
}

/*
 * Tests how TrainingSamples reads sample and desired files, normalizes features and enumerates
 * samples. Each test writes its input to a new temp file with WriteFile.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Multilayer_NN_lib;
using Xunit;

// Desired._allNames is static and Output.txt is one file in the working directory.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    public class TrainingSamplesTests
    {
        /// <summary>
        /// Also used by MLPTests. Path.GetTempFileName creates a new empty file with a unique name,
        /// and the file is left in place afterwards.
        /// </summary>
        internal static string WriteFile(string text)
        {
            string path = Path.GetTempFileName();
            File.WriteAllText(path, text);
            return path;
        }
        static TrainingSamples Load(string samples, int rows, int columns)
        {
            TrainingSamples ts = new TrainingSamples();
            ts.LoadSamples(WriteFile(samples), rows, columns);
            return ts;
        }

        [Fact]
        public void LoadSamples_GroupsRowsSkipsBlankLinesAndExtraValuesAndDropsAnUnfinishedSample()
        {
            // With 2×2 samples, the double and trailing spaces are skipped and 99 beyond the
            // second column is ignored. The blank line is skipped too, and 9 10 is dropped because
            // it would start a third sample that has only one row.
            TrainingSamples ts = Load("1  2 \n3 4 99\n\n5 6\n7 8\n9 10\n", 2, 2);
            Assert.Equal(2, ts.NumberOfSamples);
            Assert.Equal(new double[] { 1, 2, 3, 4 }, ts[0].Features);
            Assert.Equal(new double[] { 5, 6, 7, 8 }, ts[1].Features);
        }

        [Fact]
        public void LoadSamples_ThrowsOnALineShorterThanColumns()
        {
            Exception e = Assert.Throws<Exception>(() => Load("1 2\n3\n", 2, 2));
            Assert.Equal("Size of Column is greater than that of actual data", e.Message);
        }

        [Fact]
        public void LoadDesired_GivesNamesAndTheFirstMarkedClassOnly()
        {
            TrainingSamples ts = Load("1\n2\n", 1, 1);
            // The row 0 1 1 marks both b and c, yet only b, the first, is kept: index 1 and vector
            // 0 1 0.
            ts.LoadDesired(WriteFile("a b c \n0  1 1\n\n1 0 0\n"));
            Assert.Equal(3, ts.NumberOfDesiredResponses);
            Assert.Equal(1, ts[0].Desired.i);
            Assert.Equal("b", ts[0].Desired.Name);
            Assert.Equal(new[] { 0, 1, 0 }, new[] { ts[0].Desired[0], ts[0].Desired[1], ts[0].Desired[2] });
            Assert.Equal("a", ts[1].Desired.Name);
        }

        [Fact]
        public void LoadDesired_ThrowsBeforeSamplesAreLoaded()
        {
            Exception e = Assert.Throws<Exception>(() => new TrainingSamples().LoadDesired(WriteFile("a b\n1 0\n")));
            Assert.Equal("You should load Samples' Data first", e.Message);
        }

        [Fact]
        public void Normalize_ScalesEachFeatureByItsOwnMaxAndMean()
        {
            // The expected values fit (x − max) / mean per column. For example, the first feature
            // 2, 4, 6 has max 6 and mean 4, so 2 becomes −1, and the second feature 1, 1, 4 has
            // max 4 and mean 2, so 1 becomes −1.5.
            TrainingSamples ts = Load("2 1\n4 1\n6 4\n", 1, 2);
            ts.Normalize();
            Assert.Equal(new double[] { -1, -1.5 }, ts[0].Features);
            Assert.Equal(new double[] { -0.5, -1.5 }, ts[1].Features);
            Assert.Equal(new double[] { 0, 0 }, ts[2].Features);
        }

        [Fact]
        public void Enumerating_YieldsEverySampleOnceInAFreshOrderEachPass()
        {
            TrainingSamples ts = Load("1\n2\n3\n4\n5\n6\n7\n8\n", 1, 1);
            List<double[]> passes = new List<double[]>();
            for (int p = 0; p < 5; p++)
                passes.Add(ts.Cast<Sample>().Select(s => s.Features[0]).ToArray());
            foreach (double[] pass in passes)
                Assert.Equal(new double[] { 1, 2, 3, 4, 5, 6, 7, 8 }, pass.OrderBy(v => v));
            // Each pass must be a permutation of 1 to 8, and at least one later pass must differ
            // from the first.
            Assert.Contains(passes.Skip(1), pass => !pass.SequenceEqual(passes[0]));
            // So many random keys are all but sure to hold a repeat.
            Assert.Equal(300000, Load(string.Concat(Enumerable.Repeat("1\n", 300000)), 1, 1).Cast<Sample>().Count());
        }
    }
}

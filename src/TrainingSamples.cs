/*
 * Loads samples from two text files and hands them to training in a newly shuffled order on each
 * enumeration. LoadSamples must run before LoadDesired, which attaches one target row to each
 * sample in file order and sets the class names in the static Desired._allNames. Normalize
 * rescales each feature position across all samples in place.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;

namespace Multilayer_NN_lib
{
    public class TrainingSamples : System.Collections.IEnumerable
    {
        List<Sample> _allSamples;
        private static System.Random _random = new System.Random();

        public Sample this[int n]
        {
            get { return _allSamples[n]; }
        }
        public int NumberOfSamples
        {
            get{ return _allSamples.Count;}
        }
        public int NumberOfDesiredResponses
        {
            get { return Desired._allNames.Length; }
        }
        
        /// <summary>
        /// Each nonblank line is a row of space-separated numbers, and every Rows lines form one
        /// sample of Rows*Columns features, row after row; Rows 2, Columns 3 with lines "1 2 3" and
        /// "4 5 6" give [1,2,3,4,5,6]. Trailing lines that do not fill a sample are dropped.
        /// </summary>
        public void LoadSamples(string Path, int Rows, int Columns)
        {
            _allSamples = new List<Sample>();
            double[] features = new double[Rows * Columns];
            int r = 0;
            using (StreamReader sr = File.OpenText(Path))
            {
                while (!sr.EndOfStream)
                {
                    string buffer = sr.ReadLine();
                    if (buffer != "")
                    {
                        string[] tempValues = buffer.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                        if (tempValues.Length < Columns)
                            throw new Exception("Size of Column is greater than that of actual data");
                        // Values past Columns are ignored.
                        for (int i = 0; i < Columns; i++)
                            features[i + r * Columns] = double.Parse(tempValues[i]);
                        r++;
                        if (r >= Rows)
                        {
                            r = 0;
                            _allSamples.Add(new Sample(features));
                            // A new array is needed because the stored Sample keeps a reference to
                            // the old one.
                            features = new double[Rows * Columns];
                        }
                    }
                }
                sr.Close();
            }
        }
        /// <summary>
        /// For each feature position, subtracts the largest value over all samples and divides by
        /// the mean; at least one sample must be loaded.
        /// </summary>
        public void Normalize()
        {
            for (int i = 0; i < _allSamples[0].Features.Length; i++)
            {
                double max = double.MinValue;
                double sum = 0;
                foreach (Sample S in _allSamples)
                {
                    if (S.Features[i] > max)
                        max = S.Features[i];
                    sum += S.Features[i];
                }
                sum /= _allSamples.Count;
                foreach (Sample S in _allSamples)
                    S.Features[i] = (S.Features[i] - max) / sum;
            }
        }
        /// <summary>
        /// The first line holds the class names, and each later nonblank line is the next sample's
        /// target. A line beyond the sample count makes the list index throw, and samples past the
        /// last line keep a null Desired.
        /// </summary>
        public void LoadDesired(string Path)
        {
            if (_allSamples == null || _allSamples.Count == 0)
                throw new Exception("You should load Samples' Data first");
            int i=0;
            using(StreamReader sr = File.OpenText(Path))
            {
                string buffer = sr.ReadLine();
                Desired._allNames = buffer.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                while(!sr.EndOfStream)
                {
                    buffer = sr.ReadLine();
                    if (buffer != "")
                    {
                        _allSamples[i].Desired = new Desired(buffer.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries));
                        i++;
                    }
                }
                sr.Close();
            }
        }
        /// <summary>
        /// Each call draws new keys, so every foreach sees a new order; LINQ's orderby is stable,
        /// so samples with equal keys keep their stored order.
        /// </summary>
        public System.Collections.IEnumerator GetEnumerator()
        {
            // Keys come from random numbers and may repeat, so they are kept as a list of pairs.
            List<KeyValuePair<int, Sample>> tempSamples = new List<KeyValuePair<int, Sample>>();
            for (int i = 0; i < _allSamples.Count; i++)
                tempSamples.Add(new KeyValuePair<int, Sample>(_random.Next(), _allSamples[i]));
            var queryResult =
                from item in tempSamples
                orderby item.Key
                select item.Value;
            foreach (var result in queryResult)
                yield return result;
        }
    }
}

using System.Collections.Generic;

namespace Soldevia
{
    /// <summary>
    /// A series of samples, in the order they were added, with its first derivative.
    /// </summary>
    public class Frequency
    {
        public Frequency()
        {
            data = new List<float>();
        }

        /// <summary>
        /// The samples added since the last SetSize.
        /// </summary>
        public List<float> data { get; private set; }

        /// <summary>
        /// The change from each sample to the next: samples 1, 3, 2 give 2, -1. One value fewer
        /// than data; none for fewer than two samples.
        /// </summary>
        public IEnumerable<float> derivate
        {
            get
            {
                for (int i = 1; i < data.Count; i++)
                {
                    yield return data[i] - data[i - 1];
                }
            }
        }

        /// <summary>
        /// Empties the series and makes room for size samples.
        /// </summary>
        public void SetSize(int size)
        {
            data = new List<float>(size);
        }

        public void Add(float sample)
        {
            data.Add(sample);
        }
    }
}

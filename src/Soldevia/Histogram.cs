namespace Soldevia
{
    /// <summary>
    /// Counts per bin of a stroke's cells along one axis of the recognition grid. GenerateSquareWave
    /// turns the counts into high and low bins and counts the peaks (runs of high bins).
    /// </summary>
    public class Histogram
    {
        private int[] bins;

        private bool[] squareWave;

        public Histogram(int size)
        {
            bins = new int[size];
            squareWave = new bool[size];
        }

        /// <summary>
        /// Runs of high bins found by the last GenerateSquareWave.
        /// </summary>
        public int PeaksCount { get; private set; }

        /// <summary>
        /// The bin with the highest count; the lowest such bin on a tie.
        /// </summary>
        public int highestPeakIndex { get; private set; }

        /// <summary>
        /// The first bin with a count.
        /// </summary>
        public int dataStartIndex { get; private set; }

        public void Add(int bin)
        {
            bins[bin]++;
        }

        /// <summary>
        /// A bin is high when its count is above half the highest count, so the long flat parts of
        /// a stroke stand out from the one or two cells that a steep part leaves in each bin.
        /// Example: counts 0 9 2 2 2 8 1 give high bins 1 and 5, two peaks.
        /// </summary>
        public void GenerateSquareWave()
        {
            dataStartIndex = -1;
            highestPeakIndex = 0;
            for (int i = 0; i < bins.Length; i++)
            {
                if (bins[i] > 0 && dataStartIndex < 0)
                {
                    dataStartIndex = i;
                }
                if (bins[i] > bins[highestPeakIndex])
                {
                    highestPeakIndex = i;
                }
            }

            PeaksCount = 0;
            float threshold = bins.Length > 0 ? bins[highestPeakIndex] / 2f : 0f;
            for (int i = 0; i < bins.Length; i++)
            {
                squareWave[i] = bins[i] > 0 && bins[i] > threshold;
                if (squareWave[i] && (i == 0 || !squareWave[i - 1]))
                {
                    PeaksCount++;
                }
            }
        }

        /// <summary>
        /// Which half of the filled bins holds the centre of mass of the counts: UP for the higher
        /// bins (the top of the screen on the Y axis), DOWN for the lower, SEVERAL right in the
        /// middle, NULL when empty. Example: counts 0 2 2 2 9 give UP.
        /// </summary>
        public Shape.Direction Weight()
        {
            float mass = 0f;
            float moment = 0f;
            int start = -1;
            int end = -1;
            for (int i = 0; i < bins.Length; i++)
            {
                if (bins[i] > 0)
                {
                    if (start < 0)
                    {
                        start = i;
                    }
                    end = i;
                    mass += bins[i];
                    moment += bins[i] * i;
                }
            }
            if (mass == 0f)
            {
                return Shape.Direction.NULL;
            }
            float centre = moment / mass;
            float middle = (start + end) / 2f;
            if (centre > middle)
            {
                return Shape.Direction.UP;
            }
            if (centre < middle)
            {
                return Shape.Direction.DOWN;
            }
            return Shape.Direction.SEVERAL;
        }
    }
}

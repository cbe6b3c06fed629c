/*
 * Rasterises a polyline of integer points into a grid of hit counts, feeding each hit into x and y
 * histograms and finally into a Moments instance. The grid size comes from the static Scale, which
 * is fixed from the screen size on first use and shared by every instance. The grid, moments and y
 * weight are created lazily on the first read of their properties.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Soldevia
{
    public class Image
    {
        const float ImageXsize = 64f;

        #region Public Fields

        /// <summary>
        /// Captured from the screen once, at class initialisation.
        /// </summary>
        static public int ScreenHeight = Screen.height;

        static public int ScreenWidth = Screen.width;

        #endregion Public Fields

        #region Private Fields

        private int[,] array2D;

        private Histogram histX;

        private Histogram histY;

        private Shape.Direction yweight;

        private Moments moment;
        /// <summary>
        /// A zero x marks Scale as not yet computed.
        /// </summary>
        static private Vector2 imageScale = new Vector2(0, 0);

        #endregion Private Fields

        #region Public Constructors

        public Image()
        {
            // Histograms are built with the grid's width and height, so the first Image
            // constructed also fixes Scale.
            histX = new Histogram((int)Scale.x);
            histY = new Histogram((int)Scale.y);

            array2D = null;
        }

        #endregion Public Constructors

        #region Public Properties

        public int PeaksTotal
        {
            get
            {
                return HistogramX.PeaksCount + HistogramY.PeaksCount;
            }
        }

        /// <summary>
        /// Computed once and cached: y is 64 times the larger screen side divided, in integer
        /// arithmetic, by the difference of the sides, e.g. 1920x1080 gives 1920/840 = 2 and a
        /// height of 128.
        /// </summary>
        static public Vector2 Scale
        {
            get
            {
                if (imageScale.x == 0)
                {
                    imageScale.x = ImageXsize;
                    if (ScreenHeight > ScreenWidth)
                    {
                        imageScale.y = imageScale.x * (ScreenHeight / (ScreenHeight - ScreenWidth));
                    }
                    else
                    {
                        imageScale.y = imageScale.x * (ScreenWidth / (ScreenWidth - ScreenHeight));
                    }
                }
                return imageScale;
            }
        }

        #endregion Public Properties

        #region Public Properties

        public int[,] Array2D
        {
            get
            {
                if (array2D == null)
                {
                    // Allocated on first read at Scale's size, with every count starting at zero.
                    array2D = new int[(int)Scale.x, (int)Scale.y];
                }
                return array2D;
            }

            private set
            {
                this.array2D = value;
            }
        }

        public Histogram HistogramX
        {
            get
            {
                return histX;
            }

            private set
            {
                histX = value;
            }
        }

        public Histogram HistogramY
        {
            get
            {
                return histY;
            }

            private set
            {
                histY = value;
            }
        }

        /// <summary>
        /// 0 doubles as not-yet-computed, so a Weight result equal to 0 is recomputed on every
        /// read.
        /// </summary>
        public Shape.Direction YWeight
        {
            get
            {
                if (yweight == 0)
                {
                    yweight = HistogramY.Weight();
                }
                return yweight;
            }

            private set
            {
                yweight = value;
            }
        }

        public Moments Moment
        {
            get
            {
                if (moment == null)
                {
                    moment = new Moments();
                }
                return moment;
            }

            private set
            {
                moment = value;
            }
        }

        #endregion Public Properties

        #region Public Methods

        /// <summary>
        /// Draws each consecutive pair of points as a segment, so fewer than two points draw
        /// nothing, though the square waves and moments still run. Counts, histograms and moments
        /// all add to those from earlier calls.
        /// </summary>
        public void UseData(List<Point> list)
        {
            Point a = new Point(0, 0);
            Point b = new Point(0, 0);

            List<Vector2> path = new List<Vector2>();
            for (int i = 0; i <= list.Count - 2; i++)
            {
                a = list[i];
                b = list[i + 1];

                MathFunc.FillPointsBetween(out path, a.AsVector, b.AsVector);

                foreach (var cell in path)
                {
                    // The cast truncates toward zero, e.g. 3.9 becomes 3 and -0.5 becomes 0,
                    // before the bounds check drops cells outside the grid.
                    Point p = new Point(cell);
                    if (p.x < 0 || p.x >= Array2D.GetLength(0) ||
                        p.y < 0 || p.y >= Array2D.GetLength(1))
                    {
                        continue;
                    }
                    Array2D[p.x, p.y]++;
                    HistogramX.Add(p.x);
                    HistogramY.Add(p.y);
                }
                path.Clear();
            }
            HistogramX.GenerateSquareWave();
            HistogramY.GenerateSquareWave();

            // The grid passed here holds counts from every call so far, and Moment adds its sums
            // onto earlier ones.
            Moment.UseData(Array2D);
        }

        #endregion Public Methods

        #region Public Classes

        /// <summary>
        /// Integer grid coordinate with a cached float vector form.
        /// </summary>
        public class Point
        {
            #region Private Fields

            private Vector2 vector;

            #endregion Private Fields

            #region Public Constructors

            public Point(int initX, int initY)
            {
                x = initX;
                y = initY;
            }

            public Point(Vector2 xy)
            {
                x = (int)xy[0];
                y = (int)xy[1];
            }

            protected Point()
            {
            }

            #endregion Public Constructors

            #region Public Properties

            public int x { get; set; }

            public int y { get; set; }

            /// <summary>
            /// The cached vector is rebuilt only when x or y no longer match it, so it always
            /// reflects the current coordinates.
            /// </summary>
            public Vector2 AsVector
            {
                get
                {
                    if (vector.x != x || vector.y != y)
                    {
                        vector = new Vector2((float)x, (float)y);
                    }
                    return vector;
                }

                private set
                {
                }
            }

            #endregion Public Properties

            #region Public Methods

            public void Copy(Point from)
            {
                x = from.x;
                y = from.y;
            }

            /// <summary>
            /// Returns the Manhattan distance rather than a point, e.g. (1,2) - (4,0) = 3 + 2 = 5.
            /// </summary>
            public static int operator -(Point lhs, Point rhs)
            {
                return Mathf.Abs(lhs.x - rhs.x) + Mathf.Abs(lhs.y - rhs.y);
            }

            #endregion Public Methods
        }

        #endregion Public Classes
    }
}

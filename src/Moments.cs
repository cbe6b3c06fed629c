/*
 * Computes raw moments and central moments up to fourth order, either for a 2D grid whose cells
 * are weights or for a 1D series treated as value-against-index points. Each UseData or
 * UseFloatData call first sums the raw moments and derives the centre of mass from them. A second
 * pass then builds the central moments and divides them by the element count. Peakness and
 * skewness are read from the stored y-direction central moments.
 */
using UnityEngine;

/// <summary>
/// Totals start at zero only in the constructor, so each UseData or UseFloatData call adds onto
/// whatever earlier calls left.
/// </summary>
public class Moments
{
    public Moments()
    {
        m00 = 0;
        m01 = 0;
        m10 = 0;
        m11 = 0;

        cm20 = 0;
        cm02 = 0;
        cm40 = 0;
        cm04 = 0;
    }

    public float m00 { get; private set; }
    public float m01 { get; private set; }
    public float m10 { get; private set; }
    public float m11 { get; private set; }

    public float cm20 { get; private set; }
    public float cm02 { get; private set; }
    public float cm30 { get; private set; }
    public float cm03 { get; private set; }
    public float cm40 { get; private set; }
    public float cm04 { get; private set; }

    /// <summary>
    /// Float division, so with m00 of 0 (empty input or an all-zero grid) this is NaN rather than
    /// an exception.
    /// </summary>
    public float MassCenterX
    {
        get { return m10 / m00; }
    }

    public float MassCenterY
    {
        get { return m01 / m00; }
    }

    /// <summary>
    /// Fourth y central moment divided by the squared second, minus 3.
    /// </summary>
    public float Peakness
    {
        get { return cm04 / Mathf.Pow(cm02, 2f) - 3f; }
    }

    public float skewness
    {
        get { return cm03 / Mathf.Pow(cm02, 1.5f); }
    }

    #region Public Methods

    /// <summary>
    /// Grid version: x and y are the first and second indices and each cell's value is its weight,
    /// e.g. cells [0,0]=1 and [1,0]=3 give m00 4, m10 3, x centre 0.75, and cm20
    /// (1·0.5625+3·0.0625)/2 = 0.375.
    /// </summary>
    public void UseData(int[,] array)
    {
        float[] massCenter = new float[2];
        for (int x = 0; x < array.GetLength(0); x++)
        {
            for (int y = 0; y < array.GetLength(1); y++)
            {
                int val = array[x, y];
                m00 += (val);
                m10 += (val * Mathf.Pow(x, 1f));
                m01 += (val * Mathf.Pow(y, 1f));
                m11 += (val * Mathf.Pow(x, 1f) * Mathf.Pow(y, 1f));
            }
        }
        massCenter[0] = (m10 / m00);
        massCenter[1] = (m01 / m00);
        for (int x = 0; x < array.GetLength(0); x++)
        {
            for (int y = 0; y < array.GetLength(1); y++)
            {
                int val = array[x, y];
                cm20 += val * Mathf.Pow(x - massCenter[0], 2f);
                cm02 += val * Mathf.Pow(y - massCenter[1], 2f);
                cm30 += val * Mathf.Pow(x - massCenter[0], 3f);
                cm03 += val * Mathf.Pow(y - massCenter[1], 3f);
                cm40 += val * Mathf.Pow(x - massCenter[0], 4f);
                cm04 += val * Mathf.Pow(y - massCenter[1], 4f);
            }
        }

        // Central sums are weighted by cell values but divided by the number of cells, not by m00.
        cm20 = cm20 / array.Length;
        cm02 = cm02 / array.Length;

        cm30 = cm30 / array.Length;
        cm03 = cm03 / array.Length;

        cm40 = cm40 / array.Length;
        cm04 = cm04 / array.Length;
    }

    /// <summary>
    /// Series version: every element has weight 1, x is the element's value and y its index; e.g.
    /// [1,3] gives centres 2 and 0.5, cm20 ((1-2)²+(3-2)²)/2 = 1 and cm02 (0.25+0.25)/2 = 0.25.
    /// </summary>
    public void UseData(int[] array)
    {
        float[] massCenter = new float[2];
        for (int i = 0; i < array.Length; i++)
        {
            int val = array[i];
            m00 += 1;
            m10 += (int)Mathf.Pow(val, 1);
            m01 += (int)Mathf.Pow(i, 1);
            m11 += Mathf.Pow(i, 1) * Mathf.Pow(val, 1);
        }
        massCenter[0] = (m10 / m00);
        massCenter[1] = (m01 / m00);
        for (int i = 0; i < array.Length; i++)
        {
            int val = array[i];
            cm20 += Mathf.Pow((val - massCenter[0]), 2);
            cm02 += Mathf.Pow((i - massCenter[1]), 2);
            cm30 += Mathf.Pow((val - massCenter[0]), 3);
            cm03 += Mathf.Pow((i - massCenter[1]), 3);
            cm40 += Mathf.Pow((val - massCenter[0]), 4);
            cm04 += Mathf.Pow((i - massCenter[1]), 4);
        }

        cm20 = cm20 / array.Length;
        cm02 = cm02 / array.Length;

        cm30 = cm30 / array.Length;
        cm03 = cm03 / array.Length;

        cm40 = cm40 / array.Length;
        cm04 = cm04 / array.Length;
    }

    /// <summary>
    /// Same as the int series version, for float values; an empty array gives NaN centres and
    /// moments.
    /// </summary>
    public void UseFloatData(float[] array)
    {
        float[] massCenter = new float[2];
        for (int i = 0; i < array.Length; i++)
        {
            float val = array[i];
            m00 += 1;
            m10 += Mathf.Pow(val, 1);
            m01 += Mathf.Pow(i, 1);
            m11 += Mathf.Pow(i, 1) * Mathf.Pow(val, 1);
        }
        massCenter[0] = (m10 / m00);
        massCenter[1] = (m01 / m00);
        for (int i = 0; i < array.Length; i++)
        {
            float val = array[i];
            cm20 += Mathf.Pow((val - massCenter[0]), 2);
            cm02 += Mathf.Pow((i - massCenter[1]), 2);
            cm30 += Mathf.Pow((val - massCenter[0]), 3);
            cm03 += Mathf.Pow((i - massCenter[1]), 3);
            cm40 += Mathf.Pow((val - massCenter[0]), 4);
            cm04 += Mathf.Pow((i - massCenter[1]), 4);
        }

        cm20 = cm20 / array.Length;
        cm02 = cm02 / array.Length;

        cm30 = cm30 / array.Length;
        cm03 = cm03 / array.Length;

        cm40 = cm40 / array.Length;
        cm04 = cm04 / array.Length;
    }

    #endregion Public Methods

}

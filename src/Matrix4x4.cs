/*
 * Read-only 4×4 matrix of doubles. It can be built from 16 column-major values or from 15 named
 * elements with the bottom-right element fixed at 1. Callers read it through the indexer or the
 * named accessors, and matrices compare element by element.
 */
using System;

internal sealed class Matrix4x4 : IEquatable<Matrix4x4>
{
    #region Variables

    private readonly double[,] values;

    /// <summary>
    /// All sixteen elements are 0, including [3,3], unlike any matrix built with the 15-argument
    /// constructor.
    /// </summary>
    public static readonly Matrix4x4 Zero = new Matrix4x4();
    /// <summary>
    /// The arguments put 1 at m11, m22 and m33 and 0 everywhere else; the constructor supplies
    /// [3,3] = 1.
    /// </summary>
    public static readonly Matrix4x4 Identity = new Matrix4x4(1d, 0d, 0d, 0d, 1d, 0d, 0d, 0d, 1d, 0d, 0d, 0d, 0d, 0d, 0d);

    #endregion

    #region Constructors

    private Matrix4x4()
    {
        this.values = new double[4, 4];
    }

    public Matrix4x4(double[] elements) : this()
    {
        if (elements == null)
            throw new ArgumentNullException(StringLookup.Get(-1718217269));

        if (elements.Length != 16)
            throw new ArgumentException(StringLookup.Get(-1718217264), StringLookup.Get(-1718217219));

        int position = 0;
        // Fills column by column: elements[0..3] become column 0, so elements[1] lands in [1,0]
        // and elements[4] in [0,1].
        for (int column = 0; column < 4; column++)
        {
            for (int row = 0; row < 4; row++)
            {
                this.values[row, column] = elements[position];
                position++;
            }
        }
    }

    /// <summary>
    /// Parameter order is the upper 3×3 block row by row, then the right column m14 to m34, then
    /// the bottom row m41 to m43.
    /// </summary>
    public Matrix4x4(double m11, double m12, double m13, double m21, double m22, double m23,
        double m31, double m32, double m33, double m14, double m24, double m34,
        double m41, double m42, double m43) : this()
    {
        this.values[0, 0] = m11;
        this.values[0, 1] = m12;
        this.values[0, 2] = m13;
        this.values[1, 0] = m21;
        this.values[1, 1] = m22;
        this.values[1, 2] = m23;
        this.values[2, 0] = m31;
        this.values[2, 1] = m32;
        this.values[2, 2] = m33;
        this.values[0, 3] = m14;
        this.values[1, 3] = m24;
        this.values[2, 3] = m34;
        this.values[3, 0] = m41;
        this.values[3, 1] = m42;
        this.values[3, 2] = m43;
        this.values[3, 3] = 1d;
    }

    #endregion

    #region Properties

    public double this[int row, int column]
    {
        // Indices outside 0 to 3 throw IndexOutOfRangeException from the array.
        get { return this.values[row, column]; }
    }

    #endregion

    #region Methods

    public double M11() { return this.values[0, 0]; }

    public double M12() { return this.values[0, 1]; }

    public double M13() { return this.values[0, 2]; }

    public double M21() { return this.values[1, 0]; }

    public double M22() { return this.values[1, 1]; }

    public double M23() { return this.values[1, 2]; }

    public double M31() { return this.values[2, 0]; }

    public double M32() { return this.values[2, 1]; }

    public double M33() { return this.values[2, 2]; }

    public double M14() { return this.values[0, 3]; }

    public double M24() { return this.values[1, 3]; }

    public double M34() { return this.values[2, 3]; }

    public bool Equals(Matrix4x4 other)
    {
        if (other == null)
            return false;

        double[,] own = this.values;
        double[,] others = other.values;

        for (int row = 0; row < 4; row++)
        {
            for (int column = 0; column < 4; column++)
            {
                // The comparison is exact, so a matrix that holds NaN is not equal even to itself.
                if (own[row, column] != others[row, column])
                    return false;
            }
        }

        return true;
    }

    public override bool Equals(object obj)
    {
        Matrix4x4 other = obj as Matrix4x4;
        if (other == null)
            return false;

        return this.Equals(other);
    }

    public override int GetHashCode()
    {
        double hash = 0d;
        for (int row = 0; row < 4; row++)
        {
            for (int column = 0; column < 4; column++)
                hash += this.values[row, column] * (4 * row + column);
        }

        return (int)hash;
    }

    #endregion
}

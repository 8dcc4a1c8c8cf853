/*
 * Abstract base for an index range bounded by MinIndex and MaxIndex, with an Extent. Range tests,
 * mapping and substitution are left to subclasses. The virtual defaults treat the range as a
 * single cell: row lookups accept only row 0 and return the bounds, per-index first, last and
 * default values are 1, and minimum, maximum and spacing-style values are 0. Clear throws
 * UnsupportedException unless a subclass overrides it.
 */
using System;

internal abstract class IndexRange : IMapper, IIndexed
{
    protected internal int MinIndex;
    protected internal int MaxIndex;
    protected internal int Extent;

    public abstract void Reset();

    public abstract bool IsInRange(int index);

    public abstract int Map(int index);

    public abstract Substitution MapItem(Substitution item, int index);

    public abstract int GetAlternate(int index);

    public abstract Substitution MapRange(Substitution item, int index);

    protected IndexRange()
    {
    }

    public virtual int First => MinIndex;

    public virtual int Last => MaxIndex;

    /// <summary>
    /// The X-named members return the lower bound and the Y-named ones return the upper bound, both
    /// here and in CellOffsetX and CellOffsetY.
    /// </summary>
    public virtual int EndX => MinIndex;

    public virtual int EndY => MaxIndex;

    public virtual int CellOffsetX => MinIndex;

    public virtual int CellOffsetY => MaxIndex;

    public virtual int Extent2 => Extent;

    public virtual int Padding => 0;

    public virtual int Spacing => 0;

    public virtual int Margin => 0;

    public virtual int Gap => 0;

    public virtual int Indent => 0;

    public virtual int GetFirst(int index)
    {
        return 1;
    }

    public virtual int GetLast(int index)
    {
        return 1;
    }

    /// <summary>
    /// Only the row is checked and any column is accepted, unlike ValidatePosition, which also
    /// requires column 0.
    /// </summary>
    public virtual int GetFirstAt(int row, int column)
    {
        if (row != 0)
            throw new Exception(StringLookup.Z(-1718346623));
        return MinIndex;
    }

    public virtual int GetLastAt(int row, int column)
    {
        if (row != 0)
            throw new Exception(StringLookup.Z(-1718346623));
        return MaxIndex;
    }

    public virtual int GetStart(int index)
    {
        return MinIndex;
    }

    public virtual int GetEnd(int index)
    {
        return MaxIndex;
    }

    public virtual void ValidatePosition(int row, int column)
    {
        if (row != 0 || column != 0)
            throw new ArgumentException();
    }

    public virtual void Clear()
    {
        throw new UnsupportedException();
    }

    /// <summary>
    /// A given pair is reused: its Z and u are set to 0 and the same instance is returned. A new
    /// IntPair is made only for null. ResetToOne does the same with 1.
    /// </summary>
    public virtual IntPair ResetToZero(IntPair pair)
    {
        if (pair != null)
        {
            pair.Z = 0;
            pair.u = 0;
            return pair;
        }
        return new IntPair(0, 0);
    }

    public virtual int GetMinimum(int index)
    {
        return 0;
    }

    public virtual int GetMaximum(int index)
    {
        return 0;
    }

    public virtual IntPair ResetToOne(IntPair pair)
    {
        if (pair != null)
        {
            pair.Z = 1;
            pair.u = 1;
            return pair;
        }
        return new IntPair(1, 1);
    }

    public virtual int DefaultValue()
    {
        return 1;
    }
}

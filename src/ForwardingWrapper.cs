/// <summary>
/// Passes every IIndexed call straight to the wrapped instance, so subclasses only override the
/// members they need to change. The one state it adds is lastValue, refreshed by SetRange and
/// Advance after they delegate. Because GetCurrent is virtual, lastValue reflects a subclass
/// override of it, not necessarily the inner value. The inner reference is not checked for null.
/// </summary>
internal abstract class ForwardingWrapper : IIndexed
{
    /// <summary>
    /// Starts at 0 and changes only after SetRange or Advance, so reading it before either call
    /// gives 0, not the current value.
    /// </summary>
    protected internal int lastValue;

    protected internal IIndexed inner;

    protected internal ForwardingWrapper(IIndexed inner)
    {
        this.inner = inner;
    }

    public virtual int GetIndex()
    {
        return inner.GetIndex();
    }

    public virtual int GetLength()
    {
        return inner.GetLength();
    }

    public virtual int GetWidth()
    {
        return inner.GetWidth();
    }

    public virtual int GetHeight()
    {
        return inner.GetHeight();
    }

    public virtual int GetDepth()
    {
        return inner.GetDepth();
    }

    public virtual int GetStride()
    {
        return inner.GetStride();
    }

    public virtual int GetOffset()
    {
        return inner.GetOffset();
    }

    public virtual int GetCurrent()
    {
        return inner.GetCurrent();
    }

    public virtual int GetMinimum()
    {
        return inner.GetMinimum();
    }

    public virtual int GetMaximum()
    {
        return inner.GetMaximum();
    }

    public virtual int GetCapacity()
    {
        return inner.GetCapacity();
    }

    public virtual int GetLimit()
    {
        return inner.GetLimit();
    }

    public virtual int GetIndexAt(int index)
    {
        return inner.GetIndexAt(index);
    }

    public virtual int GetLengthAt(int index)
    {
        return inner.GetLengthAt(index);
    }

    public virtual int GetRange(int start, int end)
    {
        return this.inner.GetRange(start, end);
    }

    public virtual int ClampLength(int start, int end)
    {
        return this.inner.ClampLength(start, end);
    }

    public virtual int GetWidthAt(int index)
    {
        return inner.GetWidthAt(index);
    }

    public virtual int GetHeightAt(int index)
    {
        return inner.GetHeightAt(index);
    }

    public virtual int GetDepthAt(int index)
    {
        return inner.GetDepthAt(index);
    }

    public virtual void SetRange(int start, int end)
    {
        this.inner.SetRange(start, end);
        // Refreshed after the inner range changes, so the cached value matches the new position.
        lastValue = GetCurrent();
    }

    public virtual void Advance()
    {
        inner.Advance();
        // Read after stepping, so lastValue always holds the value at the position just reached.
        lastValue = GetCurrent();
    }

    public virtual IntPair Transform(IntPair value)
    {
        return inner.Transform(value);
    }

    public virtual int GetStrideAt(int index)
    {
        return inner.GetStrideAt(index);
    }

    public virtual int GetOffsetAt(int index)
    {
        return inner.GetOffsetAt(index);
    }

    public virtual IntPair TransformLength(IntPair value)
    {
        return inner.TransformLength(value);
    }

    public virtual int GetTotal()
    {
        return inner.GetTotal();
    }
}

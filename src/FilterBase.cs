/// <summary>
/// Base filter whose virtual members return fixed answers for capability queries. Each strict and
/// lenient decode, encode and validate call reports an error through ArrayHelpers.Z and returns
/// false, naming the filter that Context.jvs finds for Context.gmn.m, or else that raw value.
/// ReserveBuffer also reports an error and returns false. GetBufferSize turns a size below 1 into
/// 8192 divided by Context.jvq(): a zero divisor counts as 1 and a zero result becomes 1, so a unit
/// of 3 gives 2730. NormalizeDimensions sets widths and heights below 1 to 256 and passes any value
/// that is not a multiple of 16 to ArrayHelpers.Z(value, 16).
/// </summary>
internal class FilterBase
{
    public FilterBase(ArrayHelpers context, FilterParams owner, string name)
    {
        this.Owner = owner;
        this.Context = context;
        this.Name = name;
    }

    public virtual bool IsSupported()
    {
        return false;
    }

    public virtual bool IsLossy()
    {
        return false;
    }

    public virtual bool IsReadable()
    {
        return true;
    }

    public virtual bool IsWritable()
    {
        return true;
    }

    public virtual bool AcceptsShort(short value)
    {
        return true;
    }

    public virtual bool DecodeStrict(byte[] buffer, int offset, int count, short flags)
    {
        return this.FailStrict(StringLookup.Z(-1718093763));
    }

    public virtual bool EncodeStrict(byte[] buffer, int offset, int count, short flags)
    {
        return this.FailStrict(StringLookup.Z(-1718155919));
    }

    public virtual bool ValidateStrict(byte[] buffer, int offset, int count, short flags)
    {
        return this.FailStrict(StringLookup.Z(-1718155907));
    }

    public virtual bool IsSeekable()
    {
        return true;
    }

    public virtual bool AcceptsShortOutput(short value)
    {
        return true;
    }

    public virtual bool IsBuffered()
    {
        return true;
    }

    public virtual bool DecodeLenient(byte[] buffer, int offset, int count, short flags)
    {
        return this.FailLenient(StringLookup.Z(-1718093763));
    }

    public virtual bool EncodeLenient(byte[] buffer, int offset, int count, short flags)
    {
        return this.FailLenient(StringLookup.Z(-1718155919));
    }

    public virtual bool ValidateLenient(byte[] buffer, int offset, int count, short flags)
    {
        return this.FailLenient(StringLookup.Z(-1718155907));
    }

    public virtual void Reset()
    {
    }

    public virtual bool ReserveBuffer(int size)
    {
        ArrayHelpers.Z(this.Context, this.Context.q, this.Context.gmj, StringLookup.Z(-1718093618), new object[0]);
        return false;
    }

    public virtual void Flush()
    {
    }

    public virtual int GetBufferSize(int size)
    {
        if (size < 1)
        {
            int unit = this.Context.jvq();
            size = 8192 / ((unit == 0) ? 1 : unit);
            if (size == 0)
            {
                size = 1;
            }
        }
        return size;
    }

    public virtual void NormalizeDimensions(ref int width, ref int height)
    {
        if (width < 1)
        {
            width = 256;
        }
        if (height < 1)
        {
            height = 256;
        }
        if ((width & 15) != 0)
        {
            width = ArrayHelpers.Z(width, 16);
        }
        if ((height & 15) != 0)
        {
            height = ArrayHelpers.Z(height, 16);
        }
    }

    private bool FailLenient(string operation)
    {
        FilterBase filter = this.Context.jvs(this.Context.gmn.m);
        if (filter != null)
        {
            ArrayHelpers.Z(this.Context, this.Context.q, this.Context.gmj, StringLookup.Z(-1718093685), new object[]
            {
                filter.Name,
                operation
            });
        }
        else
        {
            ArrayHelpers.Z(this.Context, this.Context.q, this.Context.gmj, StringLookup.Z(-1718093647), new object[]
            {
                this.Context.gmn.m,
                operation
            });
        }
        return false;
    }

    private bool FailStrict(string operation)
    {
        FilterBase filter = this.Context.jvs(this.Context.gmn.m);
        if (filter != null)
        {
            ArrayHelpers.Z(this.Context, this.Context.q, this.Context.gmj, StringLookup.Z(-1718093972), new object[]
            {
                filter.Name,
                operation
            });
        }
        else
        {
            ArrayHelpers.Z(this.Context, this.Context.q, this.Context.gmj, StringLookup.Z(-1718094054), new object[]
            {
                this.Context.gmn.m,
                operation
            });
        }
        return false;
    }

    protected internal FilterParams Owner;

    protected ArrayHelpers Context;

    protected internal string Name;
}

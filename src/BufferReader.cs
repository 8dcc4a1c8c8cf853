/// <summary>
/// Passes bytes unchanged between caller buffers and the shared Context buffer E, and ignores the
/// kind argument everywhere. The three strict operations copy out of E at position N and need at
/// least count bytes left in H. The three lenient ones copy into E, growing H up to the limit v.
/// GetBufferSize advances N by rows times Context.x, and the remaining overrides always report
/// true.
/// </summary>
internal sealed class BufferReader : FilterBase
{
    public BufferReader(ArrayHelpers helpers, FilterParams parameters, string name)
        : base(helpers, parameters, name)
    {
    }

    public override bool IsReadable()
    {
        return true;
    }

    public override bool IsSupported()
    {
        return true;
    }

    public override bool Flush()
    {
        return true;
    }

    public override bool DecodeStrict(byte[] buffer, int offset, int count, short kind)
    {
        return CopyFromContext(buffer, offset, count, kind);
    }

    public override bool EncodeStrict(byte[] buffer, int offset, int count, short kind)
    {
        return CopyFromContext(buffer, offset, count, kind);
    }

    public override bool ValidateStrict(byte[] buffer, int offset, int count, short kind)
    {
        return CopyFromContext(buffer, offset, count, kind);
    }

    public override bool DecodeLenient(byte[] buffer, int offset, int count, short kind)
    {
        return CopyToContext(buffer, offset, count, kind);
    }

    public override bool EncodeLenient(byte[] buffer, int offset, int count, short kind)
    {
        return CopyToContext(buffer, offset, count, kind);
    }

    public override bool ValidateLenient(byte[] buffer, int offset, int count, short kind)
    {
        return CopyToContext(buffer, offset, count, kind);
    }

    public override bool GetBufferSize(int rows)
    {
        // Skips rows * x bytes: 3 rows with x = 16 move N forward by 48 and lower H by 48.
        Context.N += rows * Context.x;
        Context.H -= rows * Context.x;
        return true;
    }

    /// <summary>
    /// Fills in chunks so H never passes v. With v = 100, H = 90 and count = 25, it copies 10
    /// bytes, then calls Context.jvk() and stops with false if that returns false, then copies the
    /// other 15.
    /// </summary>
    private bool CopyToContext(byte[] buffer, int offset, int count, short kind)
    {
        while (count > 0)
        {
            int chunk = count;
            if (Context.H + chunk > Context.v)
            {
                chunk = Context.v - Context.H;
            }
            System.Buffer.BlockCopy(buffer, offset, Context.E, Context.N, chunk);
            Context.N += chunk;
            Context.H += chunk;
            offset += chunk;
            count -= chunk;
            if (Context.H >= Context.v && !Context.jvk())
            {
                return false;
            }
        }
        return true;
    }

    private bool CopyFromContext(byte[] buffer, int offset, int count, short kind)
    {
        // Copies nothing and reports through ArrayHelpers.Z when fewer than count bytes remain, so
        // N and H stay unchanged on failure.
        if (Context.H < count)
        {
            ArrayHelpers.Z(Context, Context.q, Context.gmj, StringLookup.Z(-1718157184), new object[] { Context.gmo });
            return false;
        }
        System.Buffer.BlockCopy(Context.E, Context.N, buffer, offset, count);
        Context.N += count;
        Context.H -= count;
        return true;
    }
}

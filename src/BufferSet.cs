/// <summary>
/// Holds an on/off flag and two byte arrays of 17 and 256 bytes, allocated once per instance and
/// returned as the same arrays so callers fill them in place.
/// </summary>
internal sealed class BufferSet
{
    public bool IsEnabled()
    {
        return this.enabled;
    }

    public void SetEnabled(bool value)
    {
        this.enabled = value;
    }

    internal BufferSet()
    {
    }

    internal byte[] GetHeaderBuffer()
    {
        return this.headerBuffer;
    }

    internal byte[] GetTableBuffer()
    {
        return this.tableBuffer;
    }
    private readonly byte[] headerBuffer = new byte[17];
    private bool enabled;
    private readonly byte[] tableBuffer = new byte[256];
}

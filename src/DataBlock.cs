/// <summary>
/// Mutable value holding a codec descriptor, a length and a payload.
/// </summary>
internal struct DataBlock
{
    public CodecDescriptor Descriptor;

    public int Length;

    public byte[] Payload;
}

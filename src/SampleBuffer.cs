/// <summary>
/// Holds a tag byte, a length and a zero-filled byte array whose size is set separately from the
/// length.
/// </summary>
internal sealed class SampleBuffer
{
	private byte tag;

	private int length;

	private byte[] buffer;

	internal SampleBuffer(byte tag, int length, int size)
	{
		this.tag = tag;
		this.length = length;
		this.buffer = new byte[size];
	}

	public byte GetTag()
	{
		return this.tag;
	}

	public int GetLength()
	{
		return this.length;
	}

	public byte[] GetBuffer()
	{
		return this.buffer;
	}
}

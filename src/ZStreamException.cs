using System.IO;

/// <summary>
/// Thrown by the zlib decoder on bad arguments and on damaged data.
/// </summary>
internal sealed class ZStreamException : IOException
{
	public ZStreamException(string message) : base(message)
	{
	}
}

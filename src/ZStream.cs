using System.IO;

/// <summary>
/// The state shared by the zlib decoder and its caller: the input still to read, the running
/// totals and checksum, the last error message and where the decoded bytes go.
/// </summary>
internal sealed class ZStream
{
	internal byte[] InputBuffer;

	internal int InputIndex;

	internal int AvailableIn;

	internal long TotalIn;

	internal long TotalOut;

	/// <summary>
	/// The Adler-32 of the output so far, or the dictionary id while one is awaited.
	/// </summary>
	internal uint Adler;

	internal string Message;

	internal Stream Output;
}

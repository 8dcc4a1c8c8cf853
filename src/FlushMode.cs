/// <summary>
/// The zlib flush values passed to a decode call.
/// </summary>
internal enum FlushMode
{
	None,
	Partial,
	Sync,
	Full,
	Finish
}

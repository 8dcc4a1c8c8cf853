/// <summary>How a word-processing document is written; the default is a .docx package.</summary>
internal sealed class FileSaveOptions
{
	private FileSaveOptions()
	{
	}

	public static FileSaveOptions CreateDefault()
	{
		return new FileSaveOptions();
	}
}

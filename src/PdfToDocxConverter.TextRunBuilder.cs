internal sealed partial class PdfToDocxConverter
{
	private sealed partial class TextRunBuilder
	{
		/// <summary>The inline collection that runs are added to.</summary>
		private readonly ObjectNodeCollection bbx;
	}
}

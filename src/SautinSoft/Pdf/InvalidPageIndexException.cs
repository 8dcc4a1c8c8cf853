using System;

namespace SautinSoft.Pdf
{
	/// <summary>A page index given in save options is negative.</summary>
	internal sealed class InvalidPageIndexException : PdfException
	{
		internal InvalidPageIndexException(string message)
			: base(message, null)
		{
		}
	}
}

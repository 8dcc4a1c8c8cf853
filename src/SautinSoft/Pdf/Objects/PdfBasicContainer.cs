using System.Collections.Generic;

namespace SautinSoft.Pdf.Objects
{
	/// <summary>
	/// Basic class for collections and indirect objects.
	/// </summary>
	public abstract partial class PdfBasicContainer : PdfBasicObject
	{
		/// <summary>
		/// Yields lazily from this object up to the root, so Any stops at the first match.
		/// </summary>
		private IEnumerable<PdfBasicContainer> _GetTrailRecursively(bool includeCurrent)
		{
			if (includeCurrent)
			{
				yield return this;
			}

			var current = GetParent();

			while (current != null)
			{
				yield return current;
				current = current.GetParent();
			}
		}
	}
}

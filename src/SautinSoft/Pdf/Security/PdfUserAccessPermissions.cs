namespace SautinSoft.Pdf.Security
{
	#region PdfUserAccessPermissions

	/// <summary>
	/// PrintHighResolution is 0x0804, which includes the Print bit 0x0004, so setting it also sets
	/// Print. Test it with (value &amp; PrintHighResolution) == PrintHighResolution, not a nonzero
	/// check.
	/// </summary>
	[System.Flags]
	public enum PdfUserAccessPermissions
	{
		/// <summary>
		/// HasFlag(None) is always true, so test for None by equality.
		/// </summary>
		None = 0x0000,

		/// <summary>
		///		(Security handlers of revision 2) Print the document (possibly not at the highest resolution).
		/// </summary>
		Print = 0x0004,

		/// <summary>
		///		(Security handlers of revision 3 or greater) Modify the contents of the document by operations other than those controlled by
		///		CommentAndFillForm, FillForm and AssembleDocument bits.
		/// </summary>
		ChangeContent = 0x0008,

		/// <summary>
		///		(Security handlers of revision 2) Copy or otherwise extract text and graphics from the document, including extracting text and graphics
		///		(in support of accessibility to users with disabilities or for other purposes).
		/// </summary>
		CopyContent = 0x0010,

		/// <summary>
		///		(Security handlers of revision 3 or greater) Add or modify text annotations, fill in interactive form fields, and, if CopyContent bit is set,
		///		also create or modify interactive form fields (including signature fields).
		/// </summary>
		CommentAndFillForm = 0x0020,

		/// <summary>
		///		(Security handlers of revision 3 or greater) Fill in existing interactive form fields (including signature fields), even if
		///		CommentFillInForm bit is not set.
		/// </summary>
		FillForm = 0x0100,

		/// <summary>
		///		(Security handlers of revision 3 or greater) Extract text and graphics (but presentation of text and graphics may be modified), in support of
		///		accessibility to users with disabilities or for other purposes.
		/// </summary>
		CopyContentForAccessibility = 0x0200,

		/// <summary>
		///		(Security handlers of revision 3 or greater) Assemble the document (insert, rotate, or delete pages and create bookmarks or thumbnail images),
		///		even if ChangeContent bit is not set.
		/// </summary>
		AssembleDocument = 0x0400,

		/// <summary>
		///		(Security handlers of revision 3 or greater) Print the document to a representation from which a faithful digital copy of the PDF
		///		document could be generated. When this bit is not set, printing is limited to a low-level representation of the appearance of the
		///		document, possibly of degraded quality.
		/// </summary>
		PrintHighResolution = 0x0804
	}

	#endregion
}

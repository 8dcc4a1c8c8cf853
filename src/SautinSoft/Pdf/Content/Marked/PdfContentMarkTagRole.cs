using System;

namespace SautinSoft.Pdf.Content.Marked
{
	/// <summary>
	/// Unknown is zero, so a default value reads as Unknown. Each other member stands for the tag
	/// of the same name, one to one.
	/// </summary>
	public enum PdfContentMarkTagRole
	{
		/// <summary>
		/// Represents the tag role is unknown.
		/// </summary>
		Unknown,

		/// <summary>
		/// Represents the tag role is defined by 'OC' value.
		/// </summary>
		OC,

		/// <summary>
		/// Represents the tag role is defined by 'Artifact' value.
		/// </summary>
		Artifact,

		/// <summary>
		/// Represents the tag role is defined by 'TagSuspect' value.
		/// </summary>
		TagSuspect,

		/// <summary>
		/// Represents the tag role is defined by 'ReversedChars' value.
		/// </summary>
		ReversedChars,

		/// <summary>
		/// Represents the tag role is defined by 'Span' value.
		/// </summary>
		Span,

		/// <summary>
		/// Represents the tag role is defined by 'Clip' value.
		/// </summary>
		Clip,

		/// <summary>
		/// Represents the tag role is defined by 'AF' value.
		/// </summary>
		AF
	}
}

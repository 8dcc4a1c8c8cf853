using System;

namespace SautinSoft.Pdf.Content
{
	/// <summary>
	/// Represents a font face: one member of a font family with its own style, weight and stretch.
	/// </summary>
	public sealed class PdfFontFace
	{
		private readonly FontInfo fontInfo;

		private PdfFontFamily family;

		internal PdfFontFace(FontInfo fontInfo)
		{
			this.fontInfo = fontInfo ?? throw new ArgumentNullException(nameof(fontInfo));
		}

		internal PdfFontFace(FontInfo fontInfo, PdfFontFamily family)
			: this(fontInfo)
		{
			this.family = family;
		}

		/// <summary>Gets the standard Courier font face.</summary>
		public static PdfFontFace Courier => Standard("Courier");

		/// <summary>Gets the standard Courier-Bold font face.</summary>
		public static PdfFontFace CourierBold => Standard("Courier-Bold");

		/// <summary>Gets the standard Courier-BoldOblique font face.</summary>
		public static PdfFontFace CourierBoldOblique => Standard("Courier-BoldOblique");

		/// <summary>Gets the standard Courier-Oblique font face.</summary>
		public static PdfFontFace CourierOblique => Standard("Courier-Oblique");

		/// <summary>Gets the standard Helvetica font face.</summary>
		public static PdfFontFace Helvetica => Standard("Helvetica");

		/// <summary>Gets the standard Helvetica-Bold font face.</summary>
		public static PdfFontFace HelveticaBold => Standard("Helvetica-Bold");

		/// <summary>Gets the standard Helvetica-BoldOblique font face.</summary>
		public static PdfFontFace HelveticaBoldOblique => Standard("Helvetica-BoldOblique");

		/// <summary>Gets the standard Helvetica-Oblique font face.</summary>
		public static PdfFontFace HelveticaOblique => Standard("Helvetica-Oblique");

		/// <summary>Gets the standard Symbol font face.</summary>
		public static PdfFontFace Symbol => Standard("Symbol");

		/// <summary>Gets the standard Times-Roman font face.</summary>
		public static PdfFontFace Times => Standard("Times-Roman");

		/// <summary>Gets the standard Times-Bold font face.</summary>
		public static PdfFontFace TimesBold => Standard("Times-Bold");

		/// <summary>Gets the standard Times-BoldItalic font face.</summary>
		public static PdfFontFace TimesBoldItalic => Standard("Times-BoldItalic");

		/// <summary>Gets the standard Times-Italic font face.</summary>
		public static PdfFontFace TimesItalic => Standard("Times-Italic");

		/// <summary>Gets the standard ZapfDingbats font face.</summary>
		public static PdfFontFace ZapfDingbats => Standard("ZapfDingbats");

		/// <summary>The default face of new text and form fields (Helvetica).</summary>
		internal static PdfFontFace M => Helvetica;

		/// <summary>The face of new push-button captions (Helvetica).</summary>
		internal static PdfFontFace e => Helvetica;

		/// <summary>The face of check marks and radio symbols (ZapfDingbats).</summary>
		internal static PdfFontFace O => ZapfDingbats;

		/// <summary>The Symbol face.</summary>
		internal static PdfFontFace p => Symbol;

		private static readonly System.Collections.Generic.Dictionary<string, PdfFontFace> standardFaces = new System.Collections.Generic.Dictionary<string, PdfFontFace>();

		/// <summary>
		/// Standard faces are built on first use and then shared, so each name always gives the
		/// same object.
		/// </summary>
		private static PdfFontFace Standard(string postScriptName)
		{
			lock (standardFaces)
			{
				if (!standardFaces.TryGetValue(postScriptName, out PdfFontFace face))
					standardFaces[postScriptName] = face = new PdfFontFace(FontMetricsLoader.Get(postScriptName));
				return face;
			}
		}

		/// <summary>
		/// Gets the name of the font family that this face belongs to.
		/// </summary>
		public string Name => this.fontInfo.GetFamilyName();

		/// <summary>
		/// Gets the font family that this face belongs to.
		/// </summary>
		public PdfFontFamily Family => this.family ??= new PdfFontFamily(this.Name, new[] { this });

		/// <summary>Gets the style of the face.</summary>
		public PdfFontStyle Style => this.fontInfo.GetStyle();

		/// <summary>Gets the weight of the face.</summary>
		public PdfFontWeight Weight => this.fontInfo.GetWeight();

		/// <summary>Gets the stretch of the face.</summary>
		public PdfFontStretch Stretch => this.fontInfo.GetStretch();

		internal FontInfo Z()
		{
			return this.fontInfo;
		}

		internal FontInfo GetFontInfo()
		{
			return this.fontInfo;
		}

		internal void SetFamily(PdfFontFamily family)
		{
			this.family = family;
		}

		/// <summary>
		/// Returns the family, weight, style and stretch of the face.
		/// </summary>
		public override string ToString()
		{
			return this.fontInfo.ToString();
		}
	}
}

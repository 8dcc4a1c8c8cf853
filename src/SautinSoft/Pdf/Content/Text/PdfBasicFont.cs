using System;
using System.Linq;
using SautinSoft.Pdf;
using SautinSoft.Pdf.Content;
using SautinSoft.Pdf.Objects;

namespace SautinSoft.Pdf.Content.Text
{
	/// <summary>
	/// Represents a font resource of a PDF document.
	/// </summary>
	/// <remarks>
	/// Wraps a font dictionary, decodes shown strings into glyphs and resolves the font program that
	/// draws them. Fonts created for new text carry the subset that collects their glyphs; fonts read
	/// from a document have none.
	/// </remarks>
	public abstract class PdfBasicFont : PdfObject
	{
		private readonly PdfDictionary dictionary;

		private readonly PdfFontSubset subset;

		private FontInfo resolvedFace;

		private protected PdfBasicFont(PdfDictionary dictionary, PdfFontSubset subset)
		{
			this.dictionary = dictionary;
			this.subset = subset;
			// Registered as the dictionary's wrapper, so FromDictionary returns this object.
			dictionary.SetOwner(this);
		}

		internal override PdfBasicCollection GetCollection()
		{
			return this.dictionary;
		}

		internal PdfFontSubset GetSubset()
		{
			return this.subset;
		}

		internal abstract FontDescriptor2 FontDescriptor { get; }

		internal abstract string BaseFontName { get; }

		internal abstract GlyphInfo[] DecodeGlyphs(PdfString text);

		/// <summary>Encodes text into the codes of this font.</summary>
		internal virtual PdfString EncodeText(params char[] chars)
		{
			return this.CreateLiteralString(chars);
		}

		internal virtual PdfString CreateLiteralString(params char[] chars)
		{
			return PdfString.CreateFromBytes(chars.Select(c => (byte)c).ToArray(), PdfStringForm.Literal);
		}

		/// <summary>
		/// Reads the dictionary again; the resolved face is looked up anew on next use.
		/// </summary>
		internal virtual void LoadFromDictionary()
		{
			this.resolvedFace = null;
		}

		internal virtual void InitializeFont()
		{
			this.LoadFromDictionary();
		}

		/// <summary>The font program embedded in the document, or null.</summary>
		private protected virtual FontInfo GetFontSource()
		{
			FontDescriptor2 descriptor = this.FontDescriptor;
			return descriptor != null ? descriptor.GetFontProgram() : null;
		}

		/// <summary>
		/// The program that draws the glyphs: the embedded one, else the subset's source, else the
		/// installed face that best matches the descriptor or the base font name.
		/// </summary>
		internal virtual FontInfo GetFontFace()
		{
			if (this.resolvedFace != null)
				return this.resolvedFace;
			FontInfo face = this.GetFontSource();
			if (face == null && this.subset != null)
				face = this.subset.GetSource();
			if (face == null)
			{
				FontDescriptor2 descriptor = this.FontDescriptor;
				PdfFontFace match = descriptor != null
					? PdfFonts.SystemFontFaces.FindFaceByRequest(descriptor, true)
					: null;
				if (match == null)
				{
					PdfFontStyle? style;
					PdfFontWeight? weight;
					string name = FontFaceSelector.ExtractStyleAndWeight(this.BaseFontName, out style, out weight);
					match = PdfFonts.SystemFontFaces.FindFaceByName(name, null, style ?? PdfFontStyle.Normal, weight ?? PdfFontWeight.Normal, PdfFontStretch.Normal, true)
						?? PdfFonts.StandardFontFaces.FindFaceByName(name, null, style ?? PdfFontStyle.Normal, weight ?? PdfFontWeight.Normal, PdfFontStretch.Normal, true)
						?? PdfFontFace.M;
				}
				face = match.Z();
			}
			return this.resolvedFace = face;
		}

		internal virtual FontInfo GetFontMetrics()
		{
			return this.GetFontFace();
		}

		internal FontInfo FontInfo => this.GetFontMetrics();

		/// <summary>Decodes a shown string into glyphs.</summary>
		internal GlyphInfo[] __n109981cf169c718777c91422(PdfString text)
		{
			return this.DecodeGlyphs(text);
		}

		/// <summary>The face that draws the glyphs.</summary>
		internal FontInfo __n200c755a10f4c1bed12e17bd()
		{
			return this.GetFontFace();
		}

		internal FontInfo __n0293587f32c51217deca375d()
		{
			return this.GetFontFace();
		}

		internal FontInfo u()
		{
			return this.GetFontFace();
		}

		/// <summary>The embedded font program, or null.</summary>
		internal FontInfo Z()
		{
			return this.GetFontSource();
		}

		internal FontInfo GetFontData()
		{
			return this.GetFontFace();
		}

		/// <summary>The embedded program may be embedded again (its licence allows it).</summary>
		internal bool htd()
		{
			FontInfo source = this.GetFontSource();
			return source != null && source.Source().CanEmbed();
		}

		/// <summary>Writes the glyphs that new text added into the font dictionaries.</summary>
		internal void hte()
		{
			if (this.subset != null)
				this.subset.CommitFontChanges();
		}

		/// <summary>
		/// Makes sure the font program is stored in the document: a font without an embedded program
		/// gets the program of the face that draws it.
		/// </summary>
		internal void Embed()
		{
			this.hte();
			FontDescriptor2 descriptor = this.FontDescriptor;
			if (descriptor == null || this.GetFontSource() != null)
				return;
			FontInfo face = this.GetFontFace();
			if (face != null && face.Source().CanEmbed())
				descriptor.SetFontProgram(face.Source());
		}

		/// <summary>
		/// Wraps a font dictionary by its Subtype; the same dictionary always gives the same object.
		/// </summary>
		internal static PdfBasicFont FromDictionary(PdfDictionary dictionary)
		{
			return PdfObjectExtensions.GetOrCreate<PdfBasicFont>(dictionary, () =>
			{
				PdfName subtype = DictionaryChain.GetEntryOrDefault<PdfName>(dictionary, PdfName.Subtype, PdfName.Empty);
				if (PdfName.Type0.Equals(subtype))
					return FontCidWidths.FromDictionary(dictionary);
				if (PdfName.Type3.Equals(subtype))
					return Type3Font.FromDictionary(dictionary);
				if (PdfName.TrueType.Equals(subtype))
					return UO.FromDictionary(dictionary);
				return Type1Font.FromDictionary(dictionary);
			});
		}
	}
}

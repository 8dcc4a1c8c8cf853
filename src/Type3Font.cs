using System;
using System.Collections.Generic;
using System.IO;
using SautinSoft.Pdf;
using SautinSoft.Pdf.Content;
using SautinSoft.Pdf.Content.Text;
using SautinSoft.Pdf.Objects;

/// <summary>
/// A Type3 font: each glyph is a content stream (CharProcs) drawn in glyph space, which the
/// FontMatrix maps to text space. Codes are single bytes and glyph ids are the codes themselves.
/// </summary>
internal sealed class Type3Font : PdfBasicFont
{
	private readonly Dictionary<int, string> glyphNames = new Dictionary<int, string>();
	private readonly Dictionary<int, double> widths = new Dictionary<int, double>();
	private readonly Dictionary<int, PdfContent> procedures = new Dictionary<int, PdfContent>();
	private PdfMatrix fontMatrix;

	private Type3Font(PdfDictionary dictionary) : base(dictionary, null)
	{
	}

	internal override FontDescriptor2 FontDescriptor =>
		DictionaryChain.GetEntryResolved(this.GetDictionary(), PdfName.FontDescriptor, true, new[] { PdfBasicObjectType.Dictionary }) is PdfDictionary descriptor
		? FontDescriptor2.FromDictionary(descriptor)
		: null;

	internal override string BaseFontName =>
		DictionaryChain.GetEntryOrDefault<PdfName>(this.GetDictionary(), PdfName.Name, PdfName.Empty).ToText();

	/// <summary>The FontMatrix (glyph space to text space); [0.001 0 0 0.001 0 0] when absent.</summary>
	internal PdfMatrix jls()
	{
		return this.fontMatrix;
	}

	/// <summary>
	/// Reads the FontMatrix, the glyph names of the Differences array and the widths, which are in
	/// glyph space and are mapped to text space by the matrix.
	/// </summary>
	internal override void LoadFromDictionary()
	{
		base.LoadFromDictionary();
		PdfDictionary dictionary = this.GetDictionary();
		this.fontMatrix = new PdfMatrix(0.001, 0.0, 0.0, 0.001, 0.0, 0.0);
		if (DictionaryChain.GetEntryResolved(dictionary, PdfName.FontMatrix, true, new[] { PdfBasicObjectType.Array }) is PdfArray matrix && matrix.Count >= 6)
		{
			double[] m = new double[6];
			for (int i = 0; i < 6; i++)
				m[i] = ((PdfNumber)ObjectEnumerations.GetResolvedItem(matrix, i, new[] { PdfBasicObjectType.Number })).Value;
			this.fontMatrix = new PdfMatrix(m[0], m[1], m[2], m[3], m[4], m[5]);
		}
		this.glyphNames.Clear();
		if (DictionaryChain.GetEntryResolved(dictionary, PdfName.Encoding, true, new[] { PdfBasicObjectType.Dictionary }) is PdfDictionary encoding
			&& DictionaryChain.GetEntryResolved(encoding, PdfName.Differences, true, new[] { PdfBasicObjectType.Array }) is PdfArray differences)
		{
			int code = 0;
			for (int i = 0; i < differences.Count; i++)
			{
				PdfBasicObject item = ObjectEnumerations.GetResolvedItem(differences, i, new[] { PdfBasicObjectType.Number, PdfBasicObjectType.Name });
				if (item is PdfInteger integer)
					code = integer.Value;
				else
					this.glyphNames[code++] = ((PdfName)item).ToText();
			}
		}
		this.widths.Clear();
		if (DictionaryChain.GetEntryResolved(dictionary, PdfName.Widths, true, new[] { PdfBasicObjectType.Array }) is PdfArray widthArray)
		{
			int first = DictionaryChain.GetEntryOrDefault<PdfInteger>(dictionary, PdfName.FirstChar, PdfInteger.Create(0)).Value;
			for (int i = 0; i < widthArray.Count; i++)
				this.widths[first + i] = ((PdfNumber)ObjectEnumerations.GetResolvedItem(widthArray, i, new[] { PdfBasicObjectType.Number })).Value * this.fontMatrix.M11;
		}
		this.procedures.Clear();
	}

	internal override GlyphInfo[] DecodeGlyphs(PdfString text)
	{
		byte[] bytes = text.GetRawBytes();
		var glyphs = new GlyphInfo[bytes.Length];
		for (int i = 0; i < bytes.Length; i++)
		{
			int code = bytes[i];
			char[] chars = this.glyphNames.TryGetValue(code, out string name) && CharCodeMap.GetCode(name) is int unicode && unicode != 0
				? new[] { (char)unicode }
				: Array.Empty<char>();
			glyphs[i] = new GlyphInfo(code, code, 1, code, chars, this.widths.TryGetValue(code, out double width) ? width : 0.0, 1.0);
		}
		return glyphs;
	}

	/// <summary>
	/// The glyph procedure of a code, parsed once; null when the code has no procedure. The
	/// font's own Resources are used, else the resources of the content that shows the text.
	/// </summary>
	internal PdfContent Z(int code, PdfDocument document, PdfResources resources)
	{
		if (this.procedures.TryGetValue(code, out PdfContent content))
			return content;
		PdfDictionary dictionary = this.GetDictionary();
		if (this.glyphNames.TryGetValue(code, out string name)
			&& DictionaryChain.GetEntryResolved(dictionary, PdfName.CharProcs, true, new[] { PdfBasicObjectType.Dictionary }) is PdfDictionary procs
			&& DictionaryChain.GetEntryResolved(procs, PdfName.Create(name), true, new[] { PdfBasicObjectType.Stream }) is PdfStream stream)
		{
			if (DictionaryChain.GetEntryResolved(dictionary, PdfName.Resources, true, new[] { PdfBasicObjectType.Dictionary }) is PdfDictionary own)
				resources = PdfResources.FromDictionary(own);
			using (Stream input = stream.Open(PdfStreamDataMode.Read, PdfStreamDataState.Decoded))
				content = PdfContent.CreateFromStream(document, input, new ContentScope(), resources);
		}
		return this.procedures[code] = content;
	}

	public static Type3Font FromDictionary(PdfDictionary dictionary)
	{
		return PdfObjectExtensions.GetOrCreate<Type3Font>(dictionary, () =>
		{
			var font = new Type3Font(dictionary);
			font.LoadFromDictionary();
			return font;
		});
	}
}

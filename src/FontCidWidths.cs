/*
 * Reads a composite PDF font whose single descendant CID font supplies the glyph data. The
 * constructor runs InitializeFont, which fills the fields from the Encoding CMap, the CIDToGIDMap
 * stream, DW and W, and ToUnicode, or else from font cmap subtables. DecodeGlyphs splits string
 * bytes into codes with EnumerateCodes and joins those tables into GlyphInfo values. EncodeText
 * writes two-byte big-endian codes, which fit the Identity-H encoding that CreateFromSource puts
 * on a new Type0 dictionary around a font subset. BuildUnicodeMap turns the Unicode tables into a
 * code point to glyph id map.
 */
using SautinSoft.Pdf.Content;
using SautinSoft.Pdf.Content.Text;
using SautinSoft.Pdf.Objects;
using SautinSoft.Pdf.Text;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

internal sealed partial class FontCidWidths : PdfBasicFont
{
	internal override FontDescriptor2 FontDescriptor
	{
		get
		{
			// The descriptor is taken from the descendant font, and the result is null when that
			// entry is not a dictionary.
			PdfDictionary pdfDictionary = DictionaryChain.GetEntryResolved(this.GetDescendantFont(), PdfName.FontDescriptor, true, new PdfBasicObjectType[]
			{
				PdfBasicObjectType.Dictionary
			}) as PdfDictionary;
			if (pdfDictionary == null)
			{
				return null;
			}
			return FontDescriptor2.FromDictionary(pdfDictionary);
		}
	}

	internal override string BaseFontName
	{
		get
		{
			return DictionaryChain.GetEntryOrDefault<PdfName>(this.GetDescendantFont(), PdfName.BaseFont, PdfName.Default).ToText();
		}
	}

	internal PdfDictionary GetDescendantFont()
	{
		// Only element 0 of DescendantFonts is used.
		return (PdfDictionary)ObjectEnumerations.GetResolvedItem((PdfArray)DictionaryChain.GetEntryResolved(this.GetDictionary(), PdfName.DescendantFonts, new PdfBasicObjectType[]
		{
			PdfBasicObjectType.Array
		}), 0, new PdfBasicObjectType[]
		{
			PdfBasicObjectType.Dictionary
		});
	}

	internal override void InitializeFont()
	{
		base.InitializeFont();
		// Both bounds start at 2 and the Encoding CMap can only widen them, so two-byte codes
		// always stay in range.
		this.minCodeLength = (this.maxCodeLength = 2);
		this.widths = new Dictionary<int, double>();
		// Indexed by code length in bytes (0 to 4), so a code of n bytes is looked up in
		// unicodeMaps[n]. ToUnicode entries longer than 4 bytes are filtered out below to fit.
		this.unicodeMaps = new Dictionary<int, ValueTuple<int?, char[]>>[5];
		for (int i = 0; i < this.unicodeMaps.Length; i++)
		{
			this.unicodeMaps[i] = new Dictionary<int, ValueTuple<int?, char[]>>();
		}
		this.encodingMap = null;
		PdfBasicObject pdfBasicObject = DictionaryChain.GetEntryResolved(this.GetDictionary(), PdfName.Encoding, true, new PdfBasicObjectType[]
		{
			PdfBasicObjectType.Name,
			PdfBasicObjectType.Stream
		});
		PdfName pdfName = pdfBasicObject as PdfName;
		// Identity-H and Identity-V leave encodingMap null, which makes EnumerateCodes use each
		// two-byte code as its own CID.
		if (pdfName == null || (!PdfName.IdentityH.Equals(pdfName) && !PdfName.IdentityV.Equals(pdfName)))
		{
			PdfStream pdfStream = pdfBasicObject as PdfStream;
			if (pdfStream != null)
			{
				using (Stream stream = pdfStream.Open(PdfStreamDataMode.Read, PdfStreamDataState.Decoded))
				{
					this.encodingMap = new ItemSource();
					TextRangeReader cmapReader = new TextRangeReader(stream);
					foreach (ValueTuple<int, int, long> valueTuple in cmapReader.ReadMappings())
					{
						// Each tuple is used here as (code, byte length, CID), and the CID is
						// narrowed from long to int.
						this.encodingMap[valueTuple.Item1] = (int)valueTuple.Item3;
						this.minCodeLength = Math.Min(this.minCodeLength, valueTuple.Item2);
						this.maxCodeLength = Math.Max(this.maxCodeLength, valueTuple.Item2);
					}
				}
			}
		}
		this.cidToGidMap = null;
		PdfStream pdfStream2 = DictionaryChain.GetEntryResolved(this.GetDescendantFont(), PdfName.CIDToGIDMap, true, new PdfBasicObjectType[]
		{
			PdfBasicObjectType.Name,
			PdfBasicObjectType.Stream
		}) as PdfStream;
		if (pdfStream2 != null)
		{
			using (Stream stream2 = pdfStream2.Open(PdfStreamDataMode.Read, PdfStreamDataState.Decoded))
			{
				this.cidToGidMap = new ItemSource();
				int num = 0;
				byte[] array = new byte[2];
				while (stream2.Read(array, 0, 2) == 2)
				{
					// Pair n of big-endian bytes is the GID for CID n, so bytes 00 05 as the
					// fourth pair map CID 3 to GID 5. A trailing odd byte is ignored.
					this.cidToGidMap[num++] = ((int)array[0] << 8) + (int)array[1];
				}
			}
		}
		PdfDictionary pdfDictionary = this.GetDescendantFont();
		// Widths are stored in thousandths, so the default DW of 1000 gives 1.0.
		this.defaultWidth = DictionaryChain.GetEntryOrDefault<PdfNumber>(pdfDictionary, PdfName.DW, PdfNumber.Create(1000.0)).Value / 1000.0;
		PdfArray pdfArray = DictionaryChain.GetEntryResolved(pdfDictionary, PdfName.W, true, new PdfBasicObjectType[]
		{
			PdfBasicObjectType.Array
		}) as PdfArray;
		if (pdfArray != null)
		{
			// W holds two kinds of group. "c [w1 w2 …]" gives consecutive CIDs from c, so [10 [500
			// 600]] sets CID 10 to 0.5 and 11 to 0.6. "first last w" gives every CID in the range
			// one width, so 20 22 300 sets 20, 21 and 22 to 0.3. j is advanced inside the loop to
			// use up each group's extra items.
			for (int j = 0; j < pdfArray.Count; j++)
			{
				int num2 = ((PdfInteger)ObjectEnumerations.GetResolvedItem(pdfArray, j, new PdfBasicObjectType[]
				{
					PdfBasicObjectType.Number
				})).Value;
				PdfBasicObject pdfBasicObject2 = ObjectEnumerations.GetResolvedItem(pdfArray, ++j, new PdfBasicObjectType[]
				{
					PdfBasicObjectType.Array,
					PdfBasicObjectType.Number
				});
				PdfArray pdfArray2 = pdfBasicObject2 as PdfArray;
				if (pdfArray2 != null)
				{
					for (int k = 0; k < pdfArray2.Count; k++)
					{
						this.widths[num2] = ((PdfNumber)ObjectEnumerations.GetResolvedItem(pdfArray2, k, new PdfBasicObjectType[]
						{
							PdfBasicObjectType.Number
						})).Value / 1000.0;
						num2++;
					}
				}
				else
				{
					// Clamping the end to MaxCid and the start to 0 bounds the fill loop.
					int num3 = Math.Min(((PdfInteger)pdfBasicObject2).Value, MaxCid);
					num2 = Math.Max(num2, 0);
					double num4 = ((PdfNumber)ObjectEnumerations.GetResolvedItem(pdfArray, ++j, new PdfBasicObjectType[]
					{
						PdfBasicObjectType.Number
					})).Value / 1000.0;
					while (num2 <= num3)
					{
						this.widths[num2] = num4;
						num2++;
					}
				}
			}
		}
		PdfStream pdfStream3 = DictionaryChain.GetEntryResolved(this.GetDictionary(), PdfName.ToUnicode, true, new PdfBasicObjectType[]
		{
			PdfBasicObjectType.Stream
		}) as PdfStream;
		if (pdfStream3 != null)
		{
			using (Stream stream3 = pdfStream3.Open(PdfStreamDataMode.Read, PdfStreamDataState.Decoded))
			{
				TextRangeReader cmapReader2 = new TextRangeReader(stream3);
				PdfEncoding pdfEncoding = null;
				PdfFontStyle? pdfFontStyle;
				PdfFontWeight? pdfFontWeight;
				// Symbol is matched by exact family name, ZapfDingbats and Wingdings by substring.
				// For these fonts each mapped text is encoded back, and its first byte is kept as
				// a single-byte code, with 0 stored as null.
				string text = FontFaceSelector.ExtractStyleAndWeight(this.BaseFontName, out pdfFontStyle, out pdfFontWeight);
				if (string.Equals(text, PdfFontFace.Symbol.Family.Name, StringComparison.OrdinalIgnoreCase))
				{
					pdfEncoding = PdfEncoding.y();
				}
				else if (text.IndexOf(PdfFontFace.ZapfDingbats.Family.Name, StringComparison.OrdinalIgnoreCase) >= 0)
				{
					pdfEncoding = PdfEncoding.b();
				}
				else if (text.IndexOf("Wingdings", StringComparison.OrdinalIgnoreCase) >= 0)
				{
					pdfEncoding = PdfEncoding.U();
				}
				if (pdfEncoding != null)
				{
					foreach (ValueTuple<int, int, long> valueTuple2 in cmapReader2.ReadMappings().Where(entry => entry.Item2 <= 4))
					{
						char[] array2 = Enumerable.ToArray<char>(ByteParser.hxb(valueTuple2.Item3));
						byte b = PdfEncodingExtensions.GetBytes(pdfEncoding, new string(array2)).FirstOrDefault();
						this.unicodeMaps[valueTuple2.Item2][valueTuple2.Item1] = new ValueTuple<int?, char[]>((b == 0) ? null : new int?((int)b), array2);
					}
					// Once a ToUnicode stream exists, the font cmap fallback below is skipped.
					return;
				}
				foreach (ValueTuple<int, int, long> valueTuple3 in cmapReader2.ReadMappings().Where(entry => entry.Item2 <= 4))
				{
					this.unicodeMaps[valueTuple3.Item2][valueTuple3.Item1] = new ValueTuple<int?, char[]>(null, Enumerable.ToArray<char>(ByteParser.hxb(valueTuple3.Item3)));
				}
				return;
			}
		}
		// The fallback runs only for identity encoding without CIDToGIDMap. It tries base.Z()
		// first and then u(), asking each for subtable (3,0) and then (3,10), (3,1) and (0,3).
		// Only (3,0) sets flag.
		if (this.encodingMap == null && this.cidToGidMap == null)
		{
			ItemSource pdfCMap = null;
			bool flag = false;
			if (base.Z() != null)
			{
				pdfCMap = base.Z().Source().Z(3, 0);
				if (pdfCMap != null)
				{
					flag = true;
				}
				else
				{
					pdfCMap = base.Z().Source().Z(3, 10) ?? base.Z().Source().Z(3, 1) ?? base.Z().Source().Z(0, 3);
				}
			}
			if (pdfCMap == null)
			{
				pdfCMap = this.u().Source().Z(3, 0);
				if (pdfCMap != null)
				{
					flag = true;
				}
				else
				{
					pdfCMap = (this.u().Source().Z(3, 10) ?? this.u().Source().Z(3, 1) ?? this.u().Source().Z(0, 3));
				}
			}
			if (pdfCMap != null)
			{
				if (flag)
				{
					// Codes are glyph ids here, so each cmap entry (character code C to glyph esm)
					// gives the text of its glyph.
					foreach (ItemSource.ChildNode cmapItem in pdfCMap.ipl())
					{
						// Every entry goes into the two-byte table, keyed by glyph id. In the flag
						// case a character code up to 255 is also kept as the single-byte code.
						this.unicodeMaps[2][cmapItem.esm] = new ValueTuple<int?, char[]>((cmapItem.C > 255) ? null : new int?(cmapItem.C), new char[]
						{
							(char)cmapItem.C
						});
					}
				}
				else
				{
					foreach (ItemSource.ChildNode cmapItem2 in pdfCMap.ipl())
					{
						this.unicodeMaps[2][cmapItem2.esm] = new ValueTuple<int?, char[]>(null, new char[]
						{
							(char)cmapItem2.C
						});
					}
				}
			}
		}
	}

	internal override GlyphInfo[] DecodeGlyphs(PdfString text)
	{
		byte[] charCodes = text.GetRawBytes();
		// With base.Z() present, glyph ids come from CIDs. Otherwise they are looked up in a
		// subtable of u() by the decoded text, and (3,0) is tried last here.
		if (base.Z() != null)
		{
			return Enumerable.ToArray<GlyphInfo>(Enumerable.Select<ValueTuple<int, int, int, int>, GlyphInfo>(this.EnumerateCodes(charCodes), BuildGlyphInfo));
		}
		FontInfo fontInfo = this.u();
		ItemSource map = fontInfo.Source().Z(3, 10) ?? fontInfo.Source().Z(3, 1) ?? fontInfo.Source().Z(0, 3) ?? fontInfo.Source().Z(3, 0);
		return Enumerable.ToArray<GlyphInfo>(Enumerable.Select<ValueTuple<int, int, int, int>, GlyphInfo>(this.EnumerateCodes(charCodes), BuildGlyphInfoWithMap));

		GlyphInfo BuildGlyphInfo(ValueTuple<int, int, int, int> code)
		{
			// Rebuilt big-endian from the code's own bytes, so 01 02 gives 258.
			int value = charCodes.Skip(code.Item1).Take(code.Item3).Aggregate(0, (current, next) => (current << 8) + (int)next);
			// The glyph id equals the CID unless a CIDToGIDMap was read.
			int glyphId = (this.cidToGidMap != null) ? this.cidToGidMap[code.Item4] : code.Item4;
			ValueTuple<int?, char[]> entry;
			double width;
			// The lookup is by byte length and code, and a miss gives empty text and a null
			// single-byte code. The width is looked up by CID, falling back to DW.
			if (this.unicodeMaps[code.Item3].TryGetValue(code.Item2, out entry))
			{
				return new GlyphInfo(glyphId, value, code.Item3, entry.Item1, entry.Item2, this.widths.TryGetValue(code.Item4, out width) ? width : this.defaultWidth, 1.0);
			}
			return new GlyphInfo(glyphId, value, code.Item3, null, Array.Empty<char>(), this.widths.TryGetValue(code.Item4, out width) ? width : this.defaultWidth, 1.0);
		}

		GlyphInfo BuildGlyphInfoWithMap(ValueTuple<int, int, int, int> code)
		{
			int value = charCodes.Skip(code.Item1).Take(code.Item3).Aggregate(0, (current, next) => (current << 8) + (int)next);
			ValueTuple<int?, char[]> entry;
			double width;
			if (this.unicodeMaps[code.Item3].TryGetValue(code.Item2, out entry))
			{
				int glyphId = 0;
				if (map != null)
				{
					// A glyph id is found only when the text is exactly one code point, otherwise
					// it stays 0.
					int[] codePoints = Enumerable.ToArray<int>(ByteParser.Z(entry.Item2, 0));
					if (codePoints.Length == 1)
					{
						glyphId = map[codePoints[0]];
					}
				}
				if (!this.widths.TryGetValue(code.Item4, out width))
				{
					width = this.defaultWidth;
				}
				return new GlyphInfo(glyphId, value, code.Item3, entry.Item1, entry.Item2, width, 1.0);
			}
			return new GlyphInfo(0, value, code.Item3, null, Array.Empty<char>(), this.widths.TryGetValue(code.Item4, out width) ? width : this.defaultWidth, 1.0);
		}
	}

	internal override PdfString EncodeText(params char[] chars)
	{
		// Each char is written high byte first, so 'A' (0x41) becomes 00 41, and characters beyond
		// the BMP become two separate surrogate codes.
		byte[] array = new byte[chars.Length * 2];
		for (int i = 0; i < chars.Length; i++)
		{
			array[i * 2] = (byte)(chars[i] >> 8);
			array[i * 2 + 1] = (byte)(chars[i] & 'ÿ');
		}
		return PdfString.CreateFromBytes(array, PdfStringForm.Hexadecimal);
	}

	/// <summary>
	/// Splits the bytes into codes: (byte offset, code, byte length, CID). Without an embedded
	/// CMap every two bytes are one code and the code is the CID. With one, the shortest length
	/// whose code the CMap maps is taken; an unmapped code takes the shortest length and CID 0. A
	/// trailing byte too short for a code becomes a code of its own.
	/// </summary>
	private IEnumerable<ValueTuple<int, int, int, int>> EnumerateCodes(byte[] bytes)
	{
		int offset = 0;
		while (offset < bytes.Length)
		{
			int length = Math.Min(this.minCodeLength, bytes.Length - offset);
			int code = 0;
			for (int i = 0; i < length; i++)
			{
				code = (code << 8) + bytes[offset + i];
			}
			int cid = code;
			if (this.encodingMap != null)
			{
				cid = 0;
				int candidate = code;
				for (int candidateLength = length; candidateLength <= this.maxCodeLength && offset + candidateLength <= bytes.Length; candidateLength++)
				{
					if (candidateLength > length)
					{
						// The candidate grows one byte at a time: with minCodeLength 1 and bytes
						// 81 40, 0x81 is tried, then 0x8140.
						candidate = (candidate << 8) + bytes[offset + candidateLength - 1];
					}
					if (this.encodingMap.TryGetGlyph(candidate, out int mapped))
					{
						length = candidateLength;
						code = candidate;
						cid = mapped;
						break;
					}
				}
			}
			yield return new ValueTuple<int, int, int, int>(offset, code, length, cid);
			offset += length;
		}
	}

	public ItemSource BuildUnicodeMap()
	{
		ItemSource dictionary = new ItemSource();
		foreach (KeyValuePair<int, ValueTuple<int?, char[]>> keyValuePair in this.unicodeMaps.SelectMany(map => map))
		{
			int[] array = Enumerable.ToArray<int>(ByteParser.Z(keyValuePair.Value.Item2, 0));
			// Only texts of exactly one code point are used, and GID 0 is never stored. The tables
			// are walked from length 0 up to 4.
			if (array.Length == 1 && !dictionary.u(array[0]))
			{
				int num;
				if (this.cidToGidMap != null)
				{
					num = this.cidToGidMap[keyValuePair.Key];
				}
				else
				{
					num = keyValuePair.Key;
				}
				if (num != 0)
				{
					dictionary[array[0]] = num;
				}
			}
		}
		return dictionary;
	}

	public static FontCidWidths FromDictionary(PdfDictionary dictionary)
	{
		return PdfObjectExtensions.GetOrCreate<FontCidWidths>(dictionary, () => new FontCidWidths(dictionary, null));
	}

	public static FontCidWidths CreateFromSource(PdfFontSubset subset)
	{
		PdfDictionary pdfDictionary = PdfDictionary.Create();
		pdfDictionary[PdfName.Type] = PdfName.Font;
		pdfDictionary[PdfName.Subtype] = (subset.GetSource().Source().jdf() ? PdfName.CIDFontType0 : PdfName.CIDFontType2);
		pdfDictionary[PdfName.BaseFont] = PdfName.Create(subset.GetSource().GetPostScriptName());
		pdfDictionary[PdfName.FontDescriptor] = subset.GetResource().GetDictionary().MakeIndirect(true);
		if (subset.GetSource().GetScale() != 1.0)
		{
			// DW is written only when the scale is not 1, as scale × 1000, so a scale of 0.5
			// writes 500, which InitializeFont reads back as 0.5.
			pdfDictionary[PdfName.DW] = PdfNumber.Create(subset.GetSource().GetScale() * 1000.0);
		}
		PdfDictionary pdfDictionary2 = PdfDictionary.Create();
		// Identity ordering together with Identity-H on the parent makes every two-byte code its
		// own CID.
		pdfDictionary2[PdfName.Registry] = PdfString.Create("Adobe");
		pdfDictionary2[PdfName.Ordering] = PdfString.Create("Identity");
		pdfDictionary2[PdfName.Supplement] = PdfInteger.Create(0);
		pdfDictionary[PdfName.CIDSystemInfo] = pdfDictionary2;
		PdfDictionary pdfDictionary3 = PdfDictionary.Create();
		// The parent is made indirect before it is filled, while the descendant and the font
		// descriptor are made indirect where they are stored.
		pdfDictionary3.MakeIndirect(true);
		pdfDictionary3[PdfName.Type] = PdfName.Font;
		pdfDictionary3[PdfName.Subtype] = PdfName.Type0;
		pdfDictionary3[PdfName.BaseFont] = PdfName.Create(subset.GetSource().GetPostScriptName());
		pdfDictionary3[PdfName.Encoding] = PdfName.IdentityH;
		pdfDictionary3[PdfName.DescendantFonts] = PdfArray.Create<PdfBasicContainer>(new PdfBasicContainer[]
		{
			pdfDictionary.MakeIndirect(true)
		});
		return new FontCidWidths(pdfDictionary3, subset);
	}

	private FontCidWidths(PdfDictionary dictionary, PdfFontSubset subset) : base(dictionary, subset)
	{
		// All lookup tables are ready once construction ends, because DecodeGlyphs and
		// BuildUnicodeMap read them directly.
		this.InitializeFont();
	}

	// CIDs are limited to the range 0 to 65535.
	private const int MaxCid = 65535;

	/// <summary>
	/// Maps a code to its CID, and a null value means the code is the CID.
	/// </summary>
	private ItemSource encodingMap;

	/// <summary>
	/// Maps a CID to its GID, and a null value means the GID equals the CID.
	/// </summary>
	private ItemSource cidToGidMap;

	/// <summary>
	/// The DW value divided by 1000, used for any CID missing from widths.
	/// </summary>
	private double defaultWidth;

	/// <summary>
	/// Maps a CID to its W width divided by 1000.
	/// </summary>
	private Dictionary<int, double> widths;

	/// <summary>
	/// Five tables indexed by code length, each mapping a code to an optional single-byte code and
	/// its Unicode text.
	/// </summary>
	private Dictionary<int, ValueTuple<int?, char[]>>[] unicodeMaps;

	/// <summary>
	/// The bounds for the code lengths EnumerateCodes tries, starting at 2 and widened by the
	/// Encoding CMap.
	/// </summary>
	private int minCodeLength;

	private int maxCodeLength;
}

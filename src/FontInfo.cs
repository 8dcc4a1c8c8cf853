/*
 * Wraps a font source, an optional fallback descriptor and an optional glyph-name map, and answers
 * name, style, weight, stretch and metric queries from them. Each name getter returns the source's
 * value when it is non-empty, otherwise a value from the fallback, otherwise an empty string. When
 * no fallback was given, GetFontDescriptor builds a descriptor from the source on its first call
 * and stores it in fallback. Later calls, and later name lookups, then use that stored descriptor.
 * Most queries are virtual so subclasses can replace them.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using SautinSoft.Pdf.Content;
using SautinSoft.Pdf.Objects;

internal class FontInfo
{
	/// <summary>
	/// May be null until GetFontDescriptor fills it in.
	/// </summary>
	protected FontDescriptor2 fallback;

	private readonly FontDescriptor3 source;

	/// <summary>
	/// Null unless it was supplied or the source is symbolic and has glyph names.
	/// </summary>
	private readonly IDictionary<string, int> glyphMap;

	public FontInfo(FontDescriptor3 source, FontDescriptor2 fallback, IDictionary<string, int> glyphMap)
	{
		this.fallback = fallback;
		this.source = source;
		this.glyphMap = glyphMap;
	}

	public FontInfo(FontDescriptor3 source, FontDescriptor2 fallback)
		: this(source, fallback, (!source.IsSymbolic() || !source.HasGlyphNames()) ? null : FontInfo.ReadGlyphMap(source))
	{
	}

	public FontInfo(FontDescriptor3 source)
		: this(source, null)
	{
	}

	public FontDescriptor3 Source()
	{
		return this.source;
	}

	public IDictionary<string, int> GetGlyphMap()
	{
		return this.glyphMap;
	}

	public FontDescriptor3 Z()
	{
		return this.source;
	}

	public FontDescriptor3 GetDescriptor()
	{
		return this.source;
	}

	/// <summary>
	/// True for the standard 14 fonts, which a reader supplies itself, so no program is embedded.
	/// </summary>
	public virtual bool IsStandard()
	{
		return false;
	}

	public string Name => this.GetFamilyName();

	public string FamilyName => this.GetFamilyName();

	public string lqFgu()
	{
		return this.GetFullName();
	}

	public string lqFgC()
	{
		return this.GetFamilyName();
	}

	/// <summary>
	/// Falls back to the descriptor's family name, while the PostScript and unique names fall back
	/// to its font name.
	/// </summary>
	public virtual string GetFullName()
	{
		if (!string.IsNullOrEmpty(this.Source().GetFullName()))
		{
			return this.Source().GetFullName();
		}
		if (this.fallback != null)
		{
			return this.fallback.GetFontFamily();
		}
		return string.Empty;
	}

	public virtual string GetFamilyName()
	{
		if (!string.IsNullOrEmpty(this.Source().GetFamilyName()))
		{
			return this.Source().GetFamilyName();
		}
		if (this.fallback != null)
		{
			return this.fallback.GetFontFamily();
		}
		return string.Empty;
	}

	public virtual string GetPostScriptName()
	{
		if (!string.IsNullOrEmpty(this.Source().GetPostScriptName()))
		{
			return this.Source().GetPostScriptName();
		}
		if (this.fallback != null)
		{
			return this.fallback.GetFontName();
		}
		return string.Empty;
	}

	public virtual string GetUniqueName()
	{
		if (!string.IsNullOrEmpty(this.Source().GetUniqueName()))
		{
			return this.Source().GetUniqueName();
		}
		if (this.fallback != null)
		{
			return this.fallback.GetFontName();
		}
		return string.Empty;
	}

	public virtual PdfFontStretch GetStretch()
	{
		// Width classes 1 to 9 map in order, and any other value, including 0, gives Normal.
		switch (this.Source().GetWidthClass())
		{
		case 1:
			return PdfFontStretch.UltraCondensed;
		case 2:
			return PdfFontStretch.ExtraCondensed;
		case 3:
			return PdfFontStretch.Condensed;
		case 4:
			return PdfFontStretch.SemiCondensed;
		case 5:
			return PdfFontStretch.Normal;
		case 6:
			return PdfFontStretch.SemiExpanded;
		case 7:
			return PdfFontStretch.Expanded;
		case 8:
			return PdfFontStretch.ExtraExpanded;
		case 9:
			return PdfFontStretch.UltraExpanded;
		default:
			return PdfFontStretch.Normal;
		}
	}

	public virtual PdfFontWeight GetWeight()
	{
		// Only exact hundreds from 100 to 900 are recognised. A weight class of 650 gives Normal,
		// so IsBold is false for it.
		switch (this.Source().GetWeightClass())
		{
		case 100:
			return PdfFontWeight.Thin;
		case 200:
			return PdfFontWeight.ExtraLight;
		case 300:
			return PdfFontWeight.Light;
		case 400:
			return PdfFontWeight.Normal;
		case 500:
			return PdfFontWeight.Medium;
		case 600:
			return PdfFontWeight.SemiBold;
		case 700:
			return PdfFontWeight.Bold;
		case 800:
			return PdfFontWeight.ExtraBold;
		case 900:
			return PdfFontWeight.Black;
		default:
			return PdfFontWeight.Normal;
		}
	}

	public virtual PdfFontStyle GetStyle()
	{
		switch (this.Source().GetStyleClass())
		{
		case 1:
			return PdfFontStyle.Italic;
		case 2:
			return PdfFontStyle.Oblique;
		default:
			return PdfFontStyle.Normal;
		}
	}

	public virtual bool IsSimulated()
	{
		return false;
	}

	public virtual bool IsBold()
	{
		return this.GetWeight() >= PdfFontWeight.Bold;
	}

	public bool IsItalic()
	{
		if (this.GetStyle() != PdfFontStyle.Italic)
		{
			return this.GetStyle() == PdfFontStyle.Oblique;
		}
		return true;
	}

	public virtual bool IsFixedPitch()
	{
		return this.Source().IsFixedPitch();
	}

	public virtual bool IsSymbolic()
	{
		return this.Source().IsSymbolic();
	}

	public virtual bool IsSerif()
	{
		return this.Source().IsSerif();
	}

	public virtual bool HasSymbolCMap()
	{
		// Looks for a platform 3, encoding 0 cmap, which TrueType uses for symbol fonts.
		return this.Source().GetCMap(3, 0) != null;
	}

	public PdfQuad GetBoundingBox()
	{
		double[] array = this.Source().GetBoundingBox();
		// The source box is [xMin, yMin, xMax, yMax]. The lower-left corner is passed with
		// xMax−xMin and yMax−yMin. For example, [-0.1, -0.2, 1.0, 0.9] gives 1.1 and 1.1.
		return PdfQuad.FromEdges(array[0], array[1], array[2] - array[0], array[3] - array[1]);
	}

	public virtual double GetBaselineShift()
	{
		return 0.0;
	}

	public double GetScale()
	{
		// A missing scale factor counts as 1.0.
		return this.Source().GetScaleFactor(0).GetValueOrDefault(1.0);
	}

	public virtual PdfFontEmbeddingRights GetEmbeddingRights()
	{
		return PdfFontEmbeddingRights.RestrictedLicense;
	}

	public FontDescriptor2 GetFontDescriptor()
	{
		// A supplied or previously built descriptor is returned unchanged. Only the first call
		// without one builds it.
		if (this.fallback == null)
		{
			PdfDictionary pdfDictionary = PdfDictionary.Create();
			pdfDictionary.Initialize();
			pdfDictionary[PdfName.Type] = PdfName.FontDescriptor;
			pdfDictionary[PdfName.FontName] = PdfName.Create(this.GetPostScriptName());
			pdfDictionary[PdfName.FontFamily] = PdfString.Create(this.GetFamilyName());
			// Builds the PDF descriptor Flags word: 1 FixedPitch, 2 Serif, 4 Symbolic, 32
			// Nonsymbolic, 64 Italic, 0x40000 ForceBold.
			int num = 0;
			if (this.IsFixedPitch())
			{
				num |= 1;
			}
			if (this.IsSerif())
			{
				num |= 2;
			}
			// Exactly one of Symbolic or Nonsymbolic is set, decided by the presence of a symbol
			// cmap rather than by IsSymbolic.
			num = ((!this.HasSymbolCMap()) ? (num | 0x20) : (num | 4));
			if (this.IsItalic())
			{
				num |= 0x40;
			}
			if (this.IsBold())
			{
				num |= 0x40000;
			}
			pdfDictionary[PdfName.Flags] = PdfInteger.Create(num);
			double[] array = this.Source().GetBoundingBox();
			// Source metrics are scaled by 1000 into PDF glyph units. For example, 0.8125 becomes
			// 812.5. The box is rounded to 2 decimals and the other metrics to 3, with midpoints
			// away from zero. ItalicAngle is copied unscaled.
			pdfDictionary[PdfName.FontBBox] = PdfArray.Create(array.Select((double value) => PdfNumber.Create(Math.Round(value * 1000.0, 2, MidpointRounding.AwayFromZero))));
			pdfDictionary[PdfName.Ascent] = PdfNumber.Create(Math.Round(this.Source().GetAscent() * 1000.0, 3, MidpointRounding.AwayFromZero));
			pdfDictionary[PdfName.Descent] = PdfNumber.Create(Math.Round(this.Source().GetDescent() * 1000.0, 3, MidpointRounding.AwayFromZero));
			pdfDictionary[PdfName.CapHeight] = PdfNumber.Create(Math.Round(this.Source().GetCapHeight() * 1000.0, 3, MidpointRounding.AwayFromZero));
			pdfDictionary[PdfName.ItalicAngle] = PdfNumber.Create(this.Source().GetItalicAngle());
			pdfDictionary[PdfName.StemV] = PdfNumber.Create(Math.Round(this.Source().GetStemV() * 1000.0, 3, MidpointRounding.AwayFromZero));
			this.fallback = FontDescriptor2.FromDictionary(pdfDictionary);
		}
		return this.fallback;
	}

	public override string ToString()
	{
		// Weight, style and stretch are appended only when they differ from Normal.
		return StringLookup.Get(-1718335884) + this.GetFamilyName() + StringLookup.Get(-1718335884) + ((this.GetWeight() != PdfFontWeight.Normal) ? (StringLookup.Get(-1718199544) + this.GetWeight().ToString()) : string.Empty) + ((this.GetStyle() != PdfFontStyle.Normal) ? (StringLookup.Get(-1718199544) + this.GetStyle().ToString()) : string.Empty) + ((this.GetStretch() != PdfFontStretch.Normal) ? (StringLookup.Get(-1718199544) + this.GetStretch().ToString()) : string.Empty);
	}

	private static IDictionary<string, int> ReadGlyphMap(FontDescriptor3 font)
	{
		// The font stream is disposed as soon as the map is read. The read-only wrapper keeps
		// callers of GetGlyphMap from changing it.
		using (Stream stream = font.OpenStream())
		{
			FontFileReader reader = new FontFileReader(stream);
			return new ReadOnlyDictionary<string, int>(reader.GetGlyphNameMap());
		}
	}
}

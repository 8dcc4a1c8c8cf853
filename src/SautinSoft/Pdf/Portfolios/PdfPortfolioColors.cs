/*
 * Reads and writes the five portfolio display colours (background, card background, card border,
 * primary and secondary text) in the Colors dictionary held by the owning portfolio's dictionary.
 * Each property follows the same pattern. The getter resolves Colors, then the named entry, and
 * builds a DeviceRGB colour from up to three numbers. The setter removes the entry on null, or
 * converts the value to RGB and writes a three-number array. The Colors dictionary is created
 * lazily, on the first non-null assignment.
 */
namespace SautinSoft.Pdf.Portfolios;

using SautinSoft.Pdf.Content;
using SautinSoft.Pdf.Content.Colors;
using SautinSoft.Pdf.Objects;

/// <summary>
/// Holds no dictionary of its own; every read and write goes through the portfolio passed in, so
/// changes appear in that portfolio's dictionary.
/// </summary>
public class PdfPortfolioColors : PdfObject
{
	private readonly PdfPortfolio portfolio;

	internal PdfPortfolioColors(PdfPortfolio portfolio) =>
		this.portfolio = portfolio;

	/// <summary>
	/// Returns null because the colour entries live in the portfolio's Colors dictionary rather
	/// than in a collection owned by this object.
	/// </summary>
	internal override PdfBasicCollection GetCollection() =>
		null;

	/// <summary>
	/// Null when either the Colors dictionary or its Background array is absent or of another type.
	/// </summary>
	public PdfColor? Background
	{
		get
		{
			PdfArray array;

			if (DictionaryChain.GetEntryResolved(this.portfolio.GetDictionary(), PdfName.Colors, true, PdfBasicObjectType.Dictionary) is not PdfDictionary colors ||
			    (array = DictionaryChain.GetEntryResolved(colors, PdfName.Background, true, PdfBasicObjectType.Array) as PdfArray) == null)
			{
				return null;
			}

			// A short or non-numeric array still yields a colour, because missing components
			// default to zero; for example, [1 0.5] reads as red 1, green 0.5, blue 0.
			return new PdfColor(PdfColorSpace.DeviceRGB, ObjectEnumerations.GetItemOrDefault<PdfNumber>(array, 0, PdfNumber.Zero).Value, ObjectEnumerations.GetItemOrDefault<PdfNumber>(array, 1, PdfNumber.Zero).Value, ObjectEnumerations.GetItemOrDefault<PdfNumber>(array, 2, PdfNumber.Zero).Value);
		}
		set
		{
			PdfDictionary colors =
				(PdfDictionary)DictionaryChain.GetEntryResolved(this.portfolio.GetDictionary(), PdfName.Colors, true,
					PdfBasicObjectType.Dictionary);

			// Clearing a colour when no Colors dictionary exists does nothing; an emptied Colors
			// dictionary is left in place.
			if (value == null)
			{
				colors?.Remove(PdfName.Background);
				return;
			}

			// Colours that cannot be expressed as RGB are rejected before anything is written, so
			// a failed assignment leaves the portfolio unchanged.
			if (!value.Value.TryGetRgb(out double red, out double green, out double blue))
			{
				throw ExceptionFactory.u();
			}

			// The Colors dictionary is created only here, after validation, so reading or clearing
			// never adds structure to the document.
			if (colors == null)
			{
				colors = PdfDictionary.Create();
				// The new dictionary is stored as an indirect object, and the local reference is
				// kept so the colour below lands in the same dictionary.
				this.portfolio.GetDictionary()[PdfName.Colors] = colors.MakeIndirect(true);
			}

			// Any previous Background value is replaced by a new three-element array of the RGB
			// components.
			colors[PdfName.Background] = PdfArray.Create(PdfNumber.Create(red), PdfNumber.Create(green), PdfNumber.Create(blue));
		}
	}

	/// <summary>
	/// Same read and write rules as Background, applied to the CardBackground entry.
	/// </summary>
	public PdfColor? CardBackground
	{
		get
		{
			PdfArray array;

			if (DictionaryChain.GetEntryResolved(this.portfolio.GetDictionary(), PdfName.Colors, true, PdfBasicObjectType.Dictionary) is not PdfDictionary colors ||
			    (array = DictionaryChain.GetEntryResolved(colors, PdfName.CardBackground, true, PdfBasicObjectType.Array) as PdfArray) == null)
			{
				return null;
			}

			return new PdfColor(PdfColorSpace.DeviceRGB, ObjectEnumerations.GetItemOrDefault<PdfNumber>(array, 0, PdfNumber.Zero).Value, ObjectEnumerations.GetItemOrDefault<PdfNumber>(array, 1, PdfNumber.Zero).Value, ObjectEnumerations.GetItemOrDefault<PdfNumber>(array, 2, PdfNumber.Zero).Value);
		}
		set
		{
			PdfDictionary colors =
				(PdfDictionary)DictionaryChain.GetEntryResolved(this.portfolio.GetDictionary(), PdfName.Colors, true,
					PdfBasicObjectType.Dictionary);

			if (value == null)
			{
				colors?.Remove(PdfName.CardBackground);
				return;
			}

			if (!value.Value.TryGetRgb(out double red, out double green, out double blue))
			{
				throw ExceptionFactory.u();
			}

			if (colors == null)
			{
				colors = PdfDictionary.Create();
				this.portfolio.GetDictionary()[PdfName.Colors] = colors.MakeIndirect(true);
			}

			colors[PdfName.CardBackground] = PdfArray.Create(PdfNumber.Create(red), PdfNumber.Create(green), PdfNumber.Create(blue));
		}
	}

	/// <summary>
	/// Same read and write rules as Background, applied to the CardBorder entry.
	/// </summary>
	public PdfColor? CardBorder
	{
		get
		{
			PdfArray array;

			if (DictionaryChain.GetEntryResolved(this.portfolio.GetDictionary(), PdfName.Colors, true, PdfBasicObjectType.Dictionary) is not PdfDictionary colors ||
			    (array = DictionaryChain.GetEntryResolved(colors, PdfName.CardBorder, true, PdfBasicObjectType.Array) as PdfArray) == null)
			{
				return null;
			}

			return new PdfColor(PdfColorSpace.DeviceRGB, ObjectEnumerations.GetItemOrDefault<PdfNumber>(array, 0, PdfNumber.Zero).Value, ObjectEnumerations.GetItemOrDefault<PdfNumber>(array, 1, PdfNumber.Zero).Value, ObjectEnumerations.GetItemOrDefault<PdfNumber>(array, 2, PdfNumber.Zero).Value);
		}
		set
		{
			PdfDictionary colors =
				(PdfDictionary)DictionaryChain.GetEntryResolved(this.portfolio.GetDictionary(), PdfName.Colors, true,
					PdfBasicObjectType.Dictionary);

			if (value == null)
			{
				colors?.Remove(PdfName.CardBorder);
				return;
			}

			if (!value.Value.TryGetRgb(out double red, out double green, out double blue))
			{
				throw ExceptionFactory.u();
			}

			if (colors == null)
			{
				colors = PdfDictionary.Create();
				this.portfolio.GetDictionary()[PdfName.Colors] = colors.MakeIndirect(true);
			}

			colors[PdfName.CardBorder] = PdfArray.Create(PdfNumber.Create(red), PdfNumber.Create(green), PdfNumber.Create(blue));
		}
	}

	/// <summary>
	/// Same read and write rules as Background, applied to the PrimaryText entry.
	/// </summary>
	public PdfColor? PrimaryText
	{
		get
		{
			PdfArray array;

			if (DictionaryChain.GetEntryResolved(this.portfolio.GetDictionary(), PdfName.Colors, true, PdfBasicObjectType.Dictionary) is not PdfDictionary colors ||
			    (array = DictionaryChain.GetEntryResolved(colors, PdfName.PrimaryText, true, PdfBasicObjectType.Array) as PdfArray) == null)
			{
				return null;
			}

			return new PdfColor(PdfColorSpace.DeviceRGB, ObjectEnumerations.GetItemOrDefault<PdfNumber>(array, 0, PdfNumber.Zero).Value, ObjectEnumerations.GetItemOrDefault<PdfNumber>(array, 1, PdfNumber.Zero).Value, ObjectEnumerations.GetItemOrDefault<PdfNumber>(array, 2, PdfNumber.Zero).Value);
		}
		set
		{
			PdfDictionary colors =
				(PdfDictionary)DictionaryChain.GetEntryResolved(this.portfolio.GetDictionary(), PdfName.Colors, true,
					PdfBasicObjectType.Dictionary);

			if (value == null)
			{
				colors?.Remove(PdfName.PrimaryText);
				return;
			}

			if (!value.Value.TryGetRgb(out double red, out double green, out double blue))
			{
				throw ExceptionFactory.u();
			}

			if (colors == null)
			{
				colors = PdfDictionary.Create();
				this.portfolio.GetDictionary()[PdfName.Colors] = colors.MakeIndirect(true);
			}

			colors[PdfName.PrimaryText] = PdfArray.Create(PdfNumber.Create(red), PdfNumber.Create(green), PdfNumber.Create(blue));
		}
	}

	/// <summary>
	/// Same read and write rules as Background, applied to the SecondaryText entry; all five
	/// properties share one Colors dictionary.
	/// </summary>
	public PdfColor? SecondaryText
	{
		get
		{
			PdfArray array;

			if (DictionaryChain.GetEntryResolved(this.portfolio.GetDictionary(), PdfName.Colors, true, PdfBasicObjectType.Dictionary) is not PdfDictionary colors ||
			    (array = DictionaryChain.GetEntryResolved(colors, PdfName.SecondaryText, true, PdfBasicObjectType.Array) as PdfArray) == null)
			{
				return null;
			}

			return new PdfColor(PdfColorSpace.DeviceRGB, ObjectEnumerations.GetItemOrDefault<PdfNumber>(array, 0, PdfNumber.Zero).Value, ObjectEnumerations.GetItemOrDefault<PdfNumber>(array, 1, PdfNumber.Zero).Value, ObjectEnumerations.GetItemOrDefault<PdfNumber>(array, 2, PdfNumber.Zero).Value);
		}
		set
		{
			PdfDictionary colors =
				(PdfDictionary)DictionaryChain.GetEntryResolved(this.portfolio.GetDictionary(), PdfName.Colors, true,
					PdfBasicObjectType.Dictionary);

			if (value == null)
			{
				colors?.Remove(PdfName.SecondaryText);
				return;
			}

			if (!value.Value.TryGetRgb(out double red, out double green, out double blue))
			{
				throw ExceptionFactory.u();
			}

			if (colors == null)
			{
				colors = PdfDictionary.Create();
				this.portfolio.GetDictionary()[PdfName.Colors] = colors.MakeIndirect(true);
			}

			colors[PdfName.SecondaryText] = PdfArray.Create(PdfNumber.Create(red), PdfNumber.Create(green), PdfNumber.Create(blue));
		}
	}
}

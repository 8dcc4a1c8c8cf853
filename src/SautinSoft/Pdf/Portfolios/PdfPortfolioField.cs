/*
 * Wraps a portfolio field dictionary and exposes its data type, visibility, display name, order
 * and editability as typed properties. Instances are obtained through FromDictionary, which reuses
 * the wrapper already attached to a dictionary. Create builds a new dictionary, then sets the name
 * before the Subtype entry.
 */
namespace SautinSoft.Pdf.Portfolios;

using System;

using SautinSoft.Pdf.Objects;

public sealed partial class PdfPortfolioField : PdfObject
{
	private readonly PdfDictionary dictionary;

	private PdfPortfolioField(PdfDictionary dictionary)
	{
		this.dictionary = dictionary;
		// Ties the dictionary to this wrapper, so FromDictionary returns this same instance.
		this.dictionary.SetOwner(this);
	}

	internal override PdfBasicCollection GetCollection() =>
		this.dictionary;

	/// <summary>
	/// Maps the Subtype name to a data type. A missing Subtype, or one not in this list, gives
	/// Unknown.
	/// </summary>
	public PdfPortfolioFieldDataType DataType
	{
		get
		{
			PdfBasicObject subtype = DictionaryChain.GetEntryResolved(this.dictionary, PdfName.Subtype, true,
				PdfBasicObjectType.Name);

			if (PdfName.S.Equals(subtype))
			{
				return PdfPortfolioFieldDataType.String;
			}

			if (PdfName.D.Equals(subtype))
			{
				return PdfPortfolioFieldDataType.Date;
			}

			if (PdfName.N.Equals(subtype))
			{
				return PdfPortfolioFieldDataType.Number;
			}

			if (PdfName.F.Equals(subtype))
			{
				return PdfPortfolioFieldDataType.Name;
			}

			if (PdfName.Desc.Equals(subtype))
			{
				return PdfPortfolioFieldDataType.Description;
			}

			if (PdfName.ModDate.Equals(subtype))
			{
				return PdfPortfolioFieldDataType.ModificationDate;
			}

			if (PdfName.CreationDate.Equals(subtype))
			{
				return PdfPortfolioFieldDataType.CreationDate;
			}

			if (PdfName.Size.Equals(subtype))
			{
				return PdfPortfolioFieldDataType.Size;
			}

			if (PdfName.CompressedSize.Equals(subtype))
			{
				return PdfPortfolioFieldDataType.CompressedSize;
			}

			return PdfPortfolioFieldDataType.Unknown;
		}
	}

	/// <summary>
	/// Any type without its own case, including String and Unknown, is written as S, so a field
	/// created as Unknown reads back as String.
	/// </summary>
	private void SetDataType(PdfPortfolioFieldDataType dataType)
	{
		switch (dataType)
		{
			case PdfPortfolioFieldDataType.Date:
				this.dictionary[PdfName.Subtype] = PdfName.D;
				break;
			case PdfPortfolioFieldDataType.Number:
				this.dictionary[PdfName.Subtype] = PdfName.N;
				break;
			case PdfPortfolioFieldDataType.Name:
				this.dictionary[PdfName.Subtype] = PdfName.F;
				break;
			case PdfPortfolioFieldDataType.Description:
				this.dictionary[PdfName.Subtype] = PdfName.Desc;
				break;
			case PdfPortfolioFieldDataType.ModificationDate:
				this.dictionary[PdfName.Subtype] = PdfName.ModDate;
				break;
			case PdfPortfolioFieldDataType.CreationDate:
				this.dictionary[PdfName.Subtype] = PdfName.CreationDate;
				break;
			case PdfPortfolioFieldDataType.Size:
				this.dictionary[PdfName.Subtype] = PdfName.Size;
				break;
			case PdfPortfolioFieldDataType.CompressedSize:
				this.dictionary[PdfName.Subtype] = PdfName.CompressedSize;
				break;
			default:
				this.dictionary[PdfName.Subtype] = PdfName.S;
				break;
		}
	}

	/// <summary>
	/// Stored inverted in V: an absent V counts as true, meaning visible. Hiding writes V false,
	/// and showing removes V instead of writing true.
	/// </summary>
	public bool Hidden
	{
		get => !DictionaryChain.GetEntryOrDefault<PdfBoolean>(this.dictionary, PdfName.V,
			PdfBoolean.True).Value;
		set
		{
			if (value)
			{
				this.dictionary[PdfName.V] = PdfBoolean.False;
				return;
			}
			this.dictionary.Remove(PdfName.V);
		}
	}

	/// <summary>
	/// Returns null when N is absent or not a string. The setter rejects both null and empty names
	/// with ArgumentNullException.
	/// </summary>
	public string Name
	{
		get
		{
			PdfString name = DictionaryChain.GetEntryResolved(this.dictionary, PdfName.N, true,
				PdfBasicObjectType.String) as PdfString;

			if (name == null)
			{
				return null;
			}

			return name.ToString();
		}
		set
		{
			if (string.IsNullOrEmpty(value))
			{
				throw new ArgumentNullException("value");
			}

			this.dictionary[PdfName.N] = PdfString.Create(value);
		}
	}

	/// <summary>
	/// Only an entry that resolves to an integer yields a value; a missing or other-typed O gives
	/// null. Assigning null removes O.
	/// </summary>
	public int? Order
	{
		get
		{
			PdfInteger order = DictionaryChain.GetEntryResolved(this.dictionary, PdfName.O, true,
				PdfBasicObjectType.Number) as PdfInteger;

			if (order == null)
			{
				return null;
			}

			return order.Value;
		}
		set
		{
			if (value == null)
			{
				this.dictionary.Remove(PdfName.O);
				return;
			}

			this.dictionary[PdfName.O] = PdfInteger.Create(value.Value);
		}
	}

	/// <summary>
	/// ReadOnly is the negation of E, which defaults to false, so a field with no E is read-only.
	/// Making it editable writes E true.
	/// </summary>
	public bool ReadOnly
	{
		get => !DictionaryChain.GetEntryOrDefault<PdfBoolean>(this.dictionary, PdfName.E,
			PdfBoolean.False).Value;
		set
		{
			if (value)
			{
				this.dictionary.Remove(PdfName.E);
				return;
			}

			this.dictionary[PdfName.E] = PdfBoolean.True;
		}
	}

	public override string ToString() =>
		this.Name;

	internal static PdfPortfolioField FromDictionary(PdfDictionary dictionary) =>
		dictionary.GetOrCreate<PdfPortfolioField>(() =>
			new PdfPortfolioField(dictionary));

	/// <summary>
	/// Because the name is set before the subtype, a null or empty name throws before Subtype is
	/// written.
	/// </summary>
	internal static PdfPortfolioField Create(PdfPortfolioFieldDataType dataType, string name)
	{
		PdfPortfolioField field = FromDictionary(PdfDictionary.Create());
		field.Name = name;
		field.SetDataType(dataType);
		return field;
	}
}

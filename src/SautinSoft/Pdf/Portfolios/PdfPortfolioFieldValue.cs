/*
 * An immutable value for a portfolio field that holds a date, a number or a string, with an
 * optional prefix. The data is kept as a boxed object, so equality, hashing and formatting check
 * its runtime type. A default instance has null data, and ToString returns null for it.
 */
namespace SautinSoft.Pdf.Portfolios;

using System;

public readonly struct PdfPortfolioFieldValue : IEquatable<PdfPortfolioFieldValue>, IFormattable
{
	private readonly object data;

	private readonly string prefix;

	public PdfPortfolioFieldValue(DateTimeOffset data, string prefix = null)
	{
		this.data = data;
		this.prefix = prefix;
	}

	public PdfPortfolioFieldValue(double data, string prefix = null)
	{
		this.data = data;
		this.prefix = prefix;
	}

	public PdfPortfolioFieldValue(string data, string prefix = null)
	{
		if (data == null)
		{
			throw new ArgumentNullException("data");
		}

		this.data = data;
		this.prefix = prefix;
	}

	public object Data => this.data;

	public string Prefix => this.prefix;

	/// <summary>
	/// Compares the boxed data with object.Equals, so the runtime types must match; a double 1
	/// never equals a string "1". Prefixes are compared case-sensitively, and a null prefix equals
	/// only another null.
	/// </summary>
	public bool Equals(PdfPortfolioFieldValue other) =>
		Equals(this.Data, other.Data) && string.Equals(this.Prefix, other.Prefix);

	public override bool Equals(object obj)
	{
		if (obj is PdfPortfolioFieldValue)
		{
			PdfPortfolioFieldValue other = (PdfPortfolioFieldValue)obj;
			return this.Equals(other);
		}

		return false;
	}

	public override int GetHashCode() =>
		HashCombiner.Z(this.Data != null ? this.Data.GetHashCode() : 0,
			this.Prefix != null ? this.Prefix.GetHashCode() : 0);

	public override string ToString() =>
		this.Data?.ToString();

	/// <summary>
	/// The format string is ignored for string data; a default instance with no data returns null.
	/// </summary>
	public string ToString(string format, IFormatProvider formatProvider)
	{
		if (this.Data is string)
		{
			return ((string)this.Data).ToString(formatProvider);
		}

		if (this.Data is double)
		{
			double number = (double)Data;

			return number.ToString(format, formatProvider);
		}

		if (this.Data is DateTimeOffset)
		{
			DateTimeOffset date = (DateTimeOffset)Data;

			return date.ToString(format, formatProvider);
		}

		return null;
	}

	public static bool operator ==(PdfPortfolioFieldValue first, PdfPortfolioFieldValue second) =>
		first.Equals(second);

	public static bool operator !=(PdfPortfolioFieldValue first, PdfPortfolioFieldValue second) =>
		!first.Equals(second);
}

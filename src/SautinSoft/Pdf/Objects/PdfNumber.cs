using System;
using System.Globalization;
namespace SautinSoft.Pdf.Objects
{
	/// <summary>
	/// Represents number (integer or real) object in PDF document.
	/// </summary>
	public abstract class PdfNumber : PdfBasicValue
	{
		/// <summary>
		/// Built through Create, so zero is held as a PdfInteger, not a real number.
		/// </summary>
		internal static readonly PdfNumber Zero = PdfNumber.Create(0.0);
		/// <summary>
		/// <inheritdoc/>
		/// </summary>
		public sealed override PdfBasicObjectType ObjectType
		{
			get
			{
				return PdfBasicObjectType.Number;
			}
		}
		/// <summary>
		/// Returns numeric value (System.Double will be used to store value of any number).
		/// </summary>
		public double Value
		{
			get
			{
				return this._value;
			}
		}
		protected double _value;
		/// <summary>
		/// Returns true if value is integer.
		/// </summary>
		public abstract bool IsInteger
		{
			get;
		}
		internal override bool IsIndirectTarget()
		{
			return false;
		}
		internal override bool IsRaw()
		{
			return false;
		}
		/// <summary>
		/// <inheritdoc/>
		/// </summary>
		public override bool Equals(object obj)
		{
			if (this == obj)
			{
				return true;
			}
			PdfNumber pdfNumber = obj as PdfNumber;
			// The kind must match as well as Value. Create only makes a real number for a
			// non-integral value, so equal values from Create always have the same kind.
			return pdfNumber != null && pdfNumber.IsInteger == this.IsInteger && pdfNumber.Value == this.Value;
		}
		/// <summary>
		/// <inheritdoc/>
		/// </summary>
		public override int GetHashCode()
		{
			// Hashes the same two parts that Equals compares, so equal numbers hash alike.
			return IntArrayHasher.Z(new int[]
			{
				this.IsInteger.GetHashCode(),
				this.Value.GetHashCode()
			});
		}
		internal static void ValidateFinite(double value)
		{
			if (double.IsNaN(value) || double.IsInfinity(value))
			{
				throw new ArgumentException(NameTable.Z(-1718245601));
			}
		}
		internal override void WriteTo(ByteSink writer)
		{
			writer.Z(this.Value);
		}
		/// <summary>
		/// Text that fails to parse, including null, yields zero instead of throwing.
		/// </summary>
		internal static PdfNumber Parse(string text)
		{
			double num = 0.0;
			try
			{
				num = double.Parse(text, NumberFormatInfo.InvariantInfo);
			}
			catch
			{
			}
			return PdfNumber.Create(num);
		}
		/// <summary>
		/// Creates new <see cref="T:SautinSoft.Pdf.Objects.PdfNumber"/>. Returns <see cref="T:SautinSoft.Pdf.Objects.PdfInteger"/>
		/// if value can be presented as integer.
		/// </summary>
		/// <param name="value">Source value.</param>
		/// <returns>New <see cref="T:SautinSoft.Pdf.Objects.PdfNumber"/> instance.</returns>
		public static PdfNumber Create(double value)
		{
			PdfNumber.ValidateFinite(value);
			// NaN and infinity are rejected first, so the cast only sees finite values. 2.0
			// becomes PdfInteger 2. 2.5 leaves 0.5 and stays real. An integral value beyond int
			// range can never equal its cast, so it stays real.
			if (value - (double)(int)value == 0.0)
			{
				return PdfInteger.Create((int)value);
			}
			return new PdfRealNumber { _value = value };
		}
		private sealed class PdfRealNumber : PdfNumber
		{
			public sealed override bool IsInteger
			{
				get
				{
					return false;
				}
			}
			/// <summary>
			/// Returns value as System.String (using System.Double structure).
			/// </summary>
			/// <returns>
			/// <inheritdoc/>
			/// </returns>
			public sealed override string ToString()
			{
				return this.Value.ToString(NameTable.Z(-1718245625), ByteSink.asg);
			}
		}
	}
}

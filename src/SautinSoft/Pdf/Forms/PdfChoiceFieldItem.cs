using System;

namespace SautinSoft.Pdf.Forms;

/// <summary>
/// Represents a choice field item.
/// </summary>
public struct PdfChoiceFieldItem : IEquatable<PdfChoiceFieldItem>
{
    private readonly string exportValue;
    private readonly string value;

    /// <summary>
    /// A string that represents this item in the field.
    /// </summary>
    public readonly string ExportValue
    {
        get
        {
            return exportValue;
        }
    }

    /// <summary>
    /// A string that represents this item in a graphic user interface.
    /// </summary>
    public readonly string Value
    {
        get
        {
            return value;
        }
    }

    /// <summary>
    /// The display string comes first and the export string second. Both are kept exactly as given,
    /// including null.
    /// </summary>
    internal PdfChoiceFieldItem(string value, string exportValue)
    {
        this.value = value;
        this.exportValue = exportValue;
    }

    /// <summary>
    /// When an item has a single string, it is used for both display and export, so new
    /// PdfChoiceFieldItem("Red") equals new PdfChoiceFieldItem("Red", "Red").
    /// </summary>
    internal PdfChoiceFieldItem(string value)
        : this(value, value)
    {
    }

    /// <summary>
    /// Indicates whether this instance and a specified object are equal.
    /// </summary>
    public bool Equals(PdfChoiceFieldItem other)
    {
        // Both strings must match ordinally. Two items that show the same text but export
        // different values are not equal.
        return string.Equals(Value, other.Value) && string.Equals(ExportValue, other.ExportValue);
    }

    /// <summary>
    /// Indicates whether this instance and a specified object are equal.
    /// </summary>
    public override bool Equals(object obj)
    {
        if (obj is PdfChoiceFieldItem)
        {
            var other = (PdfChoiceFieldItem)obj;
            return Equals(other);
        }

        return false;
    }

    /// <summary>
    /// Returns the hash code for this instance.
    /// </summary>
    public override int GetHashCode()
    {
        return HashCombiner.Z(new int[] { Value.GetHashCode(), ExportValue.GetHashCode() });
    }

    /// <summary>
    /// Returns the value of this item.
    /// </summary>
    public override string ToString()
    {
        // This returns the display string, not the export value.
        return Value;
    }

    /// <summary>
    /// Indicates whether the values of two specified a <see cref="T:SautinSoft.Pdf.Forms.PdfChoiceFieldItem" /> instances are equal.
    /// </summary>
    public static bool operator ==(PdfChoiceFieldItem first, PdfChoiceFieldItem second)
    {
        return first.Equals(second);
    }

    /// <summary>
    /// Indicates whether the values of two specified a <see cref="T:SautinSoft.Pdf.Forms.PdfChoiceFieldItem" /> instances are not equal.
    /// </summary>
    public static bool operator !=(PdfChoiceFieldItem first, PdfChoiceFieldItem second)
    {
        return !first.Equals(second);
    }
}

/*
 * Wraps a language tag string and parses it once into a CultureInfo, keeping null when parsing
 * fails or the text is blank.
 */
using System;
using System.Globalization;

namespace SautinSoft.Pdf;

public readonly struct PdfLanguage : IEquatable<PdfLanguage>
{
    private readonly string _value;

    private readonly CultureInfo _cachedValue;

    public PdfLanguage(string value)
    {
        _value = value;
        _cachedValue = null;
        if (!string.IsNullOrWhiteSpace(_value))
        {
            try
            {
                // Any exception from the CultureInfo constructor is swallowed, so invalid tags
                // still build a value whose GetCulture returns null.
                _cachedValue = new CultureInfo(_value);
            }
            catch
            {
            }
        }
    }

    internal CultureInfo GetCulture()
    {
        return _cachedValue;
    }

    public override string ToString()
    {
        return _value ?? string.Empty;
    }

    /// <summary>
    /// Comparison is on the raw tag, ordinal and case-insensitive, so "en-US" equals "EN-us".
    /// </summary>
    public bool Equals(PdfLanguage other)
    {
        return string.Equals(_value, other._value, StringComparison.OrdinalIgnoreCase);
    }

    public override bool Equals(object obj)
    {
        if (obj is PdfLanguage other)
        {
            return Equals(other);
        }
        return false;
    }

    public override int GetHashCode()
    {
        // Uses the same ordinal case-insensitive comparer as Equals, keeping hashes consistent; a
        // null tag hashes to 0.
        return _value != null ? StringComparer.OrdinalIgnoreCase.GetHashCode(_value) : 0;
    }

    public static bool operator ==(PdfLanguage first, PdfLanguage second)
    {
        return first.Equals(second);
    }

    public static bool operator !=(PdfLanguage first, PdfLanguage second)
    {
        return !first.Equals(second);
    }
}

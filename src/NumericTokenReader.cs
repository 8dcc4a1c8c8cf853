/*
 * Extension methods that read one unitless number token from a TokenReader and check it against a
 * range or shape. ReadDouble and ReadIntegerOrInfinity consume a token through TokenSource and
 * never rewind. Each other method first records the reader position and restores it when the value
 * is missing or out of range, so a failed attempt leaves the reader where it was and a different
 * reader can be tried. Integers too large for int saturate to int.MinValue or int.MaxValue.
 */
using System.Globalization;
using System.Linq;

internal static class NumericTokenReader {
    public static double? ReadDouble(this TokenReader reader) {

        TokenValue token = TokenSource.ReadToken(reader);
            double value;
            // Only tokens with an empty unit count as plain numbers. Parsing uses the invariant
            // culture, so '1.5' is read the same way in every locale.
            if (token != null && token.GetUnit() == string.Empty && double.TryParse(token.GetText(), NumberStyles.Float, CultureInfo.InvariantCulture, out value)) {
                return new double?(value);
            }
        return default(double?);
    }
    public static double? ReadQuotient(this TokenReader reader) {

        int position = reader.GetPosition();
            double? numerator = reader.ReadDouble();
            char separator = ReaderHelper.ReadChar(reader);
            double? denominator = reader.ReadDouble();
            // '3/4' gives 0.75. All three parts are read before the separator is checked, so on a
            // mismatch the reader is rewound past all of them. A zero denominator follows double
            // division, so '1/0' gives positive infinity.
            if (numerator.HasValue && denominator.HasValue && separator == '/') {
                return new double?(numerator.Value / denominator.Value);
            }
            ReaderHelper.SetPosition(reader, position);
        return default(double?);
    }
    public static double? ReadNonNegative(this TokenReader reader) {

        int position = reader.GetPosition();
            double? value = reader.ReadDouble();

            // Zero is accepted here; ReadAtLeastOne below rejects anything under 1, so 0.5 passes
            // this method but fails that one.
            if (value.HasValue && value.Value >= 0d) { return value; }

            ReaderHelper.SetPosition(reader, position);
        return default(double?);
    }
    public static double? ReadAtLeastOne(this TokenReader reader) {

        int position = reader.GetPosition();
            double? value = reader.ReadDouble();
            if (value.HasValue && value.Value >= 1d) {
                return value;
            }
            ReaderHelper.SetPosition(reader, position);
        return default(double?);
    }

    public static int? ReadNonNegativeInt(this TokenReader reader) {

        int position = reader.GetPosition();
            // Because this read saturates, a huge digit string passes the range checks here and in
            // ReadPositiveInt as int.MaxValue.
            int? value = reader.ReadIntegerOrInfinity();

            if (value.HasValue && value.Value >= 0) { return value; }

            ReaderHelper.SetPosition(reader, position);
        return default(int?);
    }
    public static int? ReadPositiveInt(this TokenReader reader) {

        int position = reader.GetPosition();
            int? value = reader.ReadIntegerOrInfinity();

            if (value.HasValue && value.Value > 0) { return value; }

            ReaderHelper.SetPosition(reader, position);
        return default(int?);
    }
    public static int? ReadMultipleOf100(this TokenReader reader) {

        int position = reader.GetPosition();
            // ReadPositiveInt rewinds on its own failure; this method rewinds again, to the same
            // position, when the weight check fails.
            int? value = reader.ReadPositiveInt();
            if (value.HasValue && IsFontWeight(value.Value)) {
                return value;
            }
            ReaderHelper.SetPosition(reader, position);
        return default(int?);
    }
    public static int? ReadBooleanInt(this TokenReader reader) {

        int position = reader.GetPosition();
            int? value = reader.ReadIntegerOrInfinity();
            if (value.HasValue) {
                // Only 0 and 1 are accepted. A value of 2 rewinds the reader and yields null.
                if (value.Value == 0 || value.Value == 1) {
                    return value;
                }
            }
            ReaderHelper.SetPosition(reader, position);
        return default(int?);
    }

    public static int? ReadIntegerOrInfinity(this TokenReader reader) {

        TokenValue token = TokenSource.ReadToken(reader);
            if (token != null && token.GetUnit() == string.Empty) {
                string text = token.GetText();
                int number;
                if (int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out number)) { return new int?(number); }

                // When normal parsing fails, a string of digits is treated as an overflow. If the
                // text starts with the looked-up prefix, its first character is dropped before the
                // digit check and int.MinValue is returned. '99999999999' gives int.MaxValue.
                bool negative = text.StartsWith(StringLookup.Get(-1718205918));
                if ((negative ? text.Substring(1) : text).All(CharClass.IsDigit)) {
                    return new int?(negative ? int.MinValue : int.MaxValue);
                }
            }

        return default(int?);
    }

    /// <summary>
    /// Accepts 100 through 900 in steps of 100. For example, 900 gives hundreds 9 and is accepted,
    /// while 0, 450 and 1000 are rejected.
    /// </summary>
    private static bool IsFontWeight(int value) {
        if (value % 100 == 0) {
            int hundreds = value / 100;
            return hundreds > 0 && hundreds < 10;
        }
        return false;
    }
}

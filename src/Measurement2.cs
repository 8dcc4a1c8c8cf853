/*
 * Wraps a double with implicit conversions to and from double, int and string. Strings are parsed
 * leniently, and the string form appends a fixed suffix from StringLookup.Z.
 */
using System;

internal struct Measurement2
{
    private readonly double value;

    public Measurement2(double value)
    {
        this.value = value;
    }

    public static implicit operator double(Measurement2 measurement)
	{
		return measurement.value;
	}

    public static implicit operator int(Measurement2 measurement)
	{
		// Truncates toward zero, e.g. 2.9 gives 2 and -2.9 gives -2.
		return (int)measurement.value;
	}

    public static implicit operator string(Measurement2 measurement)
	{
		return measurement.ToString();
	}

    public static implicit operator Measurement2(double value)
    {
        return new Measurement2(value);
    }

    public static implicit operator Measurement2(int value)
    {
        return new Measurement2(value);
    }

    public static implicit operator Measurement2(string text)
    {
        // Spaces and percent signs are trimmed from both ends, so " 50% " parses to 50 under the
        // current culture. Null, empty or unparsable text gives 0.
        if (!string.IsNullOrEmpty(text))
        {
            text = text.Trim(new[]
            {
                ' ',
                '%'
            });
            double num = 0.0;
            if (double.TryParse(text, out num))
            {
                return new Measurement2(num);
            }
        }

        return new Measurement2(0.0);
    }

    public override string ToString()
    {
        return this.value.ToString() + StringLookup.Z(-1718191349);
    }
}

/// <summary>
/// Wraps a double and converts implicitly to and from double, int and string.
/// </summary>
internal struct LengthValue
{
    private double value;

    public LengthValue(double value)
    {
        this.value = value;
    }

    public static implicit operator double(LengthValue length)
    {
        return length.value;
    }

    public static implicit operator int(LengthValue length)
    {
        // Truncates toward zero, so 2.9 becomes 2 and -2.9 becomes -2.
        return (int)length.value;
    }

    public static implicit operator string(LengthValue length)
    {
        return length.ToString();
    }

    public static implicit operator LengthValue(double value)
    {
        return new LengthValue(value);
    }

    public static implicit operator LengthValue(int value)
    {
        return new LengthValue(value);
    }

    public static implicit operator LengthValue(string text)
    {
        if (!string.IsNullOrEmpty(text))
        {
            text = text.Trim(new char[] { ' ' });
            // Text that ends in the same looked-up suffix that ToString appends has '%' characters
            // stripped from both ends and is parsed without scaling.
            if (text.EndsWith(StringLookup.Get(-1718191349)))
            {
                text = text.Trim(new char[] { '%' });
                double percent = 0d;
                if (double.TryParse(text, out percent))
                    return new LengthValue(percent);
            }
            else
            {
                // Any other text has 'f' characters stripped and the number divided by 1000, so
                // "250f" gives 0.25.
                text = text.Trim(new char[] { 'f' });
                double fraction;
                if (double.TryParse(text, out fraction))
                    return new LengthValue(fraction / 1000d);
            }
        }

        // Null, empty or unparseable text yields 0.
        return new LengthValue(0d);
    }

    public override string ToString()
    {
        return this.value.ToString() + StringLookup.Get(-1718191349);
    }
}

using System;

/// <summary>
/// An RGB colour with alpha. q is the empty value, which leaves the colour to the defaults.
/// </summary>
internal readonly struct ColorValue : IEquatable<ColorValue>
{
	public static readonly ColorValue q = default(ColorValue);

	/// <summary>The colour given to hyperlink text and its underline.</summary>
	public static readonly ColorValue fyx = new ColorValue(0, 0, 255, 255);

	private readonly byte r;
	private readonly byte g;
	private readonly byte b;
	private readonly byte a;
	private readonly bool isSet;

	public ColorValue(byte r, byte g, byte b, byte a)
	{
		this.r = r;
		this.g = g;
		this.b = b;
		this.a = a;
		this.isSet = true;
	}

	public bool IsEmpty => !isSet;
	public byte R => r;
	public byte G => g;
	public byte B => b;
	public byte A => a;

	/// <summary>The colour as six hexadecimal digits, RRGGBB.</summary>
	public string ToHex()
	{
		return r.ToString("X2") + g.ToString("X2") + b.ToString("X2");
	}

	public bool Equals(ColorValue other)
	{
		return isSet == other.isSet && r == other.r && g == other.g && b == other.b && a == other.a;
	}

	public override bool Equals(object obj)
	{
		return obj is ColorValue && Equals((ColorValue)obj);
	}

	public override int GetHashCode()
	{
		return isSet ? (r << 24 | g << 16 | b << 8 | a) : -1;
	}

	public static bool operator ==(ColorValue left, ColorValue right) { return left.Equals(right); }
	public static bool operator !=(ColorValue left, ColorValue right) { return !left.Equals(right); }
}

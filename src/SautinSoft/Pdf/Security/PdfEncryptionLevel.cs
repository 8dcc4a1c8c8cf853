using System;

namespace SautinSoft.Pdf.Security;

/// <summary>
/// Represents the PDF encryption level.
/// </summary>
public struct PdfEncryptionLevel : IEquatable<PdfEncryptionLevel>
{
	/// <summary>
	/// A default-constructed value has the default algorithm and a key length of zero, which
	/// matches none of the presets.
	/// </summary>
	private readonly PdfEncryptionAlgorithm algorithm;
	private readonly int keylength;

	/// <summary>
	/// Initializes a new instance of the <see cref="PdfEncryptionLevel" /> structure.
	/// </summary>
	/// <param name="algorithm">The encryption algorithm.</param>
	/// <param name="keyLength">The encryption key length in bits.</param>
	public PdfEncryptionLevel(PdfEncryptionAlgorithm algorithm, int keyLength)
	{
		// Neither value is checked here, so combinations such as AES with 40 bits are accepted.
		this.algorithm = algorithm;
		this.keylength = keyLength;
	}

	/// <summary>
	/// AES 128-bit encryption level.
	/// </summary>
	public static readonly PdfEncryptionLevel AES_128 = new PdfEncryptionLevel(PdfEncryptionAlgorithm.AES, 128);

	/// <summary>
	/// AES 256-bit encryption level.
	/// </summary>
	public static readonly PdfEncryptionLevel AES_256 = new PdfEncryptionLevel(PdfEncryptionAlgorithm.AES, 256);

	/// <summary>
	/// RC4 128-bit encryption level.
	/// </summary>
	public static readonly PdfEncryptionLevel RC4_128 = new PdfEncryptionLevel(PdfEncryptionAlgorithm.RC4, 128);

	/// <summary>
	/// RC4 40-bit encryption level.
	/// </summary>
	public static readonly PdfEncryptionLevel RC4_40 = new PdfEncryptionLevel(PdfEncryptionAlgorithm.RC4, 40);

	/// <summary>
	/// Gets the encryption algorithm.
	/// </summary>
	public readonly PdfEncryptionAlgorithm Algorithm => this.algorithm;

	/// <summary>
	/// Gets the encryption key length in bits.
	/// </summary>
	public readonly int KeyLength => this.keylength;

	public bool Equals(PdfEncryptionLevel other)
	{
		// Levels are equal by value, so new PdfEncryptionLevel(PdfEncryptionAlgorithm.AES, 128) ==
		// AES_128 is true.
		return this.Algorithm == other.Algorithm && this.KeyLength == other.KeyLength;
	}

	public override bool Equals(object obj)
	{
		if (obj is PdfEncryptionLevel other)
		{
			return this.Equals(other);
		}

		return false;
	}

	public override int GetHashCode()
	{
		// The hash uses the same two fields as Equals, so equal levels always hash alike.
		return HashCombiner.Combine(new int[] { this.Algorithm.GetHashCode(), this.KeyLength.GetHashCode() });
	}

	public override string ToString()
	{
		// For AES_256 this gives: Algorithm: "AES", Key Length: "256".
		return string.Format(@"Algorithm: ""{0}"", Key Length: ""{1}""", this.Algorithm.ToString(), this.KeyLength);
	}

	public static bool operator ==(PdfEncryptionLevel first, PdfEncryptionLevel second)
	{
		return first.Equals(second);
	}

	public static bool operator !=(PdfEncryptionLevel first, PdfEncryptionLevel second)
	{
		return !first.Equals(second);
	}
}

#nullable enable

using System;

namespace SautinSoft.Pdf.Text
{
	/// <summary>
	///     Represents a text encoding used for converting between strings and bytes.
	/// </summary>
	public interface IPdfEncoding
	{
		/// <summary>
		/// When overridden in a derived class, calculates the number of bytes produced
		/// by encoding all the characters in the specified <see cref="string"/>.
		/// </summary>
		/// <param name="s">Defines string of characters to encode.</param>
		/// <returns>The number of bytes produced by encoding the specified set of characters.</returns>
		int GetByteCount(string s);

		/// <summary>
		///     Encodes a set of characters from the specified <see cref="String"/> into a set of bytes
		///     beginning at the specified location.
		/// </summary>
		/// <param name="s">Defines the <see cref="String"/> containing the set of characters to encode.</param>
		/// <param name="bytes">Defines the <see cref="Byte" /> array to contain the resulting sequence of bytes.</param>
		/// <param name="byteIndex">Defines an index of <paramref name="bytes" /> from which to start writing the resulting bytes.</param>
		/// <returns>The actual number of bytes written into <paramref name="bytes"/>.</returns>
		int GetBytes(string s, byte[] bytes, int byteIndex);

		/// <summary>
		/// When overridden in a derived class, calculates the maximum number of bytes
		/// produced by encoding the specified number of characters.
		/// </summary>
		/// <param name="charCount">The number of characters to encode.</param>
		/// <returns>The maximum number of bytes produced by encoding the specified number of characters.</returns>
		int GetMaxByteCount(int charCount);

		/// <summary>
		///     Decodes the specified bytes into a string.
		/// </summary>
		/// <param name="bytes">The bytes to decode.</param>
		/// <param name="index">A zero-based index into the bytes to be decoded.</param>
		/// <param name="count">The number of bytes to decode.</param>
		/// <returns>A <see cref="String"/> containing the results of decoding the specified sequence of bytes.</returns>
		string GetString(byte[] bytes, int index, int count);
	}
}

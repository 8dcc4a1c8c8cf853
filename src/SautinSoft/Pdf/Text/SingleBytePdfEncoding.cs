using System.Collections.Generic;
using System.Text;

namespace SautinSoft.Pdf.Text
{
	/// <summary>
	/// A one-byte-per-character encoding given by a 256-character table ('\0' marks an undefined
	/// code, except at code 0 of the identity table). Without a table, byte and character codes are
	/// the same.
	/// </summary>
	internal sealed class SingleBytePdfEncoding : PdfEncoding
	{
		private readonly string table;

		private readonly Dictionary<char, byte> reverse;

		/// <summary>
		/// The byte written for a character the table lacks, or -1 to leave the character out.
		/// </summary>
		private readonly int unmapped;

		internal SingleBytePdfEncoding(string table, int unmapped)
		{
			this.table = table;
			this.unmapped = unmapped;
			if (table != null)
			{
				this.reverse = new Dictionary<char, byte>(256);
				for (int i = 255; i >= 0; i--)
				{
					if (table[i] != '\0')
						this.reverse[table[i]] = (byte)i;
				}
			}
		}

		private int Encode(char c)
		{
			if (this.table == null)
				return (byte)c;
			return this.reverse.TryGetValue(c, out byte code) ? code : this.unmapped;
		}

		public override int GetByteCount(string s)
		{
			if (this.unmapped >= 0)
				return s.Length;
			int count = 0;
			foreach (char c in s)
			{
				if (this.Encode(c) >= 0)
					count++;
			}
			return count;
		}

		public override int GetBytes(string s, byte[] bytes, int byteIndex)
		{
			int start = byteIndex;
			foreach (char c in s)
			{
				int code = this.Encode(c);
				if (code >= 0)
					bytes[byteIndex++] = (byte)code;
			}
			return byteIndex - start;
		}

		public override int GetMaxByteCount(int charCount) => charCount;

		public override string GetString(byte[] bytes, int index, int count)
		{
			StringBuilder result = new StringBuilder(count);
			for (int i = index; i < index + count; i++)
			{
				if (this.table == null)
				{
					result.Append((char)bytes[i]);
				}
				else if (this.table[bytes[i]] != '\0')
				{
					result.Append(this.table[bytes[i]]);
				}
			}
			return result.ToString();
		}
	}
}

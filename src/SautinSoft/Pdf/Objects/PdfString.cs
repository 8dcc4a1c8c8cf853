using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using SautinSoft.Pdf.Security;
using SautinSoft.Pdf.Text;

namespace SautinSoft.Pdf.Objects
{
    /// <summary>
    /// <para>Base type for a string, that is part of a PDF document.</para>
    /// <para>Strings may be used to represent text strings and byte strings.</para>
    /// <para>Text strings are PDF strings, that represent textual information in human-readable font. And byte strings are PDF strings, that represent arbitrary binary data.</para>
    /// <para>Text strings are encoded in <i>PDFDocEncodng</i> or in <i>UTF-16BE encoding</i>, depending on whether the PDF version is earlier or later than PDF 2.0.</para>
    /// <para>Byte strings that appear in content streams are interpreted according to the encoding of the current font.</para>
    /// <para>Strings can be written as sequences of literal characters or as hexadecimal data.</para>
    /// </summary>
    public abstract class PdfString : PdfBasicValue, IEnumerable<byte>
    {
        /// <summary>
        /// String that stores data.
        /// </summary>
        private protected byte[] data;

        /// <summary>
        /// <para>Defines in what form string is stored in a PDF document: <see cref="PdfStringForm.Literal"/> or <see cref="PdfStringForm.Hexadecimal"/>.</para>
        /// </summary>
        private protected PdfStringForm form;

        /// <summary>
        /// The static constructor builds this from an empty string, so it holds zero bytes in
        /// literal form.
        /// </summary>
        private static readonly PdfString emptyString;

        /// <summary>
        /// Computed on the first GetHashCode call and reused after that.
        /// </summary>
        private int? hashCode;

        protected PdfString() { }

        /// <summary>
        /// The shared empty string (literal form).
        /// </summary>
        internal static PdfString Empty => emptyString;

        internal static PdfString dcg => emptyString;

        static PdfString()
        {
            emptyString = Create(string.Empty);
        }

        /// <summary>
        /// Gets type of the current <see cref="PdfObject"/> that is resolved to.
        /// </summary>
        public sealed override PdfBasicObjectType ObjectType => PdfBasicObjectType.String;

        /// <summary>
        /// Gets the byte value at the specified index in this pdf string.
        /// </summary>
        /// <param name="index">The index of value.</param>
        /// <returns></returns>
        public byte this[int index] => data[index];

        /// <summary>
        /// <para>Defines in what form string is stored in a PDF document: <see cref="PdfStringForm.Literal"/> or <see cref="PdfStringForm.Hexadecimal"/>.</para>
        /// </summary>
        public PdfStringForm Form => form;

        internal void SetForm(PdfStringForm value)
        {
            form = value;
        }

        /// <summary>
        /// Gets the length of the string.
        /// </summary>
        public int Length => data.Length;

        /// <summary>
        /// Determines whether the specified object is equal to the current object.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj is not PdfString)
                return false;

            if (ReferenceEquals(this, obj))
                return true;

            PdfString str = (PdfString)obj;
            // The form counts as well as the bytes, so equal bytes in hex and in literal form are
            // not equal.
            return Form == str.Form && ByteArrayHelper.AreEqual(data, str.data);
        }

        /// <summary>
        /// Serves as a hash function for the current object.
        /// </summary>
        public override int GetHashCode()
        {
            // Seeded with the form's hash and folded byte by byte, to match Equals. An empty
            // string hashes from its form alone.
            if (!hashCode.HasValue)
                hashCode = data.Aggregate(Form.GetHashCode(), (hash, b) => IntArrayHasher.Combine(new int[] { hash, b }));
            return hashCode.Value;
        }

        /// <summary>
        /// Converts the PDF-string to a string, using <see cref="PdfEncoding.UTF16BE"/> or <see cref="PdfEncoding.PDFDoc"/> encoding (depending on the Unicode BOM).
        /// </summary>
        public sealed override string ToString() => DecodeBytes(data);

        /// <summary>
        /// Gets underlying bytes.
        /// </summary>
        internal byte[] GetRawBytes() => data;

        /// <summary>
        /// Converts the array of bytes to a string, using <see cref="PdfEncoding.UTF16BE"/> or <see cref="PdfEncoding.PDFDoc"/> encoding (depending on the Unicode BOM).
        /// </summary>
        internal static string DecodeBytes(byte[] data)
        {
            string result;
            // Ensure that it is a text string and not a byte string (either UTF16BE or PDFDoc).
            // Note that byte strings do not need to be checked due to their encoding, only the text strings.
            if (data.Length > 1 && data[0] == 0xFE && data[1] == 0xFF) // if contains BOM
            {
                result = PdfEncoding.UTF16BE.GetString(data); // it's possible that this string is a byte string, but actually there will be no way to check it (byte string by mistake starts with 0xFE, 0xFF bytes)
            }
            else
            {
                string str = PdfEncoding.PDFDoc.GetString(data);
                result = str.Length == data.Length // if all bytes are valid, PDFDoc string is valid. Otherwise (some byte is not valid according to PDFDoc encoding) it's a byte string
                    ? str
                    : PdfEncoding.Byte.GetString(data);
            }

            return result;
        }

        internal DateTimeOffset? ToDateTimeOffset()
        {
            try
            {
                string value = ToString();
                // The "D:" prefix is optional, so output from Create(DateTimeOffset), which has no
                // prefix, parses too.
                if (value.StartsWith(@"D:"))
                    value = value.Substring(2);

                // Missing trailing fields default to January, day 1 and midnight.
                int month = 1, day = 1, hour = 0, minute = 0, second = 0;

                char sign = '\0';
                int offsetHours = 0, offsetMinutes = 0;
                // The four-digit year is required. A shorter or non-numeric value throws here, and
                // the catch turns every failure into null.
                int year = int.Parse(value.Substring(0, 4));
                if (value.Length >= 6)
                {
                    month = int.Parse(value.Substring(4, 2));
                    if (value.Length >= 8)
                    {
                        day = int.Parse(value.Substring(6, 2));
                        if (value.Length >= 10)
                        {
                            hour = int.Parse(value.Substring(8, 2));
                            if (value.Length >= 12)
                            {
                                minute = int.Parse(value.Substring(10, 2));
                                if (value.Length >= 14)
                                    second = int.Parse(value.Substring(12, 2));
                            }
                        }
                    }
                }
                DateTime date = new DateTime(year, month, day, hour, minute, second);
                // Index 14 follows the fourteen date digits and holds the offset sign; 'Z' means
                // the time is already UTC.
                if (value.Length > 14)
                {
                    sign = value[14];
                    switch (sign)
                    {
                        case 'Z':
                            return date.ToLocalTime();
                        default:
                            // Offset hours are read from indices 15–16 and minutes from 18–19,
                            // which skips the apostrophe at 17. For example, "+05'30'" gives 5
                            // hours and 30 minutes.
                            if (value.Length >= 17)
                            {
                                offsetHours = int.Parse(value.Substring(15, 2));
                                if (value.Length >= 20)
                                    offsetMinutes = int.Parse(value.Substring(18, 2));
                            }
                            break;
                    }

                    var tz = new TimeSpan(offsetHours, offsetMinutes, 0);
                    // Only '-' adds the offset. Any other sign character subtracts it, so
                    // "+05'30'" moves the time back 5:30.
                    if (sign == '-')
                        date += tz;
                    else
                        date -= tz;
                    return DateTime.SpecifyKind(date, DateTimeKind.Utc);
                }
                return date;
            }
            catch { return null; }
        }

        /// <summary>
        /// Converts PDF string to a string, using provided <see cref="PdfEncoding"/>.
        /// </summary>
        /// <param name="encoding">The encoding to use.</param>
        public string ToString(IPdfEncoding encoding) => encoding.GetString(data);

        IEnumerator<byte> IEnumerable<byte>.GetEnumerator() => ((IEnumerable<byte>)data).GetEnumerator();
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => data.GetEnumerator();

        internal override void WriteTo(ByteSink writer)
        {
            // Encryption replaces only this local copy, so the stored bytes stay unchanged after
            // writing.
            byte[] data = this.data;
            // Only password encryption with EncryptContent set changes the bytes. Otherwise they
            // are written as stored.
            if (writer.GetEncryption() is PdfPasswordEncryption encryption &&
                (encryption.Options & PdfEncryptionOptions.EncryptContent) == PdfEncryptionOptions.EncryptContent)
            {
                data = writer.GetEncryption().Decrypt(data);
            }

            // Hex form needs no escaping; every byte goes through writer.Hex between angle
            // brackets.
            if (Form == PdfStringForm.Hexadecimal)
            {
                writer.Character('<');
                foreach (byte t in data)
                    writer.Hex(t);
                writer.Character('>');
            }
            else
            {
                writer.Character('(');

                // Counts '(' characters written unescaped whose matching ')' has not been written
                // yet.
                int braceLevel = 0;

                // Characters may be included unescaped in strings
                // as long as the literal string obeys normal rules for balanced parentheses
                // and the backslash (5Ch) is used only to start an escape sequence.
                for (int i = 0; i < data.Length; i++)
                {
                    int b = data[i];
                    switch (b)
                    {
                        case 0x0D:
                            writer.Character('\\');
                            writer.Character('r');
                            break;
                        case 0x0A:
                            writer.Character('\\');
                            writer.Character('n');
                            break;
                        case 0x09:
                            writer.Character('\\');
                            writer.Character('t');
                            break;
                        case 0x08:
                            writer.Character('\\');
                            writer.Character('b');
                            break;
                        case 0x0C:
                            writer.Character('\\');
                            writer.Character('f');
                            break;
                        // A backslash is doubled so a reader does not take it as the start of an
                        // escape sequence.
                        case 0x5C:
                            writer.Character('\\');
                            writer.Character('\\');
                            break;
                        case 0x28:
                            // Scans ahead for a matching ')'. For "(a" the count stays 1 and the
                            // '(' is escaped. For "(a)" it drops to 0 and the '(' is written bare.
                            int count = 1;
                            int j = i;
                            while (++j < data.Length && count > 0)
                            {
                                if (data[j] == '(')
                                    count += 1;
                                else if (data[j] == ')')
                                    count -= 1;
                            }
                            if (count != 0)
                                writer.Character('\\');
                            else
                                braceLevel++;
                            writer.Character('(');
                            break;
                        case 0x29:
                            // A ')' with no open unescaped '(' is escaped, so "a)" is written as
                            // "a\)".
                            if (braceLevel == 0)
                                writer.Character('\\');
                            else
                                braceLevel--;
                            writer.Character(')');
                            break;
                        default:
                            // All other bytes, including values above 0x7F, are written unchanged.
                            writer.Character(b);
                            break;
                    }
                }

                writer.Character(')');
            }
        }

        internal static PdfString CreateFromBytes(byte[] value, PdfStringForm form)
        {
            // The input is cloned, so later changes to the caller's array do not reach this
            // string.
            var str = new PdfStringValue { data = (byte[])value.Clone() };
            str.SetForm(form);
            return str;
        }

        /// <summary>
        /// The only concrete type here. Instances come from the Create methods and CreateFromBytes.
        /// </summary>
        private sealed class PdfStringValue : PdfString { public PdfStringValue() : base() { } }

        /// <summary>
        /// Creates a PDF document string from passed <see cref="string"/>.
        /// </summary>
        /// <param name="value">The string to convert.</param>
        /// <returns></returns>
        public new static PdfString Create(string value)
        {
            // Characters above 0xFF go straight to UTF-16BE. PDFDoc is used only when it yields
            // one byte per character. An empty string therefore becomes an empty literal.
            if (value.ToCharArray().All(x => x <= 0xFF) == true)
            {
                var chars = PdfEncoding.PDFDoc.GetBytes(value);
                if (chars.Length == value.Length)
                {
                    var str = new PdfStringValue { data = chars };
                    str.SetForm(PdfStringForm.Literal);
                    return str;
                }
            }

            var result = new PdfStringValue { data = PdfEncoding.UTF16BE.GetBytes(value) };
            result.SetForm(PdfStringForm.Literal);
            return result;
        }

        public new static PdfString Create(string value, IPdfEncoding encoding, PdfStringForm form)
        {
            // The encoder's bytes are stored directly, in the form given.
            var str = new PdfStringValue { data = encoding.GetBytes(value) };
            str.SetForm(form);
            return str;
        }

        /// <summary>
        /// Creates a PDF document string from passed <see cref="DateTimeOffset"/>.
        /// </summary>
        /// <param name="value">The date and time to convert.</param>
        /// <returns></returns>
        public static PdfString Create(DateTimeOffset value)
        {
            // The invariant culture keeps the digits ASCII, and the layout matches the indices
            // read by ToDateTimeOffset. For example, offset "+05:30" becomes "+05'30'".
            string dateTime = value.ToString("yyyyMMddHHmmss", DateTimeFormatInfo.InvariantInfo);
            string timeZone = value.ToString("zzz", DateTimeFormatInfo.InvariantInfo);
            timeZone = timeZone.Replace(':', '\'') + '\'';
            return Create($"{dateTime}{timeZone}");
        }
    }
}

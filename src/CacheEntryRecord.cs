/*
 * Holds six 16-bit codes as one fixed record that can be written to a binary file stream or turned
 * into text. The constructor sets every code. WriteTo emits the codes in declaration order.
 * ToString joins their decimal forms with looked-up text between them.
 */
using System;
using System.IO;

internal sealed class CacheEntryRecord
{
    /// <summary>
    /// Six shorts at two bytes each make 12 bytes, the same as this value and the size WriteTo
    /// emits per record.
    /// </summary>
    public static readonly int DefaultCapacity = 12;

    public short FirstCode;

    public short SecondCode;

    public short ThirdCode;

    public short FourthCode;

    public short FifthCode;

    public short SixthCode;

    public CacheEntryRecord(short firstCode, short secondCode, short thirdCode, short fourthCode, short fifthCode, short sixthCode)
    {
        this.FirstCode = firstCode;
        this.SecondCode = secondCode;
        this.ThirdCode = thirdCode;
        this.FourthCode = fourthCode;
        this.FifthCode = fifthCode;
        this.SixthCode = sixthCode;
    }

    /// <summary>
    /// Each code goes through its own BinaryWriter as two little-endian bytes, in field order, so
    /// the stream advances 12 bytes in all; none of the writers is disposed, so the stream is left
    /// open.
    /// </summary>
    public void WriteTo(FileStream stream)
    {
        new BinaryWriter(stream).Write(FirstCode);
        new BinaryWriter(stream).Write(SecondCode);
        new BinaryWriter(stream).Write(ThirdCode);
        new BinaryWriter(stream).Write(FourthCode);
        new BinaryWriter(stream).Write(FifthCode);
        new BinaryWriter(stream).Write(SixthCode);
    }

    public override string ToString()
    {
        // The gaps after the first and second codes use one lookup key, the third gap another, and
        // the fourth and fifth gaps a third key.
        return System.Convert.ToString(FirstCode) + StringLookup.Z(-1718222091) + System.Convert.ToString(SecondCode) + StringLookup.Z(-1718222091) + System.Convert.ToString(ThirdCode) + StringLookup.Z(-1718199544) + System.Convert.ToString(FourthCode) + StringLookup.Z(-1718205926) + System.Convert.ToString(FifthCode) + StringLookup.Z(-1718205926) + System.Convert.ToString(SixthCode);
    }
}

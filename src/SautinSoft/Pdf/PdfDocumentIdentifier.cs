/*
 * Presents a PDF array of byte strings as two GUIDs, with index 0 as the creation identifier and
 * index 1 as the modification identifier. The getters fall back to Guid.Empty when an entry is
 * missing, is not a string, or is not 16 bytes long. Only the modification entry can be set.
 */
using System;
using System.Linq;
using SautinSoft.Pdf.Objects;

namespace SautinSoft.Pdf
{
    public sealed partial class PdfDocumentIdentifier : PdfObject
    {
        private readonly PdfArray identifierArray;

        private PdfDocumentIdentifier(PdfArray array)
        {
            this.identifierArray = array;

            // Makes this wrapper the array's owner, so FromArray returns this same instance for
            // the same array.
            this.identifierArray.SetOwner(this);
        }

        internal override PdfBasicCollection GetCollection() => this.identifierArray;

        public Guid Creation
        {
            get
            {
                try
                {
                    // The Guid constructor needs exactly 16 bytes, so a 20-byte entry throws here
                    // and yields Guid.Empty.
                    return new Guid(this.CreationBytes);
                }
                catch
                {
                    return Guid.Empty;
                }
            }
        }

        public byte[] CreationBytes
        {
            get => ObjectEnumerations.GetResolvedItem(this.identifierArray, 0, true, PdfBasicObjectType.String) is PdfString creation ? creation.ToArray() : Guid.Empty.ToByteArray();
        }

        public Guid Modification
        {
            get
            {
                try
                {
                    return new Guid(this.ModificationBytes);
                }
                catch
                {
                    return Guid.Empty;
                }
            }
            set
            {
                // Keeps the two identifiers distinct, and the modification identifier non-empty,
                // after any successful set.
                if (value.Equals(Guid.Empty) || value.Equals(this.Creation))
                {
                    throw new ArgumentException(StringLookup.Z(-1718246606));
                }
                // Pads a shorter array to two entries with the new value, so that index 1 exists
                // before it is overwritten below.
                while (this.GetCollection().Count < 2)
                {
                    this.identifierArray.Add(PdfString.CreateFromBytes(value.ToByteArray(), PdfStringForm.Hexadecimal));
                }
                this.identifierArray[1] = PdfString.CreateFromBytes(value.ToByteArray(), PdfStringForm.Hexadecimal);
            }
        }

        public byte[] ModificationBytes
        {
            get => ObjectEnumerations.GetResolvedItem(this.identifierArray, 1, true, PdfBasicObjectType.String) is PdfString modification ? modification.ToArray() : Guid.Empty.ToByteArray();
        }

        public override string ToString() => string.Format(StringLookup.Z(-1718246433), this.Creation.ToString(StringLookup.Z(-1718295120)), this.Modification.ToString(StringLookup.Z(-1718295120)));

        internal static PdfDocumentIdentifier FromArray(PdfArray array)
        {
            return array.GetOrCreate(() => new PdfDocumentIdentifier(array));
        }
    }
}

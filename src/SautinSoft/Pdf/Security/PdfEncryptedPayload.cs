using System;

using SautinSoft.Pdf.Objects;

namespace SautinSoft.Pdf.Security
{
    /// <summary>
    /// Represents a payload dictionary like a dictionary used to hold additional information of items being
    /// protected by cryptographic transform methods.
    /// </summary>
    public partial class PdfEncryptedPayload : PdfObject
    {
        private readonly PdfDictionary payloadDictionary;

        private PdfEncryptedPayload(PdfDictionary dictionary)
        {
            payloadDictionary = dictionary;
        }

        internal override PdfBasicCollection GetCollection()
        {
            return payloadDictionary;
        }

        /// <summary>
        /// Gets or sets the name of the special cryptographic filter used to secure the standard security handler
        /// data.
        /// </summary>
        public string CryptographicFilterName
        {
            get
            {
                // The filter name is stored as a PDF name under Subtype.
                var value = DictionaryChain.GetEntryResolved(payloadDictionary, PdfName.Subtype, true, new[] { PdfBasicObjectType.Name }) as PdfName;

                if (value == null)
                {
                    return null;
                }

                return value.ToText();
            }
            set
            {
                // The name is required: null or empty throws instead of removing the entry.
                if (string.IsNullOrEmpty(value))
                {
                    throw new ArgumentNullException(nameof(value));
                }

                payloadDictionary[PdfName.Subtype] = PdfName.Create(value);
            }
        }

        /// <summary>
        /// Gets or sets the version of the multiple copy PDF signing scheme.
        /// </summary>
        public string CryptographicFilterVersion
        {
            get
            {
                var value = DictionaryChain.GetEntryResolved(payloadDictionary, PdfName.Version, true, new[] { PdfBasicObjectType.Name }) as PdfName;

                if (value == null)
                {
                    return null;
                }

                return value.ToText();
            }
            set
            {
                // The version is optional: null or empty removes the entry.
                if (string.IsNullOrEmpty(value))
                {
                    payloadDictionary.Remove(PdfName.Version);
                    return;
                }

                payloadDictionary[PdfName.Version] = PdfName.Create(value);
            }
        }

        /// <summary>
        /// Returns a string that represents the payload.
        /// </summary>
        /// <returns>A string that represents the payload.</returns>
        public override string ToString()
        {
            // A missing value concatenates as empty, so a payload with no version prints its name
            // followed by a trailing space.
            return CryptographicFilterName + " " + CryptographicFilterVersion;
        }

        internal static PdfEncryptedPayload FromDictionary(PdfDictionary dictionary)
        {
            return PdfObjectExtensions.GetOrCreate(dictionary, () => new PdfEncryptedPayload(dictionary));
        }

        /// <summary>
        /// Only Type is set. CryptographicFilterName returns null until it is assigned.
        /// </summary>
        internal static PdfEncryptedPayload CreateDefault()
        {
            var dictionary = PdfDictionary.Create();

            dictionary[PdfName.Type] = PdfName.EncryptedPayload;

            return FromDictionary(dictionary);
        }
    }
}

/*
 * Wraps a PDF URI action and stores its URI entry as ASCII bytes in a literal PDF string. The
 * getter decodes the raw bytes of that entry as ASCII rather than using the string's own text
 * decoding.
 */
using System;
using SautinSoft.Pdf.Objects;
using SautinSoft.Pdf.Text;

namespace SautinSoft.Pdf.Actions
{
    public sealed class PdfOpenWebLinkAction : PdfAction
    {
        private PdfOpenWebLinkAction(PdfDictionary dictionary)
            : base(dictionary)
        {
        }

        public override PdfActionType ActionType => PdfActionType.OpenWebLink;

        public string Url
        {
            // When URI is absent, the bytes of PdfString.dcg are decoded in its place.
            get => PdfEncodingExtensions.GetString(PdfEncoding.ASCII,
                DictionaryChain.GetEntryOrDefault(PdfObjectExtensions.GetDictionary(this), PdfName.URI, PdfString.dcg).GetRawBytes());
            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    throw new ArgumentNullException(nameof(value));
                }

                // The value is converted to bytes with PdfEncoding.ASCII before storage, so what
                // is stored is whatever that encoding produces for the text.
                PdfObjectExtensions.GetDictionary(this)[PdfName.URI] = PdfString.CreateFromBytes(
                    PdfEncodingExtensions.GetBytes(PdfEncoding.ASCII, value), PdfStringForm.Literal);
            }
        }

        internal static PdfOpenWebLinkAction FromDictionary(PdfDictionary dictionary)
        {
            return PdfObjectExtensions.GetOrCreate(dictionary, () => new PdfOpenWebLinkAction(dictionary));
        }

        internal static PdfOpenWebLinkAction Create()
        {
            var dictionary = PdfDictionary.Create();
            // The same PdfName.URI serves both as the action subtype in S and as the key of the
            // address entry.
            dictionary[PdfName.S] = PdfName.URI;

            return FromDictionary(dictionary);
        }
    }
}

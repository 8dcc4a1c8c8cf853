/*
 * Wraps a PDF Launch action and maps its F entry to a file path string. When reading, F may be a
 * plain string or a file specification dictionary whose Name is used. Writing always builds a new
 * file specification dictionary.
 */
using System;
using SautinSoft.Pdf.Objects;

namespace SautinSoft.Pdf.Actions
{
    public sealed class PdfOpenFileAction : PdfAction
    {
        private PdfOpenFileAction(PdfDictionary dictionary)
            : base(dictionary)
        {
        }

        public override PdfActionType ActionType => PdfActionType.OpenFile;

        public string FilePath
        {
            get
            {
                // Only a string or a dictionary is accepted for F; anything else makes the getter
                // return null.
                var fileSpec = DictionaryChain.GetEntryResolved(PdfObjectExtensions.GetDictionary(this), PdfName.F, true,
                    new[] { PdfBasicObjectType.String, PdfBasicObjectType.Dictionary });

                if (fileSpec is PdfString text)
                {
                    return text.ToString();
                }
                else if (fileSpec is PdfDictionary dictionary)
                {
                    return PdfFileSpecification.FromDictionary(dictionary).Name;
                }

                return null;
            }
            set
            {
                // An empty string is rejected along with null, both as ArgumentNullException.
                if (string.IsNullOrEmpty(value))
                {
                    throw new ArgumentNullException(nameof(value));
                }

                var fileSpec = PdfFileSpecification.CreateEmpty();
                fileSpec.Name = value;
                // The specification is always written as a new indirect dictionary, so a previous
                // plain-string F is replaced by this form.
                PdfObjectExtensions.GetDictionary(this)[PdfName.F] = PdfObjectExtensions.GetDictionary(fileSpec).MakeIndirect(true);
            }
        }

        internal static PdfOpenFileAction FromDictionary(PdfDictionary dictionary)
        {
            return PdfObjectExtensions.GetOrCreate(dictionary, () => new PdfOpenFileAction(dictionary));
        }

        internal static PdfOpenFileAction Create()
        {
            var dictionary = PdfDictionary.Create();
            dictionary[PdfName.S] = PdfName.Launch;

            return FromDictionary(dictionary);
        }
    }
}

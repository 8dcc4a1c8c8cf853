using System;
using SautinSoft.Pdf.Actions;
using SautinSoft.Pdf.Objects;

namespace SautinSoft.Pdf.Forms
{
    /// <summary>
    /// Represents an action that sends data to a uniform resource locator (URL), using a submit-form submit-form action (SubmitForm action).
    /// </summary>
    /// <remarks>
    /// The <see cref="PdfSubmitFormAction"/> represents the submit-form submit-form action (SubmitForm action) [PDF 32000-1:2008, 12.7.5.2].
    /// </remarks>
    public class PdfSubmitFormAction : PdfAction
    {
        private readonly PdfFormActionSelectedFieldCollection _selectedFields;

        private PdfSubmitFormAction(PdfDictionary dictionary)
            : base(dictionary)
        {
            _selectedFields = new PdfFormActionSelectedFieldCollection(this);
        }

        /// <inheritdoc/>
        public override PdfActionType ActionType => PdfActionType.SubmitForm;

        /// <summary>
        /// Specifies param F of the SubmitForm action.
        /// </summary>
        public string Url
        {
            get
            {
                return DictionaryChain.GetEntryOrDefault(PdfObjectExtensions.GetDictionary(this), PdfName.F, PdfString.Empty).ToString();
            }
            set
            {
                // An empty URL is rejected. After CreateNew, F is still an empty string until a
                // URL is set.
                if (string.IsNullOrEmpty(value))
                {
                    throw new ArgumentNullException(StringLookup.GetString(-1718225782));
                }
                PdfObjectExtensions.GetDictionary(this)[PdfName.F] = PdfString.Create(value);
            }
        }

        /// <summary>
        /// Format of the results produced by the SubmitForm action, see <see cref="PdfFormDataFormat"/>.
        /// </summary>
        public PdfFormDataFormat ExportFormat
        {
            get
            {
                int value = DictionaryChain.GetEntryOrDefault(PdfObjectExtensions.GetDictionary(this), PdfName.Flags, PdfInteger.Zero2).Value;
                // The format bits are checked in order 0x100 (PDF), 0x20 (XFDF), 4 (HTML). If
                // several are set, the first match wins. With none set the format is FDF.
                if ((value & 0x100) != 0)
                {
                    return PdfFormDataFormat.PDF;
                }
                if ((value & 0x20) != 0)
                {
                    return PdfFormDataFormat.XFDF;
                }
                if ((value & 4) != 0)
                {
                    return PdfFormDataFormat.HTML;
                }
                return PdfFormDataFormat.FDF;
            }
            set
            {
                int value2 = DictionaryChain.GetEntryOrDefault(PdfObjectExtensions.GetDictionary(this), PdfName.Flags, PdfInteger.Zero2).Value;
                // Each case clears the other two format bits so only one remains, and leaves every
                // other flag untouched. -33, -5 and -257 are the complements of 0x20, 4 and 0x100.
                // Example: Flags 0x26 set to PDF gives 0x02, then 0x102.
                switch (value)
                {
                    case PdfFormDataFormat.PDF:
                        value2 &= -33;
                        value2 &= -5;
                        value2 |= 0x100;
                        break;
                    case PdfFormDataFormat.XFDF:
                        value2 &= -5;
                        value2 &= -257;
                        value2 |= 0x20;
                        break;
                    case PdfFormDataFormat.HTML:
                        value2 &= -33;
                        value2 &= -257;
                        value2 |= 4;
                        break;
                    default:
                        value2 &= -5;
                        value2 &= -33;
                        value2 &= -257;
                        break;
                }
                PdfObjectExtensions.GetDictionary(this)[PdfName.Flags] = PdfInteger.Create(value2);
            }
        }

        /// <summary>
        /// Indicates whether fields without a value are included in the submission.
        /// </summary>
        public bool IncludeEmptyFields
        {
            get
            {
                return (DictionaryChain.GetEntryOrDefault(PdfObjectExtensions.GetDictionary(this), PdfName.Flags, PdfInteger.Zero2).Value & 2) != 0;
            }
            set
            {
                int value2 = DictionaryChain.GetEntryOrDefault(PdfObjectExtensions.GetDictionary(this), PdfName.Flags, PdfInteger.Zero2).Value;
                // Only bit 2 changes. -3 is its complement, so the other flags are kept.
                PdfObjectExtensions.GetDictionary(this)[PdfName.Flags] = PdfInteger.Create((!value) ? (value2 & -3) : (value2 | 2));
            }
        }
        /// <summary>
        /// List of fields to include in the submission or exclude from the submission, depending on the action flags.
        /// </summary>
        public PdfFormActionSelectedFieldCollection SelectedFields => _selectedFields;

        internal static PdfSubmitFormAction FromDictionary(PdfDictionary dictionary)
        {
            return PdfObjectExtensions.GetOrCreate(dictionary, () => new PdfSubmitFormAction(dictionary));
        }

        internal static PdfSubmitFormAction CreateNew()
        {
            PdfDictionary pdfDictionary = PdfDictionary.Create();
            pdfDictionary[PdfName.S] = PdfName.SubmitForm;
            // F is present from creation as an empty string, so Url reads "" rather than a missing
            // entry.
            pdfDictionary[PdfName.F] = PdfString.Empty;
            return FromDictionary(pdfDictionary);
        }
    }
}

using SautinSoft.Pdf.Actions;
using SautinSoft.Pdf.Objects;
using System;
using System.Collections.Generic;
using static SautinSoft.Pdf.Objects.PdfObjectExtensions;

namespace SautinSoft.Pdf.Forms
{
    /// <summary>
    /// Actions referred by this interface instruct the viewer to import field names and values from a file into the form.
    /// Only values for those fields that already exist in the document are updated. 
    /// This type of action applies only when the trigger event is a mouse-up or a keystroke.
    /// </summary>
    public class PdfImportFormDataAction : PdfAction
    {
        /// <summary>
        /// Instances come only through FromDictionary.
        /// </summary>
        private PdfImportFormDataAction(PdfDictionary dictionary) : base(dictionary) { }

        /// <summary>Gets the type of the action.</summary>
        public override PdfActionType ActionType => PdfActionType.ImportFormData;

        /// <summary>Gets or sets a PDF file with form data, an FDF file, or an XFDF file containing Forms Data Format (FDF) data. This entry is required.</summary>
        public string FilePath
        {
            // F may be a plain string or a file specification dictionary, and the getter returns
            // the name in either case.
            get => DictionaryChain.GetEntryResolved(this.GetDictionary(), PdfName.F, true, PdfBasicObjectType.String, PdfBasicObjectType.Dictionary) is PdfBasicObject obj ? obj is PdfString s ? s.ToString() :
                PdfFileSpecification.FromDictionary((PdfDictionary)obj).Name : null;
            set
            {
                // F is required, so an empty path is rejected.
                if (string.IsNullOrEmpty(value)) throw new ArgumentNullException();
                var specification = PdfFileSpecification.CreateEmpty();
                specification.Name = value;
                // Always writes an indirect file specification, replacing any earlier string form.
                this.GetDictionary()[PdfName.F] = specification.GetDictionary().MakeIndirect(true);
            }
        }

        /// <summary>Gets the action that wraps the specified dictionary.</summary>
        internal static PdfImportFormDataAction FromDictionary(PdfDictionary dictionary) =>
            ((PdfBasicCollection)dictionary).GetOrCreate(() => new PdfImportFormDataAction(dictionary));

        internal static PdfImportFormDataAction CreateNew()
        {
            var dictionary = PdfDictionary.Create();
            dictionary[PdfName.S] = PdfName.ImportData;
            // F is present from creation because it is required, and FilePath should be set before
            // use.
            dictionary[PdfName.F] = PdfString.Empty;
            return FromDictionary(dictionary);
        }
    }
}

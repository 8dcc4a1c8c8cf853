/*
 * Wraps a PDF dictionary whose S entry is ResetForm as a reset-form action, and exposes the fields
 * it targets through a collection that receives this action; CreateForm builds a fresh dictionary
 * and hands it to FromDictionary.
 */
using SautinSoft.Pdf.Actions;
using SautinSoft.Pdf.Objects;

namespace SautinSoft.Pdf.Forms
{
	public partial class PdfResetFormAction : PdfAction
	{
		private readonly PdfFormActionSelectedFieldCollection selectedFieldCollection;

		public override PdfActionType ActionType => PdfActionType.ResetForm;
		public PdfFormActionSelectedFieldCollection SelectedFields => selectedFieldCollection;

		internal static PdfResetFormAction FromDictionary(PdfDictionary dictionary)
		{
			return dictionary.GetOrCreate(() => new PdfResetFormAction(dictionary));
		}

		private PdfResetFormAction(PdfDictionary dictionary) : base(dictionary)
		{
			selectedFieldCollection = new PdfFormActionSelectedFieldCollection(this);
		}

		internal static PdfResetFormAction CreateForm()
		{
			PdfDictionary pdfDictionary = PdfDictionary.Create();
			// Setting S before wrapping makes the new dictionary describe a reset-form action.
			pdfDictionary[PdfName.S] = PdfName.ResetForm;
			return FromDictionary(pdfDictionary);
		}
	}
}

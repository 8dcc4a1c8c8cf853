/*
 * Builds action wrappers from PDF action dictionaries: FromDictionary reads the S name and passes
 * the dictionary to the factory of the matching action type (go-to, URI, launch, submit, reset and
 * import form data, or JavaScript). Any other S name is handled by FallbackActionFactory.
 */
using System.Runtime.CompilerServices;
using SautinSoft.Pdf.Objects;

namespace SautinSoft.Pdf.Actions
{
    public abstract partial class PdfAction : PdfObject
    {
        public abstract PdfActionType ActionType { get; }

		private protected readonly PdfDictionary container;

		/// <summary>
		/// Registers this wrapper as the dictionary's owner. GetCollection returns that same
		/// dictionary, so changes to the action are written straight into it.
		/// </summary>
		private protected PdfAction(PdfDictionary dictionary)
		{
			this.container = dictionary;
			this.container.SetOwner(this);
		}

		[SpecialName]
		internal override PdfBasicCollection GetCollection()
		{
			return this.container;
		}

		internal static PdfAction FromDictionary(PdfDictionary dictionary)
		{
			PdfName actionType = (PdfName)DictionaryChain.GetEntryResolved(dictionary, PdfName.S, new PdfBasicObjectType[] { PdfBasicObjectType.Name });
			if (PdfName.GoTo.Equals(actionType))
			{
				return PdfGoToPageViewAction.FromDictionary(dictionary);
			}
			if (PdfName.URI.Equals(actionType))
			{
				return PdfOpenWebLinkAction.FromDictionary(dictionary);
			}
			if (PdfName.Launch.Equals(actionType))
			{
				return PdfOpenFileAction.FromDictionary(dictionary);
			}
			if (PdfName.SubmitForm.Equals(actionType))
			{
				return SautinSoft.Pdf.Forms.PdfSubmitFormAction.FromDictionary(dictionary);
			}
			if (PdfName.ResetForm.Equals(actionType))
			{
				return SautinSoft.Pdf.Forms.PdfResetFormAction.FromDictionary(dictionary);
			}
			if (PdfName.ImportData.Equals(actionType))
			{
				return SautinSoft.Pdf.Forms.PdfImportFormDataAction.FromDictionary(dictionary);
			}
			if (PdfName.JavaScript.Equals(actionType))
			{
				return PdfRunJavaScriptAction.FromDictionary(dictionary);
			}
			return FallbackActionFactory.FromDictionary(dictionary);
		}
	}
}

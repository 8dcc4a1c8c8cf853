/*
 * Enumerates action kinds; Unknown comes first, so it is the zero default value.
 */
namespace SautinSoft.Pdf.Actions
{
	public enum PdfActionType
	{
		Unknown,
		GoToPageView,
		OpenFile,
		ReadArticle,
		OpenWebLink,
		PlaySound,
		ShowHideField,
		ExecuteMenuItem,
		SubmitForm,
		ResetForm,
		ImportFormData,
		SetLayerVisibility,
		GoTo3DView,
		RunJavaScript,
		MultimediaOperation
	}
}

/*
 * Form field kinds from zero; Button is the default and Unknown is last.
 */
namespace SautinSoft.Pdf.Forms
{
	public enum PdfFieldType
	{
		Button,
		CheckBox,
		Dropdown,
		ListBox,
		RadioButton,
		Signature,
		Text,
		Unknown
	}
}

/*
 * File attachment icons; Unknown is zero and thus the default.
 */
namespace SautinSoft.Pdf.Annotations
{
	public enum PdfFileAttachmentIcon
	{
		Unknown,
		Graph,
		Paperclip,
		Attachment,
		Tag
	}
}

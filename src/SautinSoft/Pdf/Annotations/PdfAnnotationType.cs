/*
 * Enumerates annotation kinds with implicit values from zero; Unknown is zero, so
 * default(PdfAnnotationType) is Unknown.
 */
namespace SautinSoft.Pdf.Annotations
{
	public enum PdfAnnotationType
	{
		Unknown,
		Text,
		Link,
		FreeText,
		Line,
		Square,
		Circle,
		Polygon,
		PolyLine,
		Highlight,
		Underline,
		Squiggly,
		StrikeOut,
		Stamp,
		Caret,
		Ink,
		Popup,
		FileAttachment,
		Sound,
		Movie,
		Widget,
		Screen,
		PrinterMark,
		TrapNet,
		Watermark,
		ThreeD,
		Redact,
		Projection,
		RichMedia
	}
}

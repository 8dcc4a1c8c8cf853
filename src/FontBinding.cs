using System.Linq;
using SautinSoft.Pdf;
using SautinSoft.Pdf.Content;
using SautinSoft.Pdf.Actions;
using SautinSoft.Pdf.Annotations;
using SautinSoft.Pdf.Objects;

/// <summary>
/// A link annotation's area and target. An address (a web link or a file) is the hyperlink's
/// target; a destination inside the document gives '#' and the bookmark name of its page.
/// </summary>
internal sealed class FontBinding
{
	private readonly PdfQuad area;
	private readonly string address;
	private readonly string name;

	public FontBinding(PdfLinkAnnotation annotation, PdfQuad area)
	{
		this.area = area;
		PdfPage page = null;
		if (annotation.Destination != null)
		{
			page = annotation.Destination.Page;
		}
		foreach (PdfAction action in annotation.Actions)
		{
			if (address != null || page != null)
			{
				break;
			}
			if (action is PdfOpenWebLinkAction web)
			{
				address = web.Url;
			}
			else if (action is PdfOpenFileAction file)
			{
				address = file.FilePath;
			}
			else if (action is PdfGoToPageViewAction view)
			{
				page = view.Destination.Page;
			}
		}
		if (address == null && page != null)
		{
			// Pages are bookmarked by the same name that the converter gives each page.
			PdfIndirectObject indirect = page.GetDictionary().Indirect;
			if (indirect != null)
			{
				name = "#" + string.Format(StringLookup.Z(-1718461621), indirect.Id.ObjectNumber, indirect.Id.GenerationNumber);
			}
		}
		if (name == null)
		{
			// A target that cannot be resolved links to the start of the document.
			name = string.IsNullOrWhiteSpace(address) ? "#" : address;
		}
	}

	public PdfQuad Z() { return area; }

	/// <summary>The external address; for a link inside the document, '#' and the page's bookmark name.</summary>
	public string jxj() { return address ?? name; }

	/// <summary>The hyperlink target: the address, or '#' and a bookmark name.</summary>
	public string jxi() { return name; }
}

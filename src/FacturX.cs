using System;
using System.Xml;

/// <summary>
/// Reads what a Factur-X (cross industry invoice) XML document says about itself: its profile
/// and the invoice data that the PDF's information and metadata repeat.
/// </summary>
internal static class FacturX
{
	internal enum FacturXProfile
	{
		Minimum,
		BasicWL,
		Basic,
		EN16931,
		Extended
	}

	/// <summary>How the embedded XML relates to the PDF (its AFRelationship).</summary>
	internal enum FacturXRelation
	{
		Data,
		Source,
		Alternative
	}

	internal struct FacturXInfo
	{
		public FacturXProfile Profile;

		public FacturXRelation AssociatedFileRelationship;

		public string DocumentFileName;

		public string Title;

		public string Author;

		public string Subject;

		public string Keywords;
	}

	/// <summary>
	/// Parses the XML. The profile comes from the guideline parameter of the document context,
	/// or is defaultProfile when the XML names none; the invoice number becomes the title and the
	/// seller's name the author.
	/// </summary>
	/// <exception cref="XmlException">The text is not well-formed XML.</exception>
	internal static FacturXInfo Parse(string xml, FacturXProfile defaultProfile, string documentFileName, string keywords, FacturXRelation relation)
	{
		XmlDocument document = new XmlDocument();
		document.LoadXml(xml);
		FacturXInfo info = new FacturXInfo
		{
			Profile = defaultProfile,
			AssociatedFileRelationship = relation,
			DocumentFileName = documentFileName,
			Keywords = keywords
		};
		string guideline = FirstText(document, "GuidelineSpecifiedDocumentContextParameter", "ID");
		if (guideline != null)
		{
			guideline = guideline.ToLowerInvariant();
			if (guideline.Contains("minimum"))
			{
				info.Profile = FacturXProfile.Minimum;
			}
			else if (guideline.Contains("basicwl"))
			{
				info.Profile = FacturXProfile.BasicWL;
			}
			else if (guideline.Contains("extended"))
			{
				info.Profile = FacturXProfile.Extended;
			}
			else if (guideline.Contains("en16931") || guideline.Contains("comfort"))
			{
				info.Profile = FacturXProfile.EN16931;
			}
			else if (guideline.Contains("basic"))
			{
				info.Profile = FacturXProfile.Basic;
			}
		}
		info.Title = FirstText(document, "ExchangedDocument", "ID");
		info.Author = FirstText(document, "SellerTradeParty", "Name");
		return info;
	}

	/// <summary>The text of the first child named childName of the first element named parentName.</summary>
	private static string FirstText(XmlDocument document, string parentName, string childName)
	{
		XmlNodeList parents = document.GetElementsByTagName(parentName, "*");
		if (parents.Count == 0)
		{
			return null;
		}
		foreach (XmlNode child in parents[0].ChildNodes)
		{
			if (child.NodeType == XmlNodeType.Element && child.LocalName == childName)
			{
				string text = child.InnerText.Trim();
				return text.Length == 0 ? null : text;
			}
		}
		return null;
	}
}

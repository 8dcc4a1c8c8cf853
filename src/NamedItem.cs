/*
 * Named element whose caption and description are stored as keyed properties through FlagHelper on
 * its own property host. Display name and text changes are forwarded to inherited members.
 */
#pragma warning disable 1591

// ReSharper disable All

internal sealed class NamedItem : hw, jw, IDocumentScope, IElement, ContentNode, IContentHost, IElementContainer, IParentNode, IElementOwner, IElementTarget, IElementAccessor, ZC
{
	public NamedItem(ConfigSource config, string name = null)
		: base(config, DefaultArgs.Ch, name, ElementFlags.Named)
	{
	}

	public string Caption()
	{
		return FlagHelper.Z((IPropertyHost)this, CharsetKeyword.A);
	}

	public void Caption(string value)
	{
		FlagHelper.Z((IPropertyHost)this, CharsetKeyword.A, value, false);
	}

	public string Description()
	{
		return FlagHelper.Z((IPropertyHost)this, CharsetKeyword.Z);
	}

	public void Description(string value)
	{
		FlagHelper.Z((IPropertyHost)this, CharsetKeyword.Z, value, false);
	}

	public string GetDisplayName()
	{
		return c0Fgy();
	}

	public void ApplyText(string text)
	{
		((iR)this).c0Fgu(text);
	}

	/// <summary>
	/// Calls Z(true) on the property host only when FlagHelper.itt reports the CharsetKeyword.e
	/// property for this element, and otherwise does nothing.
	/// </summary>
	public override void RefreshLayout()
	{
		if (FlagHelper.itt((IPropertyHost)this, CharsetKeyword.e))
		{
			((IPropertyHost)this).Z(true);
		}
	}
}

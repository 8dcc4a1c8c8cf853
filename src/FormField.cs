/*
 * Models an embedded form field whose size and value data live in a FieldState made from the
 * document's DSFgZ(). Its text and flag properties are stored through FlagHelper under
 * CharsetKeyword keys. Width and Height fall back to the content size reported by that state. When
 * WRFgZ runs, the base step comes first and then the raw qA value is passed to LoadSource, which
 * stores a Context into the state.
 */
using System;
using String = System.String;

internal sealed class FormField : ContentItem, rd, IDocumentScope, IElement, ContentNode, IContentHost, IElementContainer, IParentNode, IElementOwner, IElementTarget, IElementAccessor, IFieldBinding, IFormField
{
    /// <summary>
    /// The constructor always assigns this field, yet the getters below still guard it with ?. and
    /// give null or 0 when it is missing.
    /// </summary>
    private readonly FieldState state;

    public FormField(ConfigSource document, String name = null) : base(document, DefaultArgs.g, name, ElementFlags.Embedded)
    {
        state = new FieldState(document.DSFgZ());
    }

    #region Implementing the rd interface

    public FieldValue2 State
    {
        get { return state?.O7FgZ(); }
    }

    public String Caption
    {
        get { return FlagHelper.u((IPropertyHost)this, CharsetKeyword.qA); }
        set { FlagHelper.Z((IPropertyHost)this, CharsetKeyword.qA, value, false); }
    }

    public String DefaultValue
    {
        get { return FlagHelper.Z((IPropertyHost)this, CharsetKeyword.x); }
        set { FlagHelper.Z((IPropertyHost)this, CharsetKeyword.x, value, false); }
    }

    public bool Checked
    {
        get { return FlagHelper.itv((IPropertyHost)this, CharsetKeyword.cA); }
        set { FlagHelper.Z((IPropertyHost)this, CharsetKeyword.cA, value); }
    }

    public String Placeholder
    {
        get { return FlagHelper.Z((IPropertyHost)this, CharsetKeyword.xA); }
        set { FlagHelper.Z((IPropertyHost)this, CharsetKeyword.xA, value, false); }
    }

    public int Width
    {
        // ContentWidth() is the fallback handed to StringHelper.Z along with the stored text, and
        // the setter stores the number in its ToString() form.
        get { return StringHelper.Z(FlagHelper.Z((IPropertyHost)this, CharsetKeyword.V), ContentWidth()); }
        set { FlagHelper.Z((IPropertyHost)this, CharsetKeyword.V, value.ToString(), false); }
    }

    public int Height
    {
        get
        {
            // This follows the same pattern as Width, with ContentHeight() as the fallback.
            return StringHelper.Z(FlagHelper.Z((IPropertyHost)this, CharsetKeyword.f),
                ContentHeight());
        }
        set { FlagHelper.Z((IPropertyHost)this, CharsetKeyword.f, value.ToString(), false); }
    }

    public int ContentWidth()
    {
        // Returns 0 when there is no state.
        return state?.Z() ?? 0;
    }

    public int ContentHeight()
    {
        return state?.u() ?? 0;
    }

    public IDocument ContentDocument
    {
        // Always null here, like Options below.
        get { return null; }
    }

    public FieldOptions Options
    {
        get { return null; }
    }

    #endregion
    protected override bool IsReadOnly()
    {
        return false;
    }

    internal override void WRFgZ()
    {
        base.WRFgZ();
        // The raw stored qA value is read after the base step and is used only to decide whether
        // LoadSource acts.
        LoadSource(FlagHelper.Z((IPropertyHost)this, CharsetKeyword.qA));
    }

    internal void LoadSource(string value)
    {
        // A null value leaves the state untouched. Otherwise the Context is built from Caption,
        // which reads qA through FlagHelper.u rather than using value directly.
        if (value != null)
        {
            Context entry = new Context(Caption);
            FlagHelper.Z((IPropertyHost)this, (O7)state, entry);
        }
    }
}

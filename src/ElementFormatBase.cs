/// <summary>
/// Base for element formats that store lock, hidden, flagged and expanded switches, five text
/// fields and a parent fixed at construction. The string setters turn null into an empty string, so
/// the getters never return null. GetValue and GetDisplayValue come from virtual hooks that return
/// null unless a subclass overrides them, and ToString shows the display value.
/// </summary>
internal abstract class ElementFormatBase
{
    private bool isLocked;
    private bool isHidden;
    private string title;
    private string description;
    private ItemOwner parent;

    /// <summary>
    /// All string fields start empty, so the non-null rule holds from construction on.
    /// </summary>
    internal ElementFormatBase(ItemOwner parent)
    {
        this.parent = parent;
        this.title = string.Empty;
        this.description = string.Empty;
        this.label = string.Empty;
        this.caption = string.Empty;
        this.note = string.Empty;
    }

    public bool IsLocked()
    {
        return isLocked;
    }

    public void IsLocked(bool value)
    {
        this.isLocked = value;
    }

    public bool IsHidden()
    {
        return isHidden;
    }

    public void IsHidden(bool value)
    {
        this.isHidden = value;
    }

    public string Title()
    {
        return this.title;
    }

    public void Title(string value)
    {
        // Null is stored as an empty string, and the other string setters do the same.
        this.title = (value == null) ? string.Empty : value;
    }

    public string Description()
    {
        return this.description;
    }

    public void Description(string value)
    {
        this.description = (value == null) ? string.Empty : value;
    }

    public ItemOwner GetParent()
    {
        return this.parent;
    }

    string label;
    bool isFlagged;
    bool isExpanded;
    string caption;
    string note;

    public string Label()
    {
        return this.label;
    }

    public void Label(string value)
    {
        this.label = (value == null) ? string.Empty : value;
    }

    public bool IsFlagged()
    {
        return this.isFlagged;
    }

    public void IsFlagged(bool value)
    {
        this.isFlagged = value;
    }

    public bool IsExpanded()
    {
        return this.isExpanded;
    }

    public void IsExpanded(bool value)
    {
        this.isExpanded = value;
    }

    public string Caption()
    {
        return this.caption;
    }

    public void Caption(string value)
    {
        this.caption = (value == null) ? string.Empty : value;
    }

    public string Note()
    {
        return this.note;
    }

    public void Note(string value)
    {
        this.note = (value == null) ? string.Empty : value;
    }

    protected virtual object ComputeValue()
    {
        return null;
    }

    public object GetValue()
    {
        return ComputeValue();
    }

    protected virtual object ComputeDisplayValue()
    {
        return null;
    }

    public object GetDisplayValue()
    {
        return ComputeDisplayValue();
    }

    /// <summary>
    /// Sealed, so subclasses change the text only through ComputeDisplayValue; a null display value
    /// gives an empty string.
    /// </summary>
    public sealed override string ToString()
    {
        object displayValue = GetDisplayValue();
        if (null != displayValue)
        {
            return displayValue.ToString();
        }
        return string.Empty;
    }

    /// <summary>
    /// Copies every setting except the parent through the setters, so null strings from the source
    /// become empty. The target keeps its own parent.
    /// </summary>
    internal virtual void CopyFrom(ElementFormatBase source)
    {
        this.IsLocked(source.IsLocked());
        this.IsHidden(source.IsHidden());
        this.Title(source.Title());
        this.Description(source.Description());
        this.Label(source.Label());
        this.IsFlagged(source.IsFlagged());
        this.IsExpanded(source.IsExpanded());
        this.Caption(source.Caption());
        this.Note(source.Note());
        this.IsExpanded(source.IsExpanded());
    }
}

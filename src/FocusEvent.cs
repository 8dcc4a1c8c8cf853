/// <summary>
/// Script-visible focus event that carries the node related to the focus change. The script
/// constructor and initFocusEvent both run InitUIEvent for the shared event fields and then store
/// the related target.
/// </summary>
[ScriptName("FocusEvent")]
internal sealed class FocusEvent : UIEvent
{
    private IContentHost relatedTarget;

    public FocusEvent()
    {
    }

    [ScriptConstructor]
    [ScriptOptional(1, true)]
    public FocusEvent(string type, bool bubbles = false, bool cancelable = false, FieldOptions view = null, int detail = 0, IContentHost relatedTarget = null)
    {
        this.InitFocusEvent(type, bubbles, cancelable, view, detail, relatedTarget);
    }

    [ScriptName("relatedTarget")]
    public IContentHost RelatedTarget
    {
        get { return this.relatedTarget; }
        // The setter is private, so after construction the target changes only through
        // InitFocusEvent; the parameterless constructor leaves it null.
        private set { this.relatedTarget = value; }
    }

    [ScriptName("initFocusEvent")]
    public void InitFocusEvent(string type, bool bubbles, bool cancelable, FieldOptions view, int detail, IContentHost relatedTarget)
    {
        this.InitUIEvent(type, bubbles, cancelable, view, detail);
        this.RelatedTarget = relatedTarget;
    }
}

/*
 * Stores four values (a Cc, a label, a target and a bc), each behind a getter/setter method pair
 * with no validation. The constructor resets all four through the setters to their defaults, so
 * label and target start as null.
 */
using System;

internal sealed class ElementSettings
{
    private Cc kind;
    private string label;
    private string target;
    private bc mode;
    /// <summary>
    /// Sets each value through its setter rather than relying on field defaults; the result is the
    /// same, since each value is default or null.
    /// </summary>
    internal ElementSettings()
    {
        Kind(default(Cc));
        Label((String)null);
        Target((String)null);
        Mode(default(bc));
    }
    public Cc Kind()
    {
        return kind;
    }
    public void Kind(Cc value)
    {
        kind = value;
    }
    public String Label()
    {
        return label;
    }
    public void Label(String value)
    {
        label = value;
    }
    public String Target()
    {
        return target;
    }
    public void Target(String value)
    {
        target = value;
    }
    public bc Mode()
    {
        return mode;
    }
    public void Mode(bc value)
    {
        mode = value;
    }
}

/*
 * Abstract node with a fixed name and value, set once at construction.
 */
using System.IO;

abstract class NamedWriter : vx, IWritableNode
{
    private readonly string name;

    private readonly string value;

    public abstract bool Accept(Context context);

    internal NamedWriter(string name, string value)
    {
        this.name = name;
        this.value = value;
    }

    public string GetName()
    {
        return name;
    }

    public string GetValue()
    {
        return value;
    }

    public void WriteTo(TextWriter writer, WriteContext context)
    {
        // Output is whatever StringHelper.hai returns for the name and the value after
        // StringHelper.b.
        writer.Write(StringHelper.hai(this.name, StringHelper.b(this.value)));
    }
}

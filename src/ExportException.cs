/*
 * An IOException subtype with parameterless and message constructors, so IOException handlers also
 * catch it.
 */
using System.IO;

internal sealed class ExportException : IOException
{
    public ExportException()
    {
    }

    public ExportException(string message) : base(message)
    {
    }
}

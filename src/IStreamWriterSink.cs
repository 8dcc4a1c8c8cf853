/*
 * Extends P3 with a Write method taking a StreamWriter.
 */
using System.IO;

internal interface IStreamWriterSink : P3
{
    void Write(StreamWriter writer);
}

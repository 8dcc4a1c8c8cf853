/*
 * Writes a DocumentModel to a stream according to FileSaveOptions.
 */
using System.IO;

internal interface IStreamEncoder
{
    void Encode(DocumentModel document, Stream stream, FileSaveOptions options);
}

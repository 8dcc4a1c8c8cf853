/*
 * Lazily parses a content stream into operations, yielding each one including the final operation
 * whose status is EndOfContent. A null transform falls back to Defaults.dzd, and resources reach
 * the parser only when given.
 */
using System.Collections.Generic;
using System.IO;
using SautinSoft.Pdf.Objects;

internal static class OperationEnumerators
{
    private const ParseStatus EndOfContent = (ParseStatus)5;

    internal static IEnumerable<ContentOperation> ReadOperations(Stream source, IStringTransform transform, PdfDictionary resources)
    {
        ContentParser parser = new ContentParser(source, transform ?? Defaults.dzd);
        ContentOperation operation;
        if (resources != null)
        {
            parser.Z(resources);
        }
        do
        {
            operation = parser.hlu();
            yield return operation;
        }
        while (operation.han() != EndOfContent);
    }
}

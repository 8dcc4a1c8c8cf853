using System;
using System.Collections.Generic;

/// <summary>
/// Maps file extensions to media (MIME) types for embedded files.
/// </summary>
internal static class m7
{
    /// <summary>
    /// The media type of data whose kind is not known.
    /// </summary>
    internal const string p = "application/octet-stream";

    private static readonly Dictionary<string, string> types = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
    {
        { ".pdf", "application/pdf" },
        { ".xml", "text/xml" },
        { ".txt", "text/plain" },
        { ".csv", "text/csv" },
        { ".htm", "text/html" },
        { ".html", "text/html" },
        { ".json", "application/json" },
        { ".rtf", "application/rtf" },
        { ".zip", "application/zip" },
        { ".doc", "application/msword" },
        { ".docx", "application/vnd.openxmlformats-officedocument.wordprocessingml.document" },
        { ".xls", "application/vnd.ms-excel" },
        { ".xlsx", "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet" },
        { ".ppt", "application/vnd.ms-powerpoint" },
        { ".pptx", "application/vnd.openxmlformats-officedocument.presentationml.presentation" },
        { ".odt", "application/vnd.oasis.opendocument.text" },
        { ".ods", "application/vnd.oasis.opendocument.spreadsheet" },
        { ".png", "image/png" },
        { ".jpg", "image/jpeg" },
        { ".jpeg", "image/jpeg" },
        { ".gif", "image/gif" },
        { ".bmp", "image/bmp" },
        { ".tif", "image/tiff" },
        { ".tiff", "image/tiff" },
        { ".svg", "image/svg+xml" },
        { ".mp3", "audio/mpeg" },
        { ".wav", "audio/wav" },
        { ".mp4", "video/mp4" },
    };

    /// <summary>
    /// Returns the media type for the extension (with its dot, in any case), or <see cref="p"/>
    /// when the extension is empty or not known.
    /// </summary>
    internal static string Z(string extension)
    {
        return !string.IsNullOrEmpty(extension) && types.TryGetValue(extension, out var type) ? type : p;
    }
}

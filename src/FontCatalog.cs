/*
 * Builds one process-wide, read-only list of font descriptors the first time GetFonts is called.
 * The list starts with every descriptor FontDescriptor3.Create yields for the platform's font
 * directories. If no scanned font reports the family serif, one bundled program is added. If none
 * reports arial, four bundled Libertine files are added. Each bundled font is flagged built-in.
 * The directory list itself is chosen once, when the type initializes: Unix paths first, then
 * macOS paths, and otherwise the Fonts folder under the windir variable.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using SautinSoft.Common;

internal static class FontCatalog
{
    /// <summary>
    /// The home-relative entries are resolved once, from the user profile folder at type
    /// initialization.
    /// </summary>
    static readonly string[] UnixFontPaths =
        new string[]
        {
            "/usr/share/fonts",
            "/usr/local/share/fonts",
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".fonts"),
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".local", "share", "fonts")
        };

    static readonly string[] MacFontPaths =
        new string[]
        {
            "/System/Library/Fonts",
            "/Library/Fonts",
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "Library", "Fonts")
        };

    /// <summary>
    /// ExecutionAndPublication makes concurrent first callers run the builder only once and share
    /// its list. An exception thrown while building is cached and rethrown on later calls.
    /// </summary>
    static readonly System.Lazy<IReadOnlyList<FontDescriptor3>> fonts =
        new System.Lazy<IReadOnlyList<FontDescriptor3>>(
            () =>
            {
                // A single path may yield several descriptors, and all of them are flattened into
                // one list in directory order.
                var tmp = new List<FontDescriptor3>(
                    from path in GetFontPaths()
                    from fnt in FontDescriptor3.Create(path, true)
                    select fnt);

                // Copy of the embedded standard font
                if (!tmp.Any(fnt =>
                    string.Equals(fnt.GetFamily(),
                        "serif", StringComparison.OrdinalIgnoreCase)))
                {
                    var font = FontDescriptor3.Create(
                        () => OpenBundled(
                            "pdf.LINVLIBM.ttf"),
                        (Uri)null, false);
                    // Flagged as built-in, unlike the scanned fonts. A resource that is not
                    // bundled gives no font.
                    AddBuiltIn(tmp, font);
                }

                // This check runs after the serif fallback, against the list that may already
                // contain that bundled font.
                if (!tmp.Any(fnt =>
                    string.Equals(fnt.GetFamily(),
                        "arial", StringComparison.OrdinalIgnoreCase)))
                {
                    var font = FontDescriptor3.Create(
                        () => OpenBundled("pdf.LINLibertine_R.ttf"), (Uri)null, false);
                    AddBuiltIn(tmp, font);
                    font = FontDescriptor3.Create(
                        () => OpenBundled("pdf.LINLibertine_RB.ttf"), (Uri)null, false);
                    AddBuiltIn(tmp, font);
                    font = FontDescriptor3.Create(
                        () => OpenBundled("pdf.LINLibertine_RBI.ttf"), (Uri)null, false);
                    AddBuiltIn(tmp, font);
                    font = FontDescriptor3.Create(
                        () => OpenBundled("pdf.LINLibertine_RI.ttf"), (Uri)null, false);
                    AddBuiltIn(tmp, font);
                }

                // Callers get a read-only wrapper, so they cannot add or remove fonts from the
                // shared list.
                return tmp.AsReadOnly();
            },
            System.Threading.LazyThreadSafetyMode.ExecutionAndPublication);

    /// <summary>
    /// A bundled font program, or null when the resource is not part of the build.
    /// </summary>
    static Stream OpenBundled(string name)
    {
        // Only FileNotFoundException is turned into null. Any other failure propagates out of the
        // lazy builder.
        try
        {
            return ResourceUtils.OpenStream(name);
        }
        catch (FileNotFoundException)
        {
            return null;
        }
    }

    /// <summary>
    /// Null descriptors are dropped. Each non-null one is marked built-in before being added, which
    /// separates bundled fonts from scanned ones.
    /// </summary>
    static void AddBuiltIn(List<FontDescriptor3> fonts, FontDescriptor3 font)
    {
        if (font == null)
            return;
        font.SetBuiltIn(true);
        fonts.Add(font);
    }

    public static IReadOnlyList<FontDescriptor3> GetFonts()
        => fonts.Value;

    public static bool IsUnix()
    {
        var os = Environment.OSVersion.Platform;
        // The same cast value is also accepted by IsMacOs. Because m_dirs tests IsUnix first, any
        // platform matching both checks gets the Unix list.
        return os is PlatformID.Unix or (PlatformID)128;
    }

    public static bool IsMacOs()
    {
        var os = Environment.OSVersion.Platform;
        return os is PlatformID.MacOSX or (PlatformID)128;
    }

    /// <summary>
    /// Static fields initialize in textual order, so UnixFontPaths and MacFontPaths are already set
    /// when this reads them. Moving m_dirs above them would capture null. The fonts field reads
    /// this value only at the first GetFonts call, after initialization has finished.
    /// </summary>
    static readonly IEnumerable<string> m_dirs
        = IsUnix()
        ? UnixFontPaths
        : IsMacOs()
        ? MacFontPaths
        : new[]
        {
            Path.Combine(
                Environment.GetEnvironmentVariable("windir"),
                "Fonts")
        };

    /// <summary>
    /// Returns the same cached sequence on every call.
    /// </summary>
    public static IEnumerable<string> GetFontPaths()
        => m_dirs;
}

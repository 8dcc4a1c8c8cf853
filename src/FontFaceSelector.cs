/*
 * Picks a font face from candidates by name and by closeness to a requested pitch, style, weight
 * and stretch. ExtractStyleAndWeight reduces a raw font name to a bare key plus any style and
 * weight its tokens carry. FindFaceByRequest and FindFaceByName keep only faces whose full or
 * family name equals the key, ignoring case and one looked-up substring. BestFaceMatch keeps the
 * winner of pairwise CompareFaces calls over that subset. When nothing matches and aliases are
 * allowed, family names from FontAliasResolver get a second pass.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SautinSoft.Pdf.Content;

internal static class FontFaceSelector
{
    /// <summary>
    /// The loop below cuts only the first suffix the cleaned name ends with, so array order decides
    /// which one goes when several fit.
    /// </summary>
    private static readonly string[] NameSuffixes = new string[]
    {
        StringLookup.Z(-1718454498),
        StringLookup.Z(-1718454486),
        StringLookup.Z(-1718454480),
        StringLookup.Z(-1718454466),
        StringLookup.Z(-1718454332),
        StringLookup.Z(-1718241318),
        StringLookup.Z(-1718454319),
        StringLookup.Z(-1718454312)
    };

    /// <summary>
    /// A null name gives an empty string, and both outputs stay null unless a token sets them, so
    /// callers can fall back to other values.
    /// </summary>
    internal static string ExtractStyleAndWeight(string name, out PdfFontStyle? style, out PdfFontWeight? weight)
    {
        style = null;
        weight = null;
        if (name == null)
        {
            return string.Empty;
        }
        int num;
        // Drops everything through the first '+', e.g. 'ABCDEF+Name' becomes 'Name'.
        if ((num = name.IndexOf('+')) >= 0)
        {
            name = name.Remove(0, num + 1);
        }
        // Each pass removes one case-insensitive occurrence of the first token in the chain that
        // is present, then restarts at the top. Repeated tokens are all stripped, and a later pass
        // overwrites a style or weight set earlier. Branches setting ExtraLight, SemiBold and
        // ExtraBold come before those setting Light and Bold. Each Remove count is its token's
        // length.
        for (;;)
        {
            if ((num = name.IndexOf(StringLookup.Z(-1718296867), StringComparison.OrdinalIgnoreCase)) >= 0)
            {
                // This token and the last one in the chain are removed without setting style or
                // weight.
                name = name.Remove(num, 7);
            }
            else if ((num = name.IndexOf(StringLookup.Z(-1718454297), StringComparison.OrdinalIgnoreCase)) >= 0)
            {
                name = name.Remove(num, 6);
                style = new PdfFontStyle?(PdfFontStyle.Italic);
            }
            else if ((num = name.IndexOf(StringLookup.Z(-1718454286), StringComparison.OrdinalIgnoreCase)) >= 0)
            {
                name = name.Remove(num, 7);
                style = new PdfFontStyle?(PdfFontStyle.Oblique);
            }
            else if ((num = name.IndexOf(StringLookup.Z(-1718454276), StringComparison.OrdinalIgnoreCase)) >= 0)
            {
                name = name.Remove(num, 4);
                weight = new PdfFontWeight?(PdfFontWeight.Thin);
            }
            else if ((num = name.IndexOf(StringLookup.Z(-1718454391), StringComparison.OrdinalIgnoreCase)) >= 0)
            {
                name = name.Remove(num, 10);
                weight = new PdfFontWeight?(PdfFontWeight.ExtraLight);
            }
            else if ((num = name.IndexOf(StringLookup.Z(-1718468395), StringComparison.OrdinalIgnoreCase)) >= 0)
            {
                name = name.Remove(num, 5);
                weight = new PdfFontWeight?(PdfFontWeight.Light);
            }
            else if ((num = name.IndexOf(StringLookup.Z(-1718234789), StringComparison.OrdinalIgnoreCase)) >= 0)
            {
                name = name.Remove(num, 6);
                weight = new PdfFontWeight?(PdfFontWeight.Medium);
            }
            else if ((num = name.IndexOf(StringLookup.Z(-1718454376), StringComparison.OrdinalIgnoreCase)) >= 0)
            {
                name = name.Remove(num, 8);
                weight = new PdfFontWeight?(PdfFontWeight.SemiBold);
            }
            else if ((num = name.IndexOf(StringLookup.Z(-1718454359), StringComparison.OrdinalIgnoreCase)) >= 0)
            {
                name = name.Remove(num, 9);
                weight = new PdfFontWeight?(PdfFontWeight.ExtraBold);
            }
            else if ((num = name.IndexOf(StringLookup.Z(-1718234802), StringComparison.OrdinalIgnoreCase)) >= 0)
            {
                name = name.Remove(num, 4);
                weight = new PdfFontWeight?(PdfFontWeight.Bold);
            }
            else if ((num = name.IndexOf(StringLookup.Z(-1718232292), StringComparison.OrdinalIgnoreCase)) >= 0)
            {
                name = name.Remove(num, 5);
                weight = new PdfFontWeight?(PdfFontWeight.Black);
            }
            else if ((num = name.IndexOf(StringLookup.Z(-1718286175), StringComparison.OrdinalIgnoreCase)) >= 0)
            {
                name = name.Remove(num, 6);
            }
            else
            {
                break;
            }
        }
        // Every separator, punctuation and whitespace char is then dropped, e.g. 'My Font-X'
        // becomes 'MyFontX'.
        name = new string(((IEnumerable<char>)name.ToCharArray()).Where(
            (char c) => !char.IsSeparator(c) && !char.IsPunctuation(c) && !char.IsWhiteSpace(c)
        ).ToArray());
        foreach (string text in FontFaceSelector.NameSuffixes)
        {
            // Unlike the token search, this match is case-sensitive.
            if (name.EndsWith(text))
            {
                name = name.Substring(0, name.LastIndexOf(text));
                break;
            }
        }
        return name.Trim();
    }

    /// <summary>
    /// Positive means first fits better, negative means second does, zero is a tie. Pitch, then
    /// style band, weight band and stretch band each give 0/1 scores, stopping at the first
    /// difference. Only a full tie moves on to absolute enum distances, compared in the same order.
    /// </summary>
    private static int CompareFaces(bool? fixedPitch, PdfFontStyle style, PdfFontWeight weight, PdfFontStretch stretch, FontInfo first, FontInfo second)
    {
        int num = 0;
        int num2 = 0;
        // With no pitch preference both scores stay 0, so pitch never decides.
        if (fixedPitch != null)
        {
            num = ((fixedPitch.Value == first.IsFixedPitch()) ? 1 : 0);
            num2 = ((fixedPitch.Value == second.IsFixedPitch()) ? 1 : 0);
        }
        if (num == num2)
        {
            // Any requested style above Normal accepts any face style above Normal at this step,
            // so only the distance pass can tell such styles apart.
            if (style > PdfFontStyle.Normal)
            {
                num = ((first.GetStyle() > PdfFontStyle.Normal) ? 1 : 0);
                num2 = ((second.GetStyle() > PdfFontStyle.Normal) ? 1 : 0);
            }
            else
            {
                num = ((first.GetStyle() == PdfFontStyle.Normal) ? 1 : 0);
                num2 = ((second.GetStyle() == PdfFontStyle.Normal) ? 1 : 0);
            }
            if (num == num2)
            {
                // Weights fall into three bands: below Normal, Normal through Medium, and above
                // Medium. A face scores 1 when it sits in the requested band.
                if (weight < PdfFontWeight.Normal)
                {
                    num = ((first.GetWeight() < PdfFontWeight.Normal) ? 1 : 0);
                    num2 = ((second.GetWeight() < PdfFontWeight.Normal) ? 1 : 0);
                }
                else if (weight > PdfFontWeight.Medium)
                {
                    num = ((first.GetWeight() > PdfFontWeight.Medium) ? 1 : 0);
                    num2 = ((second.GetWeight() > PdfFontWeight.Medium) ? 1 : 0);
                }
                else
                {
                    num = ((first.GetWeight() >= PdfFontWeight.Normal && first.GetWeight() <= PdfFontWeight.Medium) ? 1 : 0);
                    num2 = ((second.GetWeight() >= PdfFontWeight.Normal && second.GetWeight() <= PdfFontWeight.Medium) ? 1 : 0);
                }
                if (num == num2)
                {
                    // Stretch also has three bands: below Normal, above Normal, or exactly Normal.
                    if (stretch < PdfFontStretch.Normal)
                    {
                        num = ((first.GetStretch() < PdfFontStretch.Normal) ? 1 : 0);
                        num2 = ((second.GetStretch() < PdfFontStretch.Normal) ? 1 : 0);
                    }
                    else if (stretch > PdfFontStretch.Normal)
                    {
                        num = ((first.GetStretch() > PdfFontStretch.Normal) ? 1 : 0);
                        num2 = ((second.GetStretch() > PdfFontStretch.Normal) ? 1 : 0);
                    }
                    else
                    {
                        num = ((first.GetStretch() == PdfFontStretch.Normal) ? 1 : 0);
                        num2 = ((second.GetStretch() == PdfFontStretch.Normal) ? 1 : 0);
                    }
                }
            }
        }
        if (num < num2)
        {
            return -1;
        }
        if (num > num2)
        {
            return 1;
        }
        // The distance uses the enums' numeric values, so their numbering decides closeness. The
        // smaller distance wins, which is why first gets 1 here.
        num = Math.Abs((int)style - (int)first.GetStyle());
        num2 = Math.Abs((int)style - (int)second.GetStyle());
        if (num < num2)
        {
            return 1;
        }
        if (num > num2)
        {
            return -1;
        }
        num = Math.Abs((int)weight - (int)first.GetWeight());
        num2 = Math.Abs((int)weight - (int)second.GetWeight());
        if (num < num2)
        {
            return 1;
        }
        if (num > num2)
        {
            return -1;
        }
        num = Math.Abs((int)stretch - (int)first.GetStretch());
        num2 = Math.Abs((int)stretch - (int)second.GetStretch());
        if (num < num2)
        {
            return 1;
        }
        if (num > num2)
        {
            return -1;
        }
        return 0;
    }

    /// <summary>
    /// The best face so far is replaced only when CompareFaces rates the next one strictly better,
    /// so on a tie the earliest item wins. An empty sequence gives null.
    /// </summary>
    internal static FontInfo BestFaceMatch(this IEnumerable<FontInfo> fonts, bool? fixedPitch, PdfFontStyle style, PdfFontWeight weight, PdfFontStretch stretch)
    {
        IEnumerator<FontInfo> enumerator;
        if ((enumerator = fonts.GetEnumerator()).MoveNext())
        {
            FontInfo best = enumerator.Current;
            while (enumerator.MoveNext())
            {
                if (FontFaceSelector.CompareFaces(fixedPitch, style, weight, stretch, best, enumerator.Current) < 0)
                {
                    best = enumerator.Current;
                }
            }
            return best;
        }
        return null;
    }

    /// <summary>
    /// Same scan, comparing the values each face's Z() returns.
    /// </summary>
    internal static PdfFontFace BestFaceMatch(this IEnumerable<PdfFontFace> faces, bool? fixedPitch, PdfFontStyle style, PdfFontWeight weight, PdfFontStretch stretch)
    {
        IEnumerator<PdfFontFace> enumerator;
        if ((enumerator = faces.GetEnumerator()).MoveNext())
        {
            PdfFontFace pdfFontFace = enumerator.Current;
            while (enumerator.MoveNext())
            {
                if (FontFaceSelector.CompareFaces(fixedPitch, style, weight, stretch, pdfFontFace.Z(), enumerator.Current.Z()) < 0)
                {
                    pdfFontFace = enumerator.Current;
                }
            }
            return pdfFontFace;
        }
        return null;
    }

    /// <summary>
    /// faceName must not be null, because Replace is called on it. The alias pass runs only when
    /// the name pass finds nothing, useAliases is true and FontAliasResolver.Z yields aliases. That
    /// pass matches family names only. Null is returned when neither pass finds a face.
    /// </summary>
    internal static PdfFontFace FindFaceByName(this IEnumerable<PdfFontFace> faces, string faceName, bool? fixedPitch, PdfFontStyle style, PdfFontWeight weight, PdfFontStretch stretch, bool useAliases)
    {
        string target = faceName.Replace(StringLookup.Z(-1718199544), string.Empty);
        PdfFontFace face = FontFaceSelector.BestFaceMatch(faces.Where(f => FontFaceSelector.MatchesFaceOrFamily(f, target)), fixedPitch, style, weight, stretch);
        if (face != null)
        {
            return face;
        }
        string[] aliases;
        if (useAliases && FontAliasResolver.Z(target, out aliases))
        {
            string[] families = aliases.Select(alias => alias.Replace(StringLookup.Z(-1718199544), string.Empty)).ToArray();
            face = FontFaceSelector.BestFaceMatch(faces.Where(f => FontFaceSelector.MatchesFamilyList(f, families)), fixedPitch, style, weight, stretch);
        }
        return face;
    }

    /// <summary>
    /// Style and weight parsed from the font name override the descriptor's own values. Pitch is
    /// always passed as non-null, so it is always the first criterion.
    /// </summary>
    internal static PdfFontFace FindFaceByRequest(this IEnumerable<PdfFontFace> faces, FontDescriptor2 descriptor, bool useAliases)
    {
        PdfFontStyle? style;
        PdfFontWeight? weight;
        string target = FontFaceSelector.ExtractStyleAndWeight(descriptor.GetFontName(), out style, out weight);
        string family = descriptor.GetFontFamily();
        if (!string.IsNullOrEmpty(family))
        {
            // A non-empty family replaces the parsed name as the match key, but style and weight
            // parsed from the name still apply.
            target = family.Replace(StringLookup.Z(-1718199544), string.Empty);
        }
        PdfFontFace face = FontFaceSelector.BestFaceMatch(faces.Where(f => FontFaceSelector.MatchesFaceOrFamily(f, target)), new bool?(descriptor.IsFixedPitch()), style.GetValueOrDefault(descriptor.GetFontStyle()), weight.GetValueOrDefault(descriptor.GetFontWeight()), descriptor.GetFontStretch());
        if (face != null)
        {
            return face;
        }
        string[] aliases;
        // Aliases are looked up for the current key, which is the family when one was given.
        if (useAliases && FontAliasResolver.Z(target, out aliases))
        {
            string[] families = aliases.Select(alias => alias.Replace(StringLookup.Z(-1718199544), string.Empty)).ToArray();
            face = FontFaceSelector.BestFaceMatch(faces.Where(f => FontFaceSelector.MatchesFamilyList(f, families)), new bool?(descriptor.IsFixedPitch()), style.GetValueOrDefault(descriptor.GetFontStyle()), weight.GetValueOrDefault(descriptor.GetFontWeight()), descriptor.GetFontStretch());
        }
        return face;
    }

    /// <summary>
    /// A face matches on either its full name or its family name.
    /// </summary>
    private static bool MatchesFaceOrFamily(PdfFontFace face, string name)
    {
        return name.Equals(face.Z().GetFullName().Replace(StringLookup.Z(-1718199544), string.Empty), StringComparison.InvariantCultureIgnoreCase) || name.Equals(face.Family.Name.Replace(StringLookup.Z(-1718199544), string.Empty), StringComparison.InvariantCultureIgnoreCase);
    }

    private static bool MatchesFamilyList(PdfFontFace face, string[] families)
    {
        string familyName = face.Family.Name.Replace(StringLookup.Z(-1718199544), string.Empty);
        return families.Any(family => familyName.Equals(family, StringComparison.InvariantCultureIgnoreCase));
    }
}

/*
 * Parses a srcset string into URL and descriptor candidates and yields only their URLs.
 */
using System;
using System.Collections;
using System.Collections.Generic;

internal sealed partial class SrcSetParser
{
    internal static IEnumerable<string> GetUrls(string srcSet)
    {
        // Null or empty input yields no URLs instead of failing.
        if (string.IsNullOrEmpty(srcSet))
        {
            yield break;
        }
        foreach (SrcSetCandidate candidate in ParseSrcSet(srcSet))
        {
            yield return candidate.GetUrl();
        }
    }

    private static IEnumerable<SrcSetCandidate> ParseSrcSet(string srcSet)
    {
        string[] parts = StringHelper.hag(srcSet.Trim());
        for (int index = 0; index < parts.Length; index++)
        {
            string url = parts[index];
            string descriptor = null;
            // Empty pieces are skipped.
            if (url.Length == 0)
            {
                continue;
            }
            // A trailing comma closes the candidate at its URL, giving an empty descriptor rather
            // than null.
            if (url[url.Length - 1] == ',')
            {
                url = url.Remove(url.Length - 1);
                descriptor = string.Empty;
            }
            else
            {
                // Otherwise the next piece is the descriptor; when none remain it stays null.
                index++;
                if (index < parts.Length)
                {
                    descriptor = parts[index];
                    int comma = descriptor.IndexOf(',');
                    // Text after a comma belongs to the next candidate, so it is written back into
                    // this slot and index steps back. Given pieces "a.png" and "2x,b.png", this
                    // yields a.png with 2x, then b.png with null.
                    if (comma != -1)
                    {
                        parts[index] = descriptor.Substring(comma + 1);
                        descriptor = descriptor.Substring(0, comma);
                        index--;
                    }
                }
            }
            SrcSetCandidate candidate = new SrcSetCandidate();
            candidate.SetUrl(url);
            candidate.SetDescriptor(descriptor);
            yield return candidate;
        }
    }
}

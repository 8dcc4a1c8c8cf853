/*
 * Splits candidate strings into a URL part and a descriptor part with a regex, and reads a number
 * from descriptor tokens that end in x, vw or vh. ParseSrcSet and EnumerateUrls pass the input
 * string to nested enumerator objects constructed with -2.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
#pragma warning disable 1591

sealed partial class SrcSetParser {
    public SrcSetParser() {
    }

    private static readonly string DefaultDescriptor = StringLookup.Z(-1718181806);
    private static readonly System.Text.RegularExpressions.Regex DescriptorPattern = CreateDescriptorPattern();

    /// <summary>
    /// Tries ECMAScript with CultureInvariant first, and builds the regex again without
    /// CultureInvariant if that construction throws.
    /// </summary>
    private static System.Text.RegularExpressions.Regex CreateDescriptorPattern() {
        string pattern = StringLookup.Z(-1718181794);
        try {
            return new System.Text.RegularExpressions.Regex(pattern, RegexOptions.ECMAScript | RegexOptions.CultureInvariant);
        } catch {
            return new System.Text.RegularExpressions.Regex(pattern, RegexOptions.ECMAScript);
        }
    }

    public static System.Collections.Generic.IEnumerable<SrcSetParser.SrcSetCandidate> ParseSrcSet(string srcSet) {
        return new SrcSetParser.FieldEnumerator(-2){U = srcSet};
    }

    /// <summary>
    /// Regex group 1 becomes the URL and group 2 the descriptor. A failed match, or a group that
    /// took no part in the match, gives an empty string, never null.
    /// </summary>
    private static SrcSetParser.SrcSetParts SplitCandidate(string candidate) {
        System.Text.RegularExpressions.Match match = DescriptorPattern.Match(candidate);
        SrcSetParser.SrcSetParts parts = new SrcSetParser.SrcSetParts();
        parts.SetUrl(match.Success && match.Groups[1].Success ? match.Groups[1].Value : string.Empty);
        parts.SetDescriptor(match.Success && match.Groups[2].Success ? match.Groups[2].Value : string.Empty);
        return parts;
    }

    /// <summary>
    /// Scans the space-separated tokens from last to first, so the leftmost matching token sets the
    /// result; with no matching token the result stays 1. A token such as 300w, with no v before
    /// the w, sets nothing.
    /// </summary>
    private double ComputeDensity(string descriptor, string sizes) {
        string part;
        int index;
        double density;
        char last;
        string[] parts;
        string sizesSpec = sizes ?? DefaultDescriptor;
        string trimmed = descriptor.Trim();
        double defaultDensity = this.ParseDefaultDensity(sizesSpec);
        density = 1d;
        parts = trimmed.Split(new char[] {
            ' '
        });
        for (index = parts.Length - 1; index >= 0; index--) {
            part = parts[index];
            // Empty tokens, produced by repeated spaces, get '\0' and match no case.
            last = part.Length > 0 ? part[part.Length - 1] : '\0';
            if (last == 'h' || last == 'w') {
                // Only tokens of three or more characters that end in vw or vh take this branch;
                // continue keeps them from also reaching the x check.
                if (part.Length > 2 && part[part.Length - 2] == 'v') {
                    density = StringHelper.Z(part.Substring(0, part.Length - 2), 0) / defaultDensity;
                    continue;
                }
            }
            if (last == 'x' && part.Length > 0) {
                density = StringHelper.Z(part.Substring(0, part.Length - 1), 1d);
            }
        }
        return density;
    }

    private double ZeroDensity(string descriptor) {
        return 0d;
    }

    private double ParseDefaultDensity(string sizes) {
        string[] candidates = sizes.Trim().Split(new char[] {
            ','
        });
        int index = 0;
        while (index < candidates.Length) {
            string candidate = candidates[index];
            SrcSetParser.SrcSetParts parts = SplitCandidate(candidate);
            parts.GetDescriptor();
            parts.GetUrl();
            index++;
        }
        return ZeroDensity(DefaultDescriptor);
    }

    public System.Collections.Generic.IEnumerable<string> EnumerateUrls(string srcSet, string sizes) {
        return new SrcSetParser.NameEnumerator(-2){U = srcSet};
    }

    /// <summary>
    /// Mutable URL and descriptor pair; both fields stay null until they are set.
    /// </summary>
    internal sealed class SrcSetCandidate {
        public SrcSetCandidate() {
        }
        private string url;
        private string descriptor;
        public string GetUrl() {
            return this.url;
        }
        public void SetUrl(string value) {
            this.url = value;
        }
        public string GetDescriptor() {
            return this.descriptor;
        }
        public void SetDescriptor(string value) {
            this.descriptor = value;
        }
    }

    /// <summary>
    /// Private counterpart of SrcSetCandidate, filled by SplitCandidate, which always passes
    /// strings, never null.
    /// </summary>
    private sealed class SrcSetParts {
        public SrcSetParts() {
        }
        private string url;
        private string descriptor;
        public string GetUrl() {
            return this.url;
        }
        public void SetUrl(string value) {
            this.url = value;
        }
        public string GetDescriptor() {
            return this.descriptor;
        }
        public void SetDescriptor(string value) {
            this.descriptor = value;
        }
    }
}

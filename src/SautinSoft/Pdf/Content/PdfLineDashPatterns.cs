/*
 * Supplies ready-made stroke dash patterns, all with phase zero, so callers can reuse common line
 * styles without building arrays themselves.
 */
#region Using Directives

using System;


#endregion

namespace SautinSoft.Pdf.Content
{
    public static class PdfLineDashPatterns
    {
        /// <summary>
        /// The empty array is accepted only because the phase is zero; this pattern reports itself
        /// as solid.
        /// </summary>
        public static readonly PdfLineDashPattern Solid = new PdfLineDashPattern(0, Array.Empty<double>());
        public static readonly PdfLineDashPattern Dash = new PdfLineDashPattern(0, 4, 4);
        public static readonly PdfLineDashPattern DashSmallGap = new PdfLineDashPattern(0, 4, 1);
        public static readonly PdfLineDashPattern DashDot = new PdfLineDashPattern(0, 4, 3, 1, 3);
        public static readonly PdfLineDashPattern DashDotDot = new PdfLineDashPattern(0, 4, 3, 1, 3, 1, 3);
        public static readonly PdfLineDashPattern Dot = new PdfLineDashPattern(0, 1);
    }
}

/*
 * Exposes the fill, stroke, clip and text formats of one visual element and lets a whole format be
 * copied over from another element. The getters return the four format objects built once in the
 * constructor. Each setter first reads state from the source format, and adopts any color or dash
 * array into this element's document. It then passes ApplyFormat a callback that writes those
 * values onto the target element's properties.
 */
using System;

using SautinSoft.Pdf.Objects;

namespace SautinSoft.Pdf.Content
{
    /// <summary>
    /// Represents an element that provides the graphics state of the content itself.
    /// </summary>
    public sealed class PdfContentFormat
    {
        /// <summary>
        /// Gets the filling style of the element.
        /// </summary>
        public PdfFillFormat Fill
        {
            get { return fill; }
            set
            {
                var source = value.Z().Z();

                // The color is adopted into this element's document once, outside the callback;
                // when the source has no color, the target receives null.
                var brush = source.y.HasValue
                    ? PdfObjectExtensions2.AdoptColor(source.y.Value, GetElement().GetDocument())
                    : (PdfColor?)null;

                GetElement().ApplyFormat(new Action<PdfVisualContentElement, ContentScope>((element, properties) =>
                {
                    properties.u.K = source.u.K;
                    properties.y = brush;
                    properties.m = source.m;

                    // Text elements also keep the fill flag in their text format, so it is
                    // mirrored there as well as in the properties.
                    if (element is PdfTextContent)
                        element.Format.Text.IsFilled = source.m.Value;

                    properties.O = source.O;
                }), true);
            }
        }

        /// <summary>
        /// Gets the stroking style of the element.
        /// </summary>
        public PdfStrokeFormat Stroke
        {
            get { return stroke; }
            set
            {
                var source = value.GetElement().Z();

                // A dash array, when present, is adopted as a container into this element's
                // document; a missing one stays null.
                var dashPattern = source.u.cla == null
                    ? null
                    : (PdfArray)PdfObjectExtensions2.AdoptContainer(source.u.cla, GetElement().GetDocument());
                var brush = source.C.HasValue
                    ? PdfObjectExtensions2.AdoptColor(source.C.Value, GetElement().GetDocument())
                    : (PdfColor?)null;

                // Every stroke value is copied, including a null brush or dash array, so the
                // target keeps none of its own stroke settings.
                GetElement().ApplyFormat(new Action<PdfVisualContentElement, ContentScope>((element, properties) =>
                {
                    properties.u.ckw = source.u.ckw;
                    properties.u.ckx = source.u.ckx;
                    properties.u.cky = source.u.cky;
                    properties.u.ckz = source.u.ckz;
                    properties.u.cla = dashPattern;
                    properties.u.clp = source.u.clp;
                    properties.u.G = source.u.G;
                    properties.C = brush;

                    properties.k = source.k;

                    // As with fill, text elements mirror the stroke flag into their text format.
                    if (element is PdfTextContent)
                        element.Format.Text.IsStroked = source.k.Value;
                }), true);
            }
        }

        /// <summary>
        /// Gets the clipping style of the element.
        /// </summary>
        public PdfClipFormat Clip
        {
            get { return clip; }
            set
            {
                var source = value.GetElement().Z();

                GetElement().ApplyFormat(new Action<PdfVisualContentElement, ContentScope>((element, properties) =>
                {
                    properties.p = source.p;

                    // The clip flag is mirrored into the text format for text elements, just as
                    // fill and stroke are.
                    if (element is PdfTextContent)
                        element.Format.Text.IsClipped = source.p.Value;

                    properties.O = source.O;
                }), true);
            }
        }

        /// <summary>
        /// Gets the text style of the element.
        /// </summary>
        public PdfTextFormat Text
        {
            get { return text; }
            set
            {
                var source = value.Z().Z();

                // Only the text-related properties are written here; fill, stroke and clip values
                // on the target stay as they were.
                GetElement().ApplyFormat(new Action<PdfVisualContentElement, ContentScope>((element, properties) =>
                {
                    properties.u.J = source.u.J;
                    properties.U = source.U;
                    properties.b = source.b;
                    properties.D = source.D;
                    properties.t = source.t;
                    properties.M = source.M;
                    properties.e = source.e;
                }), true);
            }
        }

        private readonly PdfVisualContentElement element;
        private readonly PdfFillFormat fill;
        private readonly PdfStrokeFormat stroke;
        private readonly PdfClipFormat clip;
        private readonly PdfTextFormat text;

        /// <summary>
        /// All four sub-formats are built on the same element, so editing any of them changes the
        /// one element that GetElement returns.
        /// </summary>
        internal PdfContentFormat(PdfVisualContentElement element)
        {
            this.fill = new PdfFillFormat(element);
            this.stroke = new PdfStrokeFormat(element);
            this.clip = new PdfClipFormat(element);
            this.text = new PdfTextFormat(element);
            this.element = element;
        }
        internal PdfVisualContentElement GetElement()
        {
            return element;
        }
    }
}

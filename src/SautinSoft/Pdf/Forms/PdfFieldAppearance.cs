/*
 * Reads and writes the appearance settings kept in a form field's annotation dictionary: the
 * rotation and the border and background colours under the MK entry, plus the default appearance
 * string DA with its font and colour. GetAppearanceDictionary is the shared way in. Readers pass
 * false, so nothing is created. Setters pass true only when they have a value to store, so
 * clearing a setting never adds an empty MK. LoadDefaultAppearance parses the nearest DA into the
 * font and cwv fields. SetDefaultAppearance does the reverse: it registers the font in the form's
 * DR resources and writes DA only where it differs from the inherited one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using SautinSoft.Pdf.Annotations;
using SautinSoft.Pdf.Content;
using SautinSoft.Pdf.Content.Text;
using SautinSoft.Pdf.Objects;

namespace SautinSoft.Pdf.Forms;

/// <summary>
/// Represents appearance of a form field.
/// </summary>
public abstract class PdfFieldAppearance : PdfAppearance
{
    /// <summary>
    /// Gets or sets a value that represents the orientation of the field.
    /// </summary>
    public int Orientation
    {
        // Returns 0 when there is no MK dictionary. Otherwise it reads the R entry, falling back
        // to PdfInteger.Zero2 when R is missing.
        get
        {
            PdfDictionary dictionary = GetAppearanceDictionary(false);
            if (dictionary == null)
            {
                return 0;
            }

            PdfInteger rotation = DictionaryChain.GetEntryOrDefault<PdfInteger>(dictionary, PdfName.R, PdfInteger.Zero2);
            return rotation.Value;
        }

        set
        {
            // Only multiples of 90 pass. For example, 270 is accepted and 45 throws. Negative
            // multiples also pass, because -90 % 90 is 0.
            if (value % 90 != 0)
            {
                throw ExceptionFactory.hgh(new object[] { "The value must be a multiple of 90." });
            }

            // Passes true so that a missing MK is created, since a rotation always has to be
            // stored somewhere.
            GetAppearanceDictionary(true)[PdfName.R] = PdfInteger.Create(value);
        }
    }

    /// <summary>
    /// Assigned by LoadDefaultAppearance and SetDefaultAppearance, and returned as is by GetFont.
    /// </summary>
    private protected PdfFont font;

    /// <summary>
    /// Holds the colour from the parsed DA, or black when DA sets none, or the colour last passed
    /// to SetDefaultAppearance.
    /// </summary>
    private protected PdfColor cwv;

    private protected PdfFieldAppearance(PdfAnnotation annotation)
        : base(annotation)
    {
    }

    /// <summary>
    /// Resolves the annotation's MK entry, accepting only a dictionary. A null result means there
    /// is no MK, unless createForWriting is true; in that case a new empty dictionary is attached
    /// and returned.
    /// </summary>
    private protected PdfDictionary GetAppearanceDictionary(bool createForWriting)
    {
        PdfDictionary pdfDictionary = (PdfDictionary)DictionaryChain.GetEntryResolved(GetAnnotationDictionary(), PdfName.MK, true, new PdfBasicObjectType[] { PdfBasicObjectType.Dictionary });
        if (pdfDictionary == null && createForWriting)
        {
            pdfDictionary = PdfDictionary.Create();
            GetAnnotationDictionary()[PdfName.MK] = pdfDictionary;
        }

        return pdfDictionary;
    }

    /// <summary>
    /// Chooses the colour model by the length of the BG array: 1 item gives gray, 3 give RGB and 4
    /// give CMYK. Any other length, or a missing MK or BG, gives null. Items that are not numbers
    /// read as PdfNumber.Zero, so an array with a number 1 followed by two non-numbers yields RGB
    /// 1, 0, 0.
    /// </summary>
    private protected PdfColor? GetBackgroundColor()
    {
        PdfDictionary pdfDictionary = GetAppearanceDictionary(false);
        PdfArray pdfArray = pdfDictionary != null ? DictionaryChain.GetEntryResolved(pdfDictionary, PdfName.BG, true, new PdfBasicObjectType[] { PdfBasicObjectType.Array }) as PdfArray : null;
        if (pdfArray != null)
        {
            switch (pdfArray.Count)
            {
                case 1:
                    return PdfColor.FromGray(ObjectEnumerations.GetItemOrDefault<PdfNumber>(pdfArray, 0, PdfNumber.Zero).Value);
                case 3:
                    return PdfColor.FromRgb(ObjectEnumerations.GetItemOrDefault<PdfNumber>(pdfArray, 0, PdfNumber.Zero).Value, ObjectEnumerations.GetItemOrDefault<PdfNumber>(pdfArray, 1, PdfNumber.Zero).Value, ObjectEnumerations.GetItemOrDefault<PdfNumber>(pdfArray, 2, PdfNumber.Zero).Value);
                case 4:
                    return PdfColor.FromCmyk(ObjectEnumerations.GetItemOrDefault<PdfNumber>(pdfArray, 0, PdfNumber.Zero).Value, ObjectEnumerations.GetItemOrDefault<PdfNumber>(pdfArray, 1, PdfNumber.Zero).Value, ObjectEnumerations.GetItemOrDefault<PdfNumber>(pdfArray, 2, PdfNumber.Zero).Value, ObjectEnumerations.GetItemOrDefault<PdfNumber>(pdfArray, 3, PdfNumber.Zero).Value);
            }
        }

        return null;
    }

    private protected void SetBackgroundColor(PdfColor? value)
    {
        if (value.HasValue)
        {
            // Only colours whose Space is Gq, Tq or CmykColorSpace can be stored. Any other colour
            // throws before the document is touched.
            if (!(value.Value.Space is Gq) && !(value.Value.Space is Tq) && !(value.Value.Space is CmykColorSpace))
            {
                throw ExceptionFactory.hgo();
            }
        }

        // When value is null this passes false, so clearing BG on a field without MK returns here
        // and changes nothing.
        PdfDictionary pdfDictionary = GetAppearanceDictionary(value.HasValue);
        if (pdfDictionary == null)
        {
            return;
        }

        // BeginInit runs before any edit. After that, the annotation's dcb entry is removed on
        // every set or clear.
        BeginInit();
        GetAnnotationDictionary().Remove(PdfName.dcb);
        if (!value.HasValue)
        {
            pdfDictionary.Remove(PdfName.BG);
        }
        else
        {
            // Writes one PdfNumber per element that Z() returns for the colour.
            pdfDictionary[PdfName.BG] = PdfArray.Create(value.Value.Z().Select((double n) => PdfNumber.Create(n)));
        }
    }

    /// <summary>
    /// Applies the same length rule as GetBackgroundColor (1, 3 or 4 items) to the BC array in MK.
    /// </summary>
    private protected override PdfColor? GetColor()
    {
        PdfDictionary pdfDictionary = GetAppearanceDictionary(false);
        if (pdfDictionary != null)
        {
            if (DictionaryChain.GetEntryResolved(pdfDictionary, PdfName.BC, true, new PdfBasicObjectType[] { PdfBasicObjectType.Array }) is PdfArray pdfArray)
            {
                switch (pdfArray.Count)
                {
                    case 1:
                        return PdfColor.FromGray(ObjectEnumerations.GetItemOrDefault<PdfNumber>(pdfArray, 0, PdfNumber.Zero).Value);
                    case 3:
                        return PdfColor.FromRgb(ObjectEnumerations.GetItemOrDefault<PdfNumber>(pdfArray, 0, PdfNumber.Zero).Value, ObjectEnumerations.GetItemOrDefault<PdfNumber>(pdfArray, 1, PdfNumber.Zero).Value, ObjectEnumerations.GetItemOrDefault<PdfNumber>(pdfArray, 2, PdfNumber.Zero).Value);
                    case 4:
                        return PdfColor.FromCmyk(ObjectEnumerations.GetItemOrDefault<PdfNumber>(pdfArray, 0, PdfNumber.Zero).Value, ObjectEnumerations.GetItemOrDefault<PdfNumber>(pdfArray, 1, PdfNumber.Zero).Value, ObjectEnumerations.GetItemOrDefault<PdfNumber>(pdfArray, 2, PdfNumber.Zero).Value, ObjectEnumerations.GetItemOrDefault<PdfNumber>(pdfArray, 3, PdfNumber.Zero).Value);
                }
            }
        }

        return null;
    }

    /// <summary>
    /// Follows the same validation and write sequence as SetBackgroundColor, but writes or removes
    /// BC instead of BG.
    /// </summary>
    private protected override void SetColor(PdfColor? value)
    {
        if (value.HasValue)
        {
            if (!(value.Value.Space is Gq) && !(value.Value.Space is Tq) && !(value.Value.Space is CmykColorSpace))
            {
                throw ExceptionFactory.hgo();
            }
        }

        PdfDictionary pdfDictionary = GetAppearanceDictionary(value.HasValue);
        if (pdfDictionary == null)
        {
            return;
        }

        BeginInit();
        GetAnnotationDictionary().Remove(PdfName.dcb);
        if (!value.HasValue)
        {
            pdfDictionary.Remove(PdfName.BC);
        }
        else
        {
            pdfDictionary[PdfName.BC] = PdfArray.Create(value.Value.Z().Select((double n) => PdfNumber.Create(n)));
        }
    }

    /// <summary>
    /// Takes the first DA string found by walking the annotation dictionary and its parents, and
    /// falls back to the form-level DA. The string is parsed as content into a new ContentScope
    /// against the form resources, or against PdfResources.Empty when those are absent. With no DA
    /// anywhere, ContentScope.etr is returned.
    /// </summary>
    private protected ContentScope Annotation()
    {
        PdfDocument document = ((PdfBasicContainer)GetAnnotationDictionary()).GetDocument();
        PdfString pdfString = (from d in DictionaryChain.EnumerateParents(GetAnnotationDictionary(), true)
                               select DictionaryChain.GetEntryResolved(d, PdfName.DA, true, new PdfBasicObjectType[] { PdfBasicObjectType.String }) into value
                               select value as PdfString).FirstOrDefault((PdfString value) => value != null) ?? document?.Form.GetDefaultAppearance();
        if (pdfString != null)
        {
            ContentScope q = new ContentScope();
            PdfContent.CreateFromString(((PdfBasicContainer)GetAnnotationDictionary()).GetDocument(), pdfString.ToString(), q, document?.Form.GetResources(false) ?? PdfResources.Empty);
            return q;
        }

        return ContentScope.etr;
    }

    /// <summary>
    /// Reads the font and the font colour from the default appearance (DA) of the field.
    /// </summary>
    private protected void LoadDefaultAppearance()
    {
        ContentScope defaults = Annotation();
        // When the parsed DA provides u.cld, item 0 must resolve to a font dictionary and item 1
        // to the size number. Without it, the font becomes PdfFontFace.O at size 0.
        if (defaults.u.cld != null)
        {
            PdfFontFace defaultFontFace = new PdfFontFace(PdfBasicFont.FromDictionary(
                (PdfDictionary)ObjectEnumerations.GetResolvedItem(defaults.u.cld, 0, new PdfBasicObjectType[] { PdfBasicObjectType.Dictionary })).__n0293587f32c51217deca375d());
            double defaultFontSize = ((PdfNumber)ObjectEnumerations.GetResolvedItem(defaults.u.cld, 1, new PdfBasicObjectType[] { PdfBasicObjectType.Number })).Value;

            font = new PdfFont(defaultFontFace, defaultFontSize);
        }
        else
        {
            font = new PdfFont(PdfFontFace.O, 0);
        }

        // Falls back to black when defaults.y holds no value.
        cwv = defaults.y.GetValueOrDefault(PdfColors.Black);
    }

    internal PdfFont GetFont()
    {
        return font;
    }

    /// <summary>
    /// Builds a DA string from a colour and a font. GetResources(true) creates DR, and AcroForm if
    /// needed, because the font may have to be registered there.
    /// </summary>
    private protected void SetDefaultAppearance(PdfFont font, PdfColor color)
    {
        BeginInit();
        PdfDocument document = ((PdfBasicContainer)GetAnnotationDictionary()).GetDocument();
        PdfResources resources = document.Form.GetResources(valueDef: true);
        StringBuilder stringBuilder = new StringBuilder();
        // Black writes no colour operator, which matches the black fallback used when loading.
        // Other colours write g for Gq, k for CmykColorSpace, or rg when TryGetRgb succeeds, with
        // invariant formatting so decimals keep a dot. A colour that fits none of these also
        // writes no operator.
        if (!PdfColors.Black.Equals(color))
        {
            if (color.Space is Gq)
            {
                stringBuilder.Append(string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0} g", color.Z()[0]));
            }
            else if (color.Space is CmykColorSpace)
            {
                stringBuilder.Append(string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0} {1} {2} {3} k", color.Z()[0], color.Z()[1], color.Z()[2], color.Z()[3]));
            }
            else if (color.TryGetRgb(out var r, out var g, out var b))
            {
                stringBuilder.Append(string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0} {1} {2} rg", r, g, b));
            }
        }

        cwv = color;
        // Looks up the pool's font object for this face, then reuses any existing DR name that
        // refers to that same object by reference.
        SimpleFont simpleFont = ((PdfBasicContainer)GetAnnotationDictionary()).GetDocument().GetObjectPool()
            .Z(font.Face.Z(), true, false)
            .jbn();
        PdfName pdfName = (from kvp in resources.Fonts()
                           where (object)kvp.Value == simpleFont
                           select kvp.Key).FirstOrDefault();
        // When no name is found, a new one is made from the lqFgC() text with spaces removed,
        // adding a counter until the name is free. For example, if the text is 'A B' and AB is
        // already taken, AB1 is tried next.
        if (pdfName == null)
        {
            int num = 0;
            string text = font.Face.Z().lqFgC().Replace(" ", string.Empty);
            do
            {
                pdfName = ((num != 0) ? PdfName.Create(string.Format("{0}{1}", text, num)) : PdfName.Create(text));
                num++;
            }
            while (resources.Fonts().y(pdfName));
            simpleFont.hte();
            resources.Fonts()[pdfName] = simpleFont;
        }

        this.font = font;
        // Appends the Tf operator after any colour operator: the resource name, then the size,
        // then Tf.
        stringBuilder.Append(string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0} {1} Tf", pdfName, font.Size));
        PdfString pdfString = PdfString.Create(stringBuilder.ToString());
        // DA is stored on the annotation only if the new string differs from both the first DA on
        // its parent chain and the form-level DA. Otherwise the local entry is removed so the
        // inherited value applies.
        if (!pdfString.Equals((object)(from d in DictionaryChain.EnumerateParents(GetAnnotationDictionary(), false)
                                       select DictionaryChain.GetEntryResolved(d, PdfName.DA, true, new PdfBasicObjectType[] { PdfBasicObjectType.String }) into value
                                       select value as PdfString).FirstOrDefault((PdfString s) => s != null)) && !pdfString.Equals((object)document.Form.GetDefaultAppearance()))
        {
            GetAnnotationDictionary()[PdfName.DA] = pdfString;
        }
        else
        {
            GetAnnotationDictionary().Remove(PdfName.DA);
        }
    }
}

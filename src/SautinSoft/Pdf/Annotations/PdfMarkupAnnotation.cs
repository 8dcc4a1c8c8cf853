namespace SautinSoft.Pdf.Annotations;

using SautinSoft.Pdf.Objects;

/// <summary>
/// Represents the base class for markup annotations.
/// </summary>
public abstract class PdfMarkupAnnotation : PdfAnnotation
{
    #region Constructors

    private protected PdfMarkupAnnotation(PdfDictionary dictionary) : base(dictionary)
    {
    }

    #endregion

    #region Type-specific properties

    /// <summary>
    /// Gets or sets the text label displayed in the title bar of the annotation's pop-up window when open and active.
    /// </summary>
    /// <returns>The text label displayed in the title bar of the annotation's pop-up window when open and active. This entry shall identify the user who added the annotation.</returns>
    public string Author
    {
        // A missing or non-string T reads as an empty string, so the getter never returns null.
        // Null removes the entry, while an empty string stores an empty T.
        get => DictionaryChain.GetEntryOrDefault<PdfString>(this.GetDictionary(), PdfName.T, PdfString.Empty).ToString();
        set
        {
            if (value == null)
                this.GetDictionary().Remove(PdfName.T);
            else
                this.GetDictionary()[PdfName.T] = PdfString.Create(value);
        }
    }

    /// <summary>
    /// Gets or sets the text representing a short description of the subject being addressed by the annotation.
    /// </summary>
    public string Subject
    {
        // Same rules as Author: a missing entry reads as empty, null removes it, and an empty
        // string is stored.
        get => DictionaryChain.GetEntryOrDefault<PdfString>(this.GetDictionary(), PdfName.Subj, PdfString.Empty).ToString();
        set
        {
            if (value == null)
                this.GetDictionary().Remove(PdfName.Subj);
            else
                this.GetDictionary()[PdfName.Subj] = PdfString.Create(value);
        }
    }

    #endregion
}

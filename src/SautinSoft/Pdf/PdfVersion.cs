namespace SautinSoft.Pdf
{
    #region PdfVersion

    /// <summary>
    /// Members number from zero in declared order: PDF_1_0 is 0, PDF_2_0 is 8 and PDF_A_1A is 9.
    /// The PDF/A members follow PDF_2_0 though based on 1.4 or 1.7, so numeric comparison does not
    /// order by base version. Adding a member shifts every later value.
    /// </summary>
    public enum PdfVersion
	{
		/// <summary>
		/// Correspond to an Adobe PDF Acrobat format 1.0.
		/// </summary>
		PDF_1_0,

		/// <summary>
		/// Correspond to an Adobe PDF Acrobat format 1.1.
		/// </summary>
		PDF_1_1,

		/// <summary>
		/// Correspond to an Adobe PDF Acrobat format 1.2.
		/// </summary>
		PDF_1_2,

		/// <summary>
		/// Correspond to an Adobe PDF Acrobat format 1.3.
		/// </summary>
		PDF_1_3,

		/// <summary>
		/// Correspond to an Adobe PDF Acrobat format 1.4.
		/// </summary>
		PDF_1_4,

		/// <summary>
		/// Corresponds to an Adobe PDF Acrobat format 1.5.
		/// </summary>
		PDF_1_5,

		/// <summary>
		/// Corresponds to an Adobe PDF Acrobat format 1.6.
		/// </summary>
		PDF_1_6,

		/// <summary>
		/// Corresponds to an Adobe PDF Acrobat format 1.7.
		/// </summary>
		PDF_1_7,

		/// <summary>
		/// Corresponds to an Adobe PDF Acrobat format 2.0 as defined in ISO 32000-2.
		/// </summary>
		PDF_2_0,

		/// <summary>
		/// Correspond to a PDF/A-1a format, based on PDF1.4. The A-1a files should have the logic structure attached.
		/// </summary>
		PDF_A_1A,

		/// <summary>
		/// Correspond to a PDF/A-1b format, based on PDF1.4.
		/// </summary>
		PDF_A_1B,

		/// <summary>
		/// Correspond to a PDF/A-2a format, based on PDF1.7. The A-2a files should have the logic structure attached.
		/// </summary>
		PDF_A_2A,

		/// <summary>
		/// Corresponds to the PDF/A-2b format, based on PDF1.7.
		/// </summary>
		PDF_A_2B,

		/// <summary>
		/// Correspond to the PDF/A-2u format, based on PDF1.7.
		/// </summary>
		PDF_A_2U,

		/// <summary>
		/// Correspond to a PDF/A-3a format, based on PDF1.7. The A-3a files should have the logic structure attached.
		/// </summary>
		PDF_A_3A,

		/// <summary>
		/// Correspond to the PDF/A-3b format, based on PDF1.7.
		/// </summary>
		PDF_A_3B,

		/// <summary>
		/// Correspond to a PDF/A-3u format, based on PDF1.7. The logic structure is not required for these files.
		/// </summary>
		PDF_A_3U,

		/// <summary>
		/// Correspond to a PDF/A-4e format, based on PDF2.0 (ISO 32000-2), designed for engineering documents.
		/// </summary>
		PDF_A_4E,

		/// <summary>
		/// Correspond to a PDF/A-4f format, based on PDF2.0 (ISO 32000-2), which allows files attached to a PDF document.
		/// </summary>
		PDF_A_4F
	}


    #endregion
}

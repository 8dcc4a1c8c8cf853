namespace SautinSoft.Pdf
{
    using SautinSoft.Pdf.Content;
    using SautinSoft.Pdf.Objects;
    using System;
    using System.IO;

    /// <summary>
    /// Represents a PDF rectangle structure (x1,y1,x2,y2) defined by two corner points.
    /// </summary>
    public sealed class PdfRectangle : PdfObject, IEquatable<PdfRectangle>
    {
        private readonly PdfArray rectangleArray;

        private PdfRectangle(PdfArray array)
        {
            this.rectangleArray = array;
            ((PdfBasicContainer)array).Z(true);
        }

        internal override PdfBasicCollection GetCollection()
        {
            return this.rectangleArray;
        }

        /// <summary>
        /// Left coordinate of the rectangle.
        /// </summary>
        public double Left
            => Math.Min(((PdfNumber)ObjectEnumerations.GetResolvedItem(this.GetArray(), 0, new[] { PdfBasicObjectType.Number })).Value,
                ((PdfNumber)ObjectEnumerations.GetResolvedItem(this.GetArray(), 2, new[] { PdfBasicObjectType.Number })).Value);

        /// <summary>
        /// Bottom coordinate of the rectangle.
        /// </summary>
        public double Bottom
            => Math.Min(((PdfNumber)ObjectEnumerations.GetResolvedItem(this.GetArray(), 1, new[] { PdfBasicObjectType.Number })).Value,
                ((PdfNumber)ObjectEnumerations.GetResolvedItem(this.GetArray(), 3, new[] { PdfBasicObjectType.Number })).Value);

        /// <summary>
        /// Right coordinate of the rectangle.
        /// </summary>
        public double Right
            => Math.Max(((PdfNumber)ObjectEnumerations.GetResolvedItem(this.GetArray(), 2, new[] { PdfBasicObjectType.Number })).Value,
                ((PdfNumber)ObjectEnumerations.GetResolvedItem(this.GetArray(), 0, new[] { PdfBasicObjectType.Number })).Value);

        /// <summary>
        /// Top coordinate of the rectangle.
        /// </summary>
        public double Top
            => Math.Max(((PdfNumber)ObjectEnumerations.GetResolvedItem(this.GetArray(), 3, new[] { PdfBasicObjectType.Number })).Value,
                ((PdfNumber)ObjectEnumerations.GetResolvedItem(this.GetArray(), 1, new[] { PdfBasicObjectType.Number })).Value);

        /// <summary>
        /// Width of the rectangle.
        /// </summary>
        public double Width => this.Right - this.Left;

        /// <summary>
        /// Height of the rectangle.
        /// </summary>
        public double Height => this.Top - this.Bottom;

        /// <summary>
        /// Get a string value describing rectangle coordinates.
        /// </summary>
        public override string ToString()
        {
            // Prints normalized edges rather than the stored array order. For the array [10 20 5
            // 8] this gives "5 8 10 20", with Width 5 and Height 12. Because the edges use Min and
            // Max, Width and Height are never negative.
            return $"{this.Left} {this.Bottom} {this.Right} {this.Top}";
        }

        /// <summary>
        /// Get value indicating whether the current rectangle equals the specified rectangle.
        /// </summary>
        /// <param name="other">Rectangle to compare with the current rectangle.</param>
        /// <returns>True if the current rectangle equals other; otherwise, false.</returns>
        public bool Equals(PdfRectangle other)
        {
            // A null rectangle is never equal, so Equals(object) with null also returns false.
            if (other == null)
            {
                return false;
            }

            // Equality compares normalized edges, not stored array order, so [0 0 10 10] equals
            // [10 10 0 0].
            return this.Left == other.Left && this.Bottom == other.Bottom && this.Right == other.Right && this.Top == other.Top;
        }

        /// <summary>
        /// Get value indicating whether the current rectangle equals the specified <see cref="PdfRectangle"/>.
        /// </summary>
        /// <param name="obj">Object to compare with the current <see cref="PdfRectangle"/>.</param>
        /// <returns>True if the current <see cref="PdfRectangle"/> equals obj; otherwise, false.</returns>
        public override bool Equals(object obj)
        {
            return obj is PdfRectangle rectangle && this.Equals(rectangle);
        }

        /// <summary>
        /// Get hash code value for the current <see cref="PdfRectangle"/>.
        /// </summary>
        /// <returns>The hash code for the current PdfRectangle instance.</returns>
        public override int GetHashCode()
        {
            // Hashes the same normalized edges that Equals compares, so equal rectangles with
            // differently ordered arrays get the same hash.
            return HashCombiner.Z(new[]
                {this.Left.GetHashCode(), this.Bottom.GetHashCode(), this.Right.GetHashCode(), this.Top.GetHashCode(),});
        }

        internal static PdfRectangle FromArray(PdfArray array)
        {
            return array.GetOrCreate(() => new PdfRectangle(array));
        }

        internal static PdfRectangle FromCoordinates(double x1, double y1, double x2, double y2)
        {
            return FromArray(PdfArray.Create(new PdfNumber[] { PdfNumber.Create(x1), PdfNumber.Create(y1), PdfNumber.Create(x2),
                PdfNumber.Create(y2) }));
        }

        internal static PdfRectangle FromOriginAndSize(double x, double y, PdfSize size)
        {
            // For x = 10, y = 20 and a 30 by 40 size this stores [10 20 40 60]. A negative size
            // stores reversed corners, which the edge properties normalize.
            return FromArray(PdfArray.Create(new PdfNumber[] { PdfNumber.Create(x), PdfNumber.Create(y), PdfNumber.Create(x + size.Width),
                PdfNumber.Create(y + size.Height) }));
        }

        internal static PdfRectangle FromSize(PdfSize size)
        {
            // The rectangle starts at the origin, so its stored corners are [0 0 Width Height].
            return FromArray(PdfArray.Create(new PdfNumber[] { PdfNumber.Create(0), PdfNumber.Create(0), PdfNumber.Create(size.Width),
                PdfNumber.Create(size.Height) }));
        }
    }
    
    /// <summary>
    /// Represents save options of <see cref="PdfDocument"/>.
    /// </summary>
    public sealed class PdfSaveOptions : SaveOptions
    {
        /// <summary>
        /// Gets default <see cref="PdfSaveOptions"/> instance.
        /// </summary>
        public static PdfSaveOptions Default => PdfSaveOptions.defaultInstance;
        /// <summary>
        /// One instance is shared by every caller of Default, so changing its properties changes
        /// the defaults for all of them.
        /// </summary>
        private static readonly PdfSaveOptions defaultInstance = new PdfSaveOptions();

        /// <summary>
        /// Gets or sets value indicating whether the document is closed after saving. Default is true.
        /// </summary>
        public bool CloseInput { get; set; } = true;
        /// <summary>
        /// Gets or sets value indicating whether the output is disposed after saving. Default is false.
        /// </summary>
        public bool CloseOutput { get; set; } = false;
        /// <summary>
        /// Gets or sets cross-reference type of PDF document.
        /// </summary>
        public PdfCrossReferenceType CrossReferenceType { get; set; } = PdfCrossReferenceType.Table;

        /// <summary>
        /// Gets or sets encryption option of PDF document.
        /// </summary>
         public SautinSoft.Pdf.Security.PdfEncryption Encryption { get; set; }

        /// <summary>
        /// Gets or sets value indicating whether to update current date information in <see cref="PdfDocument.Information"/> when saving. Default is true.
        /// </summary>
        public bool UpdateDateInformation { get; set; } = true;

        /// <summary>
        /// Gets or sets value indicating whether to update current identifier when saving. Default is true.
        /// </summary>
        public bool UpdateId { get; set; } = true;

        /// <summary>
        /// Gets or sets value indicating whether to update producer information in <see cref="PdfDocument.Information"/> when saving. Default is true.
        /// </summary>
        public bool UpdateProducerInformation { get; set; } = true;

        /// <summary>
        /// Gets or sets a version of saved PDF.
        /// </summary>
        public PdfVersion? Version { get; set; }

        /// <summary>
        /// Gets and sets a XML document that will be added to the PDF document.
        /// </summary>
        public string FacturXXml { get; set; }

        /// <summary>
        /// Sets password-based encryption algorithm based on <see cref="Version"/> value.
        /// If version is null, then sets AES 128 bit encryption algorithm.
        /// </summary>
        public SautinSoft.Pdf.Security.PdfPasswordEncryption SetPasswordEncryption()
        {
            // The branch order matters. A null version or 1.6 is checked first and gets AES 128.
            // Versions up to 1.3 get RC4 40, and 1.4 and 1.5 get RC4 128. Every other version
            // falls through to AES 256.
            if (!this.Version.HasValue || this.Version.Value == PdfVersion.PDF_1_6)
            {
                this.Encryption = Security.PdfPasswordEncryption.CreateWithLevel(Security.PdfEncryptionLevel.AES_128);
            }
            else if (this.Version.Value <= PdfVersion.PDF_1_3)
            {
                this.Encryption = Security.PdfPasswordEncryption.CreateWithLevel(Security.PdfEncryptionLevel.RC4_40);
            }
            else if (this.Version.Value == PdfVersion.PDF_1_4 || this.Version.Value == PdfVersion.PDF_1_5)
            {
                this.Encryption = Security.PdfPasswordEncryption.CreateWithLevel(Security.PdfEncryptionLevel.RC4_128);
            }
            else
            {
                this.Encryption = Security.PdfPasswordEncryption.CreateWithLevel(Security.PdfEncryptionLevel.AES_256);
            }

            // Returns the object just assigned. Any Encryption set earlier on these options is
            // overwritten.
            return (SautinSoft.Pdf.Security.PdfPasswordEncryption)this.Encryption;
        }

        internal override Action<PdfDocument, Stream, SaveOptions> CreateSaveAction()
        {
            return (document, stream, options) =>
            {
                // The action assumes PdfSaveOptions. Other SaveOptions types make this cast throw.
                var pdfSaveOptions = (PdfSaveOptions)options;
                DocumentBuilder generatedDocument = new DocumentBuilder();
                generatedDocument.Z(stream);
                var writer = new PdfDocumentSerializer(document, generatedDocument, pdfSaveOptions);
                
                if (document.GetSaveTarget() != null)
                {
                    var signer = document.GetSaveTarget();

                    if (signer.GetSigner().UpdateDate)
                    {
                        // One timestamp is read once, so the appearance, the field value and the
                        // signer all carry the same date.
                        var signDate = DateTime.Now;
                       
                        signer.GetSignatureField().Appearance.Date = signDate;
                        signer.GetSignatureField().Value.Date = signDate;
                        signer.GetSigner().Date = signDate;
                        
                        // Regenerates the appearance after its Date changes. This runs before
                        // writer.Save, so the written field shows the new date.
                        signer.GetSignatureField().Appearance.Update(null);
                    }
                }
                
                writer.Save();

                if (pdfSaveOptions.CloseInput)
                {
                    // The source document is closed before signing. Signing below works only on
                    // the generated output.
                    document.Close();
                }

                generatedDocument.gwq();

                if (document.GetSaveTarget() != null)
                {
                    try
                    {
                        // Signing runs on the written output after serialization, so the signature
                        // covers the saved bytes.
                        document.GetSaveTarget().Sign(generatedDocument);
                    }
                    finally
                    {
                        // The save target is cleared even when signing throws, so a later save
                        // does not sign again.
                        document.SetSaveTarget(null);
                    }
                }

                if (pdfSaveOptions.CloseOutput)
                {
                    try
                    {
                        generatedDocument.Dispose();
                    }
                    finally
                    {
                        // The document core is cleared even if Dispose throws, so the document
                        // never keeps a disposed output.
                        document.SetDocumentCore(null);
                    }
                }
                else
                {
                    // When the output stays open, the generated output becomes the document core.
                    document.SetDocumentCore(generatedDocument);
                }
            };
        }
    }
}

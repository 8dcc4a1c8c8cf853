using SautinSoft.Pdf.Security;

namespace SautinSoft.Pdf.Forms
{
    /// <summary>
    /// Represents validation result.
    /// </summary>
    public sealed class PdfSignatureValidationResult
    {
        private readonly bool _isValid;

        /// <summary>
        /// The result is fixed at construction and cannot change afterwards.
        /// </summary>
        internal PdfSignatureValidationResult(bool isValid)
        {
            _isValid = isValid;
        }

        /// <summary>
        /// Indicates whether signature is valid.
        /// </summary>
        /// <returns>True, if signature is valid, false otherwise.</returns>
        public bool IsValid
        {
            get
            {
                return _isValid;
            }
        }

        /// <summary>
        /// Returns a string that represents the current PdfSignatureValidationResult.
        /// </summary>
        /// <returns>A string that represents the current PdfSignatureValidationResult</returns>
        public override string ToString()
        {
            // For a valid signature this gives "*** IsValid:True ***".
            return string.Format("*** IsValid:{0} ***", IsValid.ToString());
        }
    }
}

/*
 * Abstract exception base; only same-assembly subclasses can call its constructor.
 */
using System;

namespace SautinSoft.Pdf
{
    public abstract class PdfException : Exception
    {
        private protected PdfException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}

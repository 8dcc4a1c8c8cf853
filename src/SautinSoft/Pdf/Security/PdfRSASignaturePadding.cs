using System;

namespace SautinSoft.Pdf.Security
{
    /// <summary>
    /// Provides padding for the RSA algorithm used for signature.
    /// </summary>
    /// <remarks>
    /// This class represents padding for the RSA algorithm used for signature.
    /// </br>See
    /// <see href="https://security.stackexchange.com/questions/116738/can-i-use-rsa-pkcs1-v1-5-padding-over-rsa-pss-signatures">Can I use rsa PKCS1 v1.5 padding over rsa PSS signatures?</see>.
    /// </remarks>
    public sealed class PdfRSASignaturePadding : IEquatable<PdfRSASignaturePadding>
    {
        /// <summary>
        /// Used only by ToString and GetHashCode; equality is by instance.
        /// </summary>
        private string value;
        // Prevent creating an instance from outside.
        private PdfRSASignaturePadding()
        {

        }

        /// <summary>
        /// Only these two instances exist because the constructor is private, so reference equality
        /// acts as value equality. The value text is a label only; the signing mechanism itself
        /// depends on the hash algorithm.
        /// </summary>
        private static readonly PdfRSASignaturePadding pkcs1 = new PdfRSASignaturePadding()
        {
            value = "CKM_SHA256_RSA_PKCS"
        };
        /// <summary>
        /// Gets the PKCS#1 v1.5 padding.
        /// </summary>
        /// <value>The PKCS#1 v1.5 padding.</value>
        public static PdfRSASignaturePadding Pkcs1 => pkcs1;

        private static readonly PdfRSASignaturePadding pss = new PdfRSASignaturePadding()
        {
            value = "CKM_SHA256_RSA_PKCS_PSS"
        };
        /// <summary>
        /// Gets the PSS padding.
        /// </summary>
        /// <value>The PSS padding.</value>
        public static PdfRSASignaturePadding Pss => pss;

        /// <summary>
        /// Determines whether the specified padding is the same as the current one.
        /// </summary>
        /// <param name="other">The padding to compare with the current one.</param>
        /// <returns><c>true</c> if both refer to the same padding; otherwise, <c>false</c>.</returns>
        public bool Equals(PdfRSASignaturePadding other)
        {
            // Compares references only; a null other always gives false.
            return (object)this == (object)other;
        }

        /// <summary>
        /// Determines whether the specified <see cref="T:System.Object" /> is equal to the current <see cref="T:System.Object" />.
        /// </summary>
        /// <param name="obj">The object to compare with the current object.</param>
        /// <returns>
        /// <c>true</c> if the specified <see cref="T:System.Object" /> is equal to the current <see cref="T:System.Object" />; otherwise, <c>false</c>.
        /// </returns>
        public override bool Equals(object obj)
        {
            // Any object that is not a padding becomes null through the cast and compares unequal.
            return Equals(obj as PdfRSASignaturePadding);
        }

        /// <summary>
        /// Serves as a hash function for a particular type.
        /// </summary>
        /// <returns>
        /// A hash code for the current <see cref="T:System.Object" />.
        /// </returns>
        public override int GetHashCode()
        {
            // Agrees with Equals, because the two instances hold different values.
            return value.GetHashCode();
        }

        /// <summary>
        /// Returns a <see cref="System.String" /> that represents this instance.
        /// </summary>
        /// <returns>A <see cref="System.String" /> that represents this instance.</returns>
        public override string ToString()
        {
            return value;
        }

        /// <summary>
        /// Implements the operator ==.
        /// </summary>
        /// <param name="left">The left.</param>
        /// <param name="right">The right.</param>
        /// <returns>
        /// The result of the operator.
        /// </returns>
        public static bool operator ==(PdfRSASignaturePadding left, PdfRSASignaturePadding right)
        {
            // Null-safe: null == null is true, and null == Pkcs1 is false.
            if ((object)left != null)
            {
                return left.Equals(right);
            }

            return (object)right == null;
        }

        /// <summary>
        /// Implements the operator !=.
        /// </summary>
        /// <param name="left">The left.</param>
        /// <param name="right">The right.</param>
        /// <returns>
        /// The result of the operator.
        /// </returns>
        public static bool operator !=(PdfRSASignaturePadding left, PdfRSASignaturePadding right)
        {
            return !(left == right);
        }
    }
}

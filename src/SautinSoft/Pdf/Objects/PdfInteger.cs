using System.Linq;

namespace SautinSoft.Pdf.Objects
{
    /// <summary>
    /// Represents the instance of PDF basic type Integer.
    /// </summary>
    public abstract class PdfInteger : PdfNumber
    {
        // Radius of the cached values range.
        private const int CachedItemsRadius = 1000;

        // Cached buffer.
        private static readonly PdfIntegerValue[] _items =
            Enumerable.Range(
                    -CachedItemsRadius,
                    2*CachedItemsRadius + 1)
                .Select(b => new PdfIntegerValue {_value = b}).ToArray();

        /// <summary>
        /// This must stay below _items, because static fields initialize in textual order. Declared
        /// earlier, it would index a null array. It is the shared cached zero instance.
        /// </summary>
        internal static readonly PdfInteger Zero2 = Create(0);

        /// <summary>
        /// Initializes a new instance of the <see cref="PdfInteger"/> class.
        /// </summary>
        protected PdfInteger()
        {
        }

        /// <inheritdoc/>
        public sealed override bool IsInteger => true;

        /// <summary>
        /// Gets the represented value.
        /// </summary>
        /// <value>The represented value.</value>
        public int Value => (int) base.Value;

        /// <summary>
        /// Factory method to create an instance of the <see cref="PdfInteger"/> class.
        /// </summary>
        /// <param name="value">Represented value.</param>
        /// <returns><see cref="PdfInteger"/> instance.</returns>
        public static PdfInteger Create(int value)
        {
            // Use cached values if exist.
            if (value >= -CachedItemsRadius && value <= CachedItemsRadius)
                return _items[value + CachedItemsRadius];
            
            // Values outside -1000..1000 get a new instance on each call. Reference equality
            // therefore holds only for cached values, where -1000 maps to slot 0 and 1000 to slot
            // 2000.
            return new PdfIntegerValue { _value = value};
        }

        private sealed class PdfIntegerValue : PdfInteger
        {
            public PdfIntegerValue()
            {
            }
            /// <inheritdoc/>
            public sealed override string ToString()
            {
                return Value.ToString();
            }
        }
    }
}

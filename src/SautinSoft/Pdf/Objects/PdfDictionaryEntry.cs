namespace SautinSoft.Pdf.Objects
{
	/// <summary>
	/// Represents a key/value pair of a <see cref="PdfDictionary"/>.
	/// </summary>
	public readonly struct PdfDictionaryEntry
	{
		/// <summary>
		/// Initializes a new entry.
		/// </summary>
		/// <param name="key">The entry key.</param>
		/// <param name="value">The entry value.</param>
		public PdfDictionaryEntry(PdfName key, PdfBasicObject value)
		{
			Key = key;
			Value = value;
		}

		/// <summary>
		/// Gets the entry key.
		/// </summary>
		public PdfName Key { get; }

		/// <summary>
		/// Gets the entry value.
		/// </summary>
		public PdfBasicObject Value { get; }

		/// <inheritdoc/>
		public override string ToString() => $"{Key} {Value}";
	}
}

namespace SautinSoft.Pdf.Objects
{
	/// <summary>
	/// Represents a boolean object in PDF document.
	/// </summary>
	public sealed class PdfBoolean : PdfBasicValue
	{
		/// <summary>
		/// The PDF <c>true</c> object.
		/// </summary>
		public static readonly PdfBoolean True = new PdfBoolean(true);

		/// <summary>
		/// The PDF <c>false</c> object.
		/// </summary>
		public static readonly PdfBoolean False = new PdfBoolean(false);

		private readonly bool value;

		private PdfBoolean(bool value)
		{
			this.value = value;
		}

		/// <summary>
		/// Gets the represented value.
		/// </summary>
		public bool Value => value;

		/// <inheritdoc/>
		public override PdfBasicObjectType ObjectType => PdfBasicObjectType.Boolean;

		/// <summary>
		/// Returns the shared <see cref="True"/> or <see cref="False"/> instance.
		/// </summary>
		public static PdfBoolean FromValue(bool value) => value ? True : False;

		internal override bool IsIndirectTarget() => false;

		internal override bool IsRaw() => false;

		/// <inheritdoc/>
		public override bool Equals(object obj) => obj is PdfBoolean other && other.value == value;

		/// <inheritdoc/>
		public override int GetHashCode() => value.GetHashCode();

		/// <inheritdoc/>
		public override string ToString() => value ? "true" : "false";

		internal override void WriteTo(ByteSink writer)
		{
			writer.WriteText(ToString());
		}
	}
}

namespace SautinSoft.Pdf.Forms.Resources;

/// <summary>
/// Formats of the names that the form field collection gives to new fields.
/// </summary>
internal static class EmbeddedRes
{
	/// <summary>
	/// A new field's name: the kind of field followed by a number, for example "TextBox1".
	/// </summary>
	internal const string _16 = "{0}{1}";

	/// <summary>
	/// The name of a new radio button group, for example "RadioButton1".
	/// </summary>
	internal const string _18 = "RadioButton{0}";
}

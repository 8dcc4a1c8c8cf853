using System.Collections.Generic;

/// <summary>
/// Texts of the library's error messages, looked up by key.
/// </summary>
internal static class Res
{
	private static readonly Dictionary<string, string> Texts = new Dictionary<string, string>
	{
		{ "Error_Exception_Argument_ParentOutlineIsNotRoot", "The parent of the outline is not the root of this outline collection." },
		{ "Error_Exception_Argument_NewOutlineIsNotValid", "The outline already belongs to an outline collection or is not valid here." },
		{ "Error_InvalidOperation_EmptyOutlines", "The outline collection is empty." }
	};

	/// <summary>The message for the key; an unknown key is returned as it is.</summary>
	internal static string GetString(string key)
	{
		string text;
		return Texts.TryGetValue(key, out text) ? text : key;
	}
}

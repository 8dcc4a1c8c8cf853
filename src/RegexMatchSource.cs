using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;

/// <summary>
///     Represents a source whose text is searched with regular expressions.
/// </summary>
internal sealed partial class RegexMatchSource
{
	#region Methods

	internal IEnumerable<EditResult> FindMatches(Regex regex)
	{
		// With no tokens the regex is never run and nothing is yielded.
		if (tokens.Count == 0)
			yield break;

		var matches = regex.Matches(source.ToString());
		foreach (Match match in matches)
		{
			var item = Z(match.Index, match.Length);
			// A null result drops only that match; later matches are still yielded.
			if (item is null) continue;
			yield return item;
		}
	}

	#endregion
}

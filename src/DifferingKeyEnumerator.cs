using System.Collections;
using System.Collections.Generic;
using SautinSoft.Pdf.Objects;

/// <summary>
/// Lazily yields the keys of <see cref="ExtGStateSnapshot.ExtGStateKeys"/> whose values differ
/// between snapshot <see cref="y"/> and snapshot <see cref="b"/>. Values are compared with Equals.
/// </summary>
internal sealed class DifferingKeyEnumerator : IEnumerable<PdfName>
{
	public ExtGStateSnapshot y;

	public ExtGStateSnapshot b;

	/// <summary>
	/// The state argument is kept for the callers' form; enumeration always starts afresh.
	/// </summary>
	public DifferingKeyEnumerator(int state)
	{
	}

	public IEnumerator<PdfName> GetEnumerator()
	{
		foreach (PdfName key in ExtGStateSnapshot.ExtGStateKeys)
		{
			if (ExtGStateSnapshot.Accessors.TryGetValue(key, out var accessor) && !object.Equals(accessor.Get(y), accessor.Get(b)))
			{
				yield return key;
			}
		}
	}

	IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
}

using System;
using System.Collections;
using System.Collections.Generic;
using SautinSoft.Pdf.Content;

/// <summary>
/// Yields an element (when U is set) and then the groups that enclose it, innermost first, up to
/// the root content. The state argument is -2 for a sequence not yet enumerated; GetEnumerator
/// hands out this instance once and fresh copies after that.
/// </summary>
internal sealed class ElementIterator : IEnumerable<PdfContentElement>, IEnumerator<PdfContentElement>
{
	private int state;

	private readonly int initialThreadId;

	private PdfContentElement current;

	/// <summary>The element the walk starts from.</summary>
	public PdfContentElement b;

	/// <summary>Whether the start element itself is yielded.</summary>
	public bool U;

	public ElementIterator(int state)
	{
		this.state = state;
		initialThreadId = Environment.CurrentManagedThreadId;
	}

	public PdfContentElement Current => current;

	object IEnumerator.Current => current;

	public bool MoveNext()
	{
		switch (state)
		{
			case 0:
				state = 1;
				current = U ? b : b?.Parent;
				break;
			case 1:
				current = current?.Parent;
				break;
			default:
				return false;
		}
		if (current == null)
		{
			state = -1;
			return false;
		}
		return true;
	}

	public void Reset()
	{
		throw new NotSupportedException();
	}

	public void Dispose()
	{
		state = -1;
	}

	public IEnumerator<PdfContentElement> GetEnumerator()
	{
		if (state == -2 && initialThreadId == Environment.CurrentManagedThreadId)
		{
			state = 0;
			return this;
		}
		return new ElementIterator(0) { b = b, U = U };
	}

	IEnumerator IEnumerable.GetEnumerator()
	{
		return GetEnumerator();
	}
}

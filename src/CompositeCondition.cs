/*
 * Holds two operand conditions and a list of extra items, and renders them as one formula. Formula
 * builds a clause from TokenKeywords.i, optionally followed by TokenKeywords.ZA and by the joined
 * items. That clause then takes the place of one operand's text.
 */
using System.Collections.Generic;
using System.Linq;
#pragma warning disable 1591

// ReSharper disable All

internal sealed class CompositeCondition : ky, Alignment
{
	private readonly Alignment first;

	private readonly Alignment second;

	private readonly Alignment[] items;

	private readonly bool parenthesized;

	public CompositeCondition(Alignment first, Alignment second, IEnumerable<Alignment> items, bool parenthesized)
	{
		this.first = first;
		this.second = second;
		// ToArray snapshots the passed sequence, so later changes to it do not reach Formula,
		// though Items hands out this same array.
		this.items = items.ToArray();
		this.parenthesized = parenthesized;
	}

	public Alignment First()
	{
		return first;
	}

	public Alignment Second()
	{
		return second;
	}

	public Alignment[] Items()
	{
		return items;
	}

	public bool IsParenthesized()
	{
		return parenthesized;
	}

	public string Formula()
	{
		string firstText = first?.Formula();
		string secondText = second?.Formula();
		string keyword = TokenKeywords.i;
		string itemsText = SequenceHelper.u<Alignment>((IEnumerable<Alignment>)items, StringLookup.Z(-1718199544));
		string text;
		if (!parenthesized)
		{
			text = keyword;
		}
		else
		{
			text = keyword + StringLookup.Z(-1718199544) + TokenKeywords.ZA;
		}
		if (!string.IsNullOrEmpty(itemsText))
		{
			text = text + StringLookup.Z(-1718199544) + itemsText;
		}
		// When first renders null or empty, the clause stands in for first and second's own text
		// is kept. Otherwise first's text is kept and second's text is replaced by the clause.
		if (string.IsNullOrEmpty(firstText))
		{
			firstText = text;
		}
		else
		{
			secondText = text;
		}
		return firstText + StringLookup.Z(-1718205855) + secondText;
	}
}

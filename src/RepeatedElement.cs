/*
 * An immutable function description that holds a repeat count, never below 1, and a flag that adds
 * an XR separator child after the Component. Children builds a new array on each call. Summary
 * uses the joined children only when the count isn't 1; for a count of 1 it returns one of two
 * fixed tokens chosen by the flag.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

internal sealed class RepeatedElement : Ky, IFunctionCollection, Alignment
{
	private readonly int count;

	private readonly bool includeSeparator;

	public RepeatedElement(int count, bool includeSeparator = false)
	{
		this.count = Math.Max(1, count);
		this.includeSeparator = includeSeparator;
	}

	[SpecialName]
	public string GetName()
	{
		return FunctionNames.V;
	}

	[SpecialName]
	public Alignment[] Children()
	{
		List<Alignment> obj = new List<Alignment>
		{
			(Alignment)new Component(count, default(Component.ha))
		};
		if (includeSeparator)
		{
			obj.Add((Alignment)new XR(TokenKeywords.og));
		}
		return obj.ToArray();
	}

	[SpecialName]
	public string Summary()
	{
		if (count != 1)
		{
			return StringHelper.hai(GetName(), SequenceHelper.u<Alignment>(Children(), StringLookup.Z(-1718205729)));
		}
		if (includeSeparator)
		{
			return TokenKeywords.Ug;
		}
		return TokenKeywords.bg;
	}

	public int RepeatCount()
	{
		return count;
	}

	public bool IncludesSeparator()
	{
		return includeSeparator;
	}
}

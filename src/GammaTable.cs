/*
 * Fills its width table with a gamma curve taken from the context's first argument. Entry i is
 * (i/(size−1)) raised to that gamma, so with size 3 and gamma 2 the entries are 0, 0.25 and 1.
 */
using System;
using System.Text;

internal sealed class GammaTable : CharWidths
{
	internal double Gamma = -1.0;

	public GammaTable(WidthContext context, int size)
		: base(context, size)
	{
		this.Gamma = WidthContext.ToDouble(context.GetArgument(0));
		for (int i = 0; i < size; i++)
		{
			this.Widths[i] = (float)Math.Pow((double)i / (double)(size - 1), this.Gamma);
		}
	}

	public override string ToString()
	{
		StringBuilder stringBuilder = new StringBuilder(StringLookup.Get(-1718099717));
		stringBuilder.Append(StringLookup.Get(-1718099822) + this.Gamma.ToString());
		stringBuilder.Append(StringLookup.Get(-1718099572) + this.Widths.Length.ToString());
		return stringBuilder.Append(']').ToString();
	}
}

/*
 * Resamples the data.y source points into colors widths by linear interpolation.
 */
using System;
using System.Text;

internal sealed class InterpolatedSampler : CharWidths
{
	public InterpolatedSampler(WidthContext data, int colors)
		: base(data, colors)
	{
		int pos, idxLo, idxHi;
		Double scale, xNext, xLo, xHi;
		// With data.y = 5 and colors = 4 the step is 4/3, so pos 1 falls at 1.333 and lies a third
		// of the way from source 1 to source 2.
		Double scaler = (Double)(data.y - 1) / (colors - 1);
		for (pos = 0; pos < colors; pos++)
		{
			scale = pos * scaler; xNext = Math.Floor(scale); idxLo = (Int32)xNext; idxHi = (Int32)Math.Ceiling(scale);
			// Whole-number positions, both ends included, copy a source value.
			if (idxLo == idxHi)	
				this.Widths[pos] = (Single)WidthContext.Z(data.hhk(idxLo)); 
			else
			{
				xLo = WidthContext.Z(data.hhk(idxLo)); xHi = WidthContext.Z(data.hhk(idxHi));
				this.Widths[pos] = (Single)(xLo + ((xHi - xLo) * (scale - xNext)));
			}
		}
	}

	public override String ToString()
	{
		return new StringBuilder("Function 4 [").
			Append("Gamut [").Append(this.Widths.Length).Append(']').
			ToString();
	}
}

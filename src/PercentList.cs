/*
 * Writes scale factors as space-separated whole percentages, so 0.5 and 1.257 give "50% 125%", and
 * an empty list writes nothing.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

internal sealed class PercentList : Sx, IWritableNode // truncate   x * 100%
{
	private readonly List<Double> m_scales;

	public PercentList(List<Double> arr) { this.m_scales = arr; }

	public IEnumerable<Double> Scales() { return this.m_scales; }

	public String Text() { return Mw.Z((IWritableNode)this); }

	public void WriteTo(TextWriter tr, WriteContext ym)
	{
		if (this.m_scales.Count > 0)
		{
			PercentList.FormatScale(tr, this.m_scales[0]);
			for (int i = 1; i < this.m_scales.Count; i++)
			{
				tr.Write(@" ");
				PercentList.FormatScale(tr, this.m_scales[i]);
			}
		}
	}

	private static void FormatScale(TextWriter tr, Double scale)
	{
		// Truncation goes toward zero, so 0.999 gives 99 and -0.019 gives -1, and the invariant
		// culture keeps the text independent of locale.
		Double valueInPercent = Math.Truncate(100 * scale);
		String str = valueInPercent.ToString(CultureInfo.InvariantCulture);
		tr.Write(str);
		tr.Write('%');
	}
}

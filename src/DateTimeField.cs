/*
 * Reads and writes time-of-day values as text: each string goes through DateTimeFormatBase.Z and
 * must be consumed in full. The parsed span is anchored on DateTime's zero tick in UTC. From there
 * it becomes milliseconds for ParseValue, a date based on DateTimeFormatBase.bat for ParseDate, or
 * an hh:mm:ss.fff string for FormatTime.
 */
using System;
using System.Globalization;

internal sealed class DateTimeField : DateTimeFormatBase
{
	public DateTimeField(FieldContext context, string format) : base(context, format, true)
	{
	}

	public override FieldValue CreateDateEntry(FieldFormatContext formatContext)
	{
		string text = this.gve().X;
		DateTime? dateTime = DateTimeField.ParseTimeString(text);
		DateTime? dateTime2 = DateTimeField.ParseTimeString(this.gve().I);
		DateTime? dateTime3 = DateTimeField.ParseTimeString(this.gve().O);
		return this.Z(formatContext, text, dateTime, dateTime2, dateTime3);
	}

	public override double? ParseValue(string text)
	{
		DateTime? dateTime = DateTimeField.ParseTimeString(text);
		if (dateTime == null)
		{
			return null;
		}
		DateTime value = dateTime.Value;
		// The span since the zero tick, in milliseconds, so a parsed 1 h 30 min gives 5,400,000.
		return new double?(value.Subtract(default(DateTime)).TotalMilliseconds);
	}

	public override string FormatFromMilliseconds(double milliseconds)
	{
		DateTime dateTime = default(DateTime);
		// Only the time-of-day parts are printed, so whole days are dropped: 90,000,000 ms (25 h)
		// prints as 01:00:00.000.
		DateTime dateTime2 = dateTime.AddMilliseconds(milliseconds);
		return this.FormatTime(dateTime2);
	}

	public override DateTime? ParseDate(string text)
	{
		DateTime? dateTime = DateTimeField.ParseTimeString(text);
		if (dateTime == null)
		{
			return null;
		}
		DateTime bat = DateTimeFormatBase.bat;
		DateTime value = dateTime.Value;
		return new DateTime?(bat.Add(value.Subtract(default(DateTime))));
	}

	public override string FormatTime(DateTime time)
	{
		return string.Format(CultureInfo.InvariantCulture, "{0:00}:{1:00}:{2:00}.{3:000}", new object[]
		{
			time.Hour,
			time.Minute,
			time.Second,
			time.Millisecond
		});
	}

	public override void ShiftByUnits(int units)
	{
		DateTime? dateTime = DateTimeField.ParseTimeString(this.gve().X);
		if (dateTime != null)
		{
			DateTime dateTime2 = dateTime.Value.AddMilliseconds(this.gvf() * (double)units);
			DateTime? dateTime3 = DateTimeField.ParseTimeString(this.gve().I);
			DateTime? dateTime4 = DateTimeField.ParseTimeString(this.gve().O);
			if ((dateTime3 == null || dateTime3.Value <= dateTime2) && (dateTime4 == null || dateTime4.Value >= dateTime2))
			{
				this.gve().G = new DateTime?(dateTime2);
			}
		}
	}

	protected override double GetOffsetBase()
	{
		return 0.0;
	}

	protected override double GetSecondsPerUnit()
	{
		return 60.0;
	}

	protected override double GetMillisecondsPerSecond()
	{
		return 1000.0;
	}

	protected static DateTime? ParseTimeString(string text)
	{
		if (!string.IsNullOrEmpty(text))
		{
			int num = 0;
			TimeSpan? timeSpan = DateTimeFormatBase.Z(text, ref num);
			// Trailing text that the parser leaves makes the whole result null.
			if (timeSpan != null && num == text.Length)
			{
				return new DateTime?(new DateTime(0L, DateTimeKind.Utc).Add(timeSpan.Value));
			}
		}
		return null;
	}
}

/*
 * Resamples the context's T values onto count evenly spaced points by linear interpolation,
 * storing each point scaled and rounded into the base byte array u.
 */
using System;

internal sealed class InterpolatedCurve : Sv
{
    public InterpolatedCurve(WidthContext context, int count, byte scale)
        : base(context, count, scale)
    {
        // Spacing between sample positions. Example: T = 4 and count = 3 give a step of 1.5, so
        // the positions are 0, 1.5 and 3.
        double step = (double)(context.T - 1) / (count - 1);
        for (int i = 0; i < count; i++)
        {
            double position = i * step;
            double lower = Math.Floor(position);
            int lowerIndex = (int)lower;
            int upperIndex = (int)Math.Ceiling(position);
            double value;
            // Integer positions read one value; fractional ones blend their two neighbours, so
            // position 1.5 lands halfway between the values at 1 and 2.
            if (lowerIndex == upperIndex)
            {
                value = WidthContext.Z(context.hhk(lowerIndex));
            }
            else
            {
                double lowerValue = WidthContext.Z(context.hhk(lowerIndex));
                double upperValue = WidthContext.Z(context.hhk(upperIndex));
                value = lowerValue + (upperValue - lowerValue) * (position - lower);
            }
            // Rounds half up: 0.5 × 255 = 127.5 becomes 128.
            base.u[i] = (byte)Math.Floor(value * (double)(int)scale + 0.5);
        }
    }
}

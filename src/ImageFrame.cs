using System;

/// <summary>
/// One value of a TIFF field: an integer or a rational.
/// </summary>
internal sealed class ImageFrame
{
    private readonly double value;

    public ImageFrame(double value)
    {
        this.value = value;
    }

    /// <summary>
    /// The value as an integer, rounded to the nearest.
    /// </summary>
    public int jld()
    {
        return (int)Math.Round(value);
    }
}

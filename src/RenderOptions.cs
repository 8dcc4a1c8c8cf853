using System;

/// <summary>An affine transform (m11, m12, m21, m22, dx, dy) that drawing steps add to.</summary>
internal sealed class RenderOptions
{
	private double m11, m12, m21, m22, dx, dy;

	public RenderOptions(double m11, double m12, double m21, double m22, double dx, double dy)
	{
		this.m11 = m11; this.m12 = m12; this.m21 = m21; this.m22 = m22; this.dx = dx; this.dy = dy;
	}

	public double[] Elements() { return new[] { m11, m12, m21, m22, dx, dy }; }

	/// <summary>Adds a rotation by angle degrees about the centre point.</summary>
	public void Z(double angle, PointPosition center)
	{
		double r = angle * Math.PI / 180.0;
		double cos = Math.Cos(r), sin = Math.Sin(r);
		Z(new RenderOptions(1, 0, 0, 1, -center.X, -center.Y), false);
		Z(new RenderOptions(cos, sin, -sin, cos, 0, 0), false);
		Z(new RenderOptions(1, 0, 0, 1, center.X, center.Y), false);
	}

	/// <summary>Combines with other: applied before this transform when prepend is set, after it otherwise.</summary>
	public void Z(RenderOptions other, bool prepend)
	{
		RenderOptions a = prepend ? other : this;
		RenderOptions b = prepend ? this : other;
		double n11 = a.m11 * b.m11 + a.m12 * b.m21;
		double n12 = a.m11 * b.m12 + a.m12 * b.m22;
		double n21 = a.m21 * b.m11 + a.m22 * b.m21;
		double n22 = a.m21 * b.m12 + a.m22 * b.m22;
		double ndx = a.dx * b.m11 + a.dy * b.m21 + b.dx;
		double ndy = a.dx * b.m12 + a.dy * b.m22 + b.dy;
		m11 = n11; m12 = n12; m21 = n21; m22 = n22; dx = ndx; dy = ndy;
	}
}

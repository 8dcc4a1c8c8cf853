using System;
using SautinSoft.Pdf;
using SautinSoft.Pdf.Content;

/// <summary>
/// An item placed on a page layer, bounded by left (Z), right (C), top (u) and bottom (y) in page
/// units with y up. Items carry the drawing-order id (hzo) and a rotation in whole degrees (hzp).
/// </summary>
internal abstract class LayerItem
{
	private double left;
	private double right;
	private double top;
	private double bottom;
	private uint id;
	private int rotation;

	public double Z() { return left; }
	public void Z(double value) { left = value; }
	public double C() { return right; }
	public void C(double value) { right = value; }
	public double u() { return top; }
	public void u(double value) { top = value; }
	public double y() { return bottom; }
	public void y(double value) { bottom = value; }
	public double M() { return right - left; }
	public double t() { return top - bottom; }
	public uint hzo() { return id; }
	public void Z(uint value) { id = value; }
	public int hzp() { return rotation; }
	public void hzp(int value) { rotation = value; }

	/// <summary>The bounds as a quad from bottom-left to top-right.</summary>
	public PdfQuad hzn() { return new PdfQuad(left, bottom, right, top); }

	/// <summary>Takes the bounds of the quad.</summary>
	public void Z(PdfQuad area)
	{
		left = area.Left;
		right = area.Right;
		top = area.Top;
		bottom = area.Bottom;
	}

	/// <summary>
	/// True when the area overlaps these bounds once both are widened by tolerance on every side.
	/// </summary>
	public bool Z(PdfQuad area, double tolerance)
	{
		return area.Left - tolerance <= right + tolerance && area.Right + tolerance >= left - tolerance
			&& area.Bottom - tolerance <= top + tolerance && area.Top + tolerance >= bottom - tolerance;
	}

	public void SetLeft(double value) { left = value; }
	public void SetRight(double value) { right = value; }
	public void SetTop(double value) { top = value; }
	public void SetBottom(double value) { bottom = value; }
	public double GetLeft() { return left; }
	public double GetRight() { return right; }
	public double GetTop() { return top; }
	public double GetBottom() { return bottom; }
	public void SetId(uint value) { id = value; }
	public uint GetId() { return id; }
	public void SetRotation(int value) { rotation = value; }
	public int GetRotation() { return rotation; }
	public void SetBounds(PdfQuad area) { Z(area); }

	/// <summary>Recomputes the bounds from the item's own content.</summary>
	public virtual void UpdateBounds()
	{
		VOFgu();
	}

	/// <summary>Puts inverted edges back in order after the bounds were rebuilt.</summary>
	protected void VOFgu()
	{
		if (left > right)
		{
			double swap = left; left = right; right = swap;
		}
		if (bottom > top)
		{
			double swap = bottom; bottom = top; top = swap;
		}
	}

	/// <summary>Shifts the item vertically.</summary>
	public virtual void MoveVertically(double offset)
	{
		top += offset;
		bottom += offset;
	}
}

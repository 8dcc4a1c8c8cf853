using System.Collections.Generic;
using SautinSoft.Pdf.Content;

/// <summary>A table row: its height and one entry per grid column.</summary>
internal sealed class mV
{
	private readonly List<Slot> cells = new List<Slot>();
	private double height;

	public List<Slot> iyz() { return cells; }
	public double iza() { return height; }
	public void iza(double value) { height = value; }

	/// <summary>A grid position: the cell covering it and the shading drawn there.</summary>
	internal sealed class Slot
	{
		private readonly eV cell;
		private readonly PdfColor shading;
		private readonly double opacity;

		public Slot(eV cell, PdfColor shading, double opacity)
		{
			this.cell = cell;
			this.shading = shading;
			this.opacity = opacity;
		}

		public eV gsi() { return cell; }
		public PdfColor gsf() { return shading; }
		public double gsg() { return opacity; }
	}
}

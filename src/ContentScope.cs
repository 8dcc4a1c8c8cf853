using System;
using SautinSoft.Pdf.Content;
using SautinSoft.Pdf.Objects;

/// <summary>
/// The graphics state that a visual content element is drawn with: colours, painting flags, text
/// state, the ExtGState parameters and the transform relative to the enclosing group. A null value
/// means "not set" and reads as the value of <see cref="etr"/>.
/// </summary>
internal sealed class ContentScope : IEquatable<ContentScope>
{
	/// <summary>
	/// The initial graphics state of a content stream. Shared: clone it before changing anything.
	/// </summary>
	public static readonly ContentScope etr;

	/// <summary>ExtGState parameters (line width, dash, font, alpha and the rest).</summary>
	public ExtGStateSnapshot u;

	/// <summary>Stroking colour.</summary>
	public PdfColor? C;

	/// <summary>Non-stroking (fill) colour.</summary>
	public PdfColor? y;

	/// <summary>Stroke flag of a painted path.</summary>
	public PdfBoolean k;

	/// <summary>Fill flag of a painted path.</summary>
	public PdfBoolean m;

	/// <summary>Clip flag of a path.</summary>
	public PdfBoolean p;

	/// <summary>Even-odd rule flag for filling and clipping.</summary>
	public PdfBoolean O;

	/// <summary>Character spacing (Tc).</summary>
	public PdfNumber U;

	/// <summary>Word spacing (Tw).</summary>
	public PdfNumber b;

	/// <summary>Horizontal scaling (Tz) as a factor: 1 is 100 percent.</summary>
	public PdfNumber D;

	/// <summary>Text leading (TL).</summary>
	public PdfNumber t;

	/// <summary>Text rendering mode (Tr).</summary>
	public PdfInteger M;

	/// <summary>Text rise (Ts).</summary>
	public PdfNumber e;

	/// <summary>Transform relative to the enclosing group.</summary>
	public PdfMatrix I;

	static ContentScope()
	{
		etr = new ContentScope
		{
			C = PdfColor.FromGray(0.0),
			y = PdfColor.FromGray(0.0),
			U = PdfNumber.Zero,
			b = PdfNumber.Zero,
			D = PdfNumber.Create(1.0),
			t = PdfNumber.Zero,
			M = PdfInteger.Zero2,
			e = PdfNumber.Zero
		};
	}

	/// <summary>
	/// Nothing is painted, clipped or set; the transform is the identity.
	/// </summary>
	public ContentScope()
	{
		u = new ExtGStateSnapshot();
		k = PdfBoolean.False;
		m = PdfBoolean.False;
		p = PdfBoolean.False;
		O = PdfBoolean.False;
		I = PdfMatrix.Identity;
	}

	public static ContentScope Default => etr;

	public ExtGStateSnapshot ExtGState
	{
		get { return u; }
		set { u = value; }
	}

	public PdfColor? StrokeColor
	{
		get { return C; }
		set { C = value; }
	}

	public PdfColor? FillColor
	{
		get { return y; }
		set { y = value; }
	}

	public PdfBoolean IsStroking
	{
		get { return k; }
		set { k = value; }
	}

	public PdfBoolean IsFilling
	{
		get { return m; }
		set { m = value; }
	}

	public PdfBoolean Clip
	{
		get { return p; }
		set { p = value; }
	}

	public PdfBoolean EvenOdd
	{
		get { return O; }
		set { O = value; }
	}

	public PdfMatrix Transform
	{
		get { return I; }
		set { I = value; }
	}

	/// <summary>
	/// A copy whose ExtGState is copied too, so changing the copy leaves this scope unchanged.
	/// </summary>
	public ContentScope Z()
	{
		ContentScope scope = (ContentScope)MemberwiseClone();
		scope.u = u.Clone();
		return scope;
	}

	/// <summary>
	/// The state that a nested content (a form drawn by this element) starts from.
	/// </summary>
	public ContentScope GetPathFormat()
	{
		return Z();
	}

	/// <summary>
	/// Compares every value except the transform.
	/// </summary>
	public bool Equals(ContentScope other)
	{
		if (other == null)
		{
			return false;
		}
		if ((object)this == other)
		{
			return true;
		}
		return object.Equals(C, other.C) && object.Equals(y, other.y) && object.Equals(k, other.k) && object.Equals(m, other.m) && object.Equals(p, other.p) && object.Equals(O, other.O) && object.Equals(U, other.U) && object.Equals(b, other.b) && object.Equals(D, other.D) && object.Equals(t, other.t) && object.Equals(M, other.M) && object.Equals(e, other.e) && u.Equals(other.u);
	}

	public override bool Equals(object obj)
	{
		return Equals(obj as ContentScope);
	}

	public override int GetHashCode()
	{
		return base.GetHashCode();
	}
}

/// <summary>A shape that takes a new fill.</summary>
internal interface xk
{
	void xkFgZ(tk value);
}

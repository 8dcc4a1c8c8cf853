/// <summary>A fill: unset, none (Z()) or a solid colour (Z(colour)).</summary>
internal sealed class tk
{
	private readonly xk owner;
	private bool isSet;
	private ColorValue color;

	public tk(xk owner)
	{
		this.owner = owner;
	}

	public xk Owner() { return owner; }

	/// <summary>True once a fill or no fill was chosen.</summary>
	public bool IsSet() { return isSet; }

	/// <summary>The solid colour, or the empty colour for no fill.</summary>
	public ColorValue Color() { return color; }

	public void Z()
	{
		isSet = true;
		color = ColorValue.q;
	}

	public void Z(ColorValue value)
	{
		isSet = true;
		color = value;
	}

	/// <summary>A copy for another shape.</summary>
	public tk tkFgZ(xk newOwner)
	{
		tk copy = new tk(newOwner);
		copy.isSet = isSet;
		copy.color = color;
		return copy;
	}
}

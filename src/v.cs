using System;

/// <summary>
/// Attaches a description to an enumeration field.
/// </summary>
[AttributeUsage(AttributeTargets.Field)]
internal sealed class v : Attribute
{
	private readonly string description;

	public v(string description)
	{
		this.description = description;
	}

	/// <summary>
	/// Gets the description.
	/// </summary>
	public string Z() => description;
}

/// <summary>What a horizontal position is measured from.</summary>
internal enum rW
{
	Page,
	Margin,
	Column,
	Character
}

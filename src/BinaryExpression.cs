/// <summary>
/// Holds a left and a right operand and renders them as a call to the binary function name, with
/// the operands joined by a looked-up separator. Operands builds a fresh two-element array on every
/// access.
/// </summary>
internal sealed class BinaryExpression : IFunctionCollection, Alignment
{
	private readonly Alignment left;

	private readonly Alignment right;

	public BinaryExpression(Alignment left, Alignment right)
	{
		this.left = left;
		this.right = right;
	}

	public Alignment Right()
	{
		return this.right;
	}

	public Alignment Left()
	{
		return this.left;
	}

	public string FunctionName
	{
		get
		{
			return FunctionNames.Binary;
		}
	}

	public Alignment[] Operands
	{
		get
		{
			return new Alignment[2] { this.left, this.right };
		}
	}

	public string JoinedOperands
	{
		get
		{
			return StringHelper.FormatCall(this.FunctionName, SequenceHelper.Join(this.Operands, StringLookup.Get(-1718205729)));
		}
	}
}

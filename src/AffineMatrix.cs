/// <summary>
/// Wraps an array of doubles as a transform. It reports a function name chosen by whether the array
/// holds six values, exposes each value as a numeric Component operand, and formats those operands
/// into operand text. It also converts itself into a Matrix4x4: a six-value array is first laid out
/// as sixteen values, and any other length is passed through unchanged. For example, [a b c d e f]
/// becomes rows [a c 0 e], [b d 0 f], [0 0 1 0], [0 0 0 1], in that order.
/// </summary>
internal sealed class AffineMatrix : ITransformable, IFunctionCollection, Alignment
{
    private readonly double[] m_items;

    internal AffineMatrix(double[] items)
    {
        m_items = items;
    }

    public string FunctionName
    {
        get
        {
            if (m_items.Length != 6)
                return FunctionNames.J;
            return FunctionNames.T;
        }
    }

    public Alignment[] Operands
    {
        get
        {
            // Builds a new array of new Components on every access, so changing the result leaves
            // m_items untouched.
            var newCopy = new Alignment[m_items.Length];
            for (int i = 0; i < newCopy.Length; i++)
                newCopy[i] = (Alignment)new Component(m_items[i], Component.ha.Number);
            return newCopy;
        }
    }

    public string ToOperandText
    {
        get
        {
            return StringHelper.hai(FunctionName,
                SequenceHelper.u<Alignment>(Operands, StringLookup.Z(-1718205729)));
        }
    }

    public double this[int pN] => m_items[pN];

    public Matrix4x4 ToTransform(ISettingsProvider r5)
    {
        var tmp = m_items;
        if (tmp.Length == 6)
        {
            tmp = new double[]
            {
                m_items[0], m_items[2], 0, m_items[4],
                m_items[1], m_items[3], 0, m_items[5],
                0, 0, 1, 0,
                0, 0, 0, 1
            };
        }

        return new Matrix4x4(tmp);
    }
}

/// <summary>
/// Hash of a sequence of integers, used by the PDF value types.
/// </summary>
internal static class IntArrayHasher
{
	internal static int Z(int[] values) => HashCombiner.Combine(values);

	internal static int Combine(int[] values) => HashCombiner.Combine(values);
}

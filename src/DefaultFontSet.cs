/*
 * DefaultFontSet holds static defaults, among them a family name, fallback names and flags, and an
 * ElementSetMerger. The merger reads a four-sided value in top, right, bottom, left order and
 * converts between four per-side CompositeElements and one CompositeElement whose ItemCollection2
 * items each group the four sides at one position. SplitSet returns the shape that MergeAll takes.
 */
using System.Linq;

internal static class DefaultFontSet
{
    public static string DefaultFamily = StringTable.Constant236;

    public static ColorSpaceRef Merger = new ElementSetMerger();

    public static Alignment FallbackSet = null;

    public static FontFlags DefaultFlags = FontFlags.Default;

    public static string[] FallbackNames = new[] { StringTable.Constant240, StringTable.Constant238, StringTable.Constant239, StringTable.Constant237 };

    sealed class ElementSetMerger : MergerBase, ColorSpaceRef
    {
        public ElementSetMerger() { }

        /// <summary>
        /// DefaultSpaces.Side is used for both the right and the left part.
        /// </summary>
        static readonly ColorSpaceRef sideParser = SequenceHelper.Create(
            DefaultSpaces.Combine(
                SequenceHelper.Create(DefaultSpaces.Top, AlignmentDefaults.Top),
                SequenceHelper.Create(DefaultSpaces.Side, AlignmentDefaults.Right),
                SequenceHelper.Create(DefaultSpaces.Bottom, AlignmentDefaults.Bottom),
                SequenceHelper.Create(DefaultSpaces.Side, AlignmentDefaults.Left)
                )
            );


        public Alignment GetSet(TokenReader reader) { return sideParser.GetSet(reader); }

        /// <summary>
        /// Reads parts 0 to 3; a part that is not a CompositeElement counts as null, and when all
        /// four are null the result is null.
        /// </summary>
        public Alignment MergeAll(Alignment[] parts)
        {
            CompositeElement first, second, third, fourth;

            first = parts[0] as CompositeElement;

            second = parts[1] as CompositeElement;

            third = parts[2] as CompositeElement;

            fourth = parts[3] as CompositeElement;

            if (first != null || second != null || third != null || fourth != null)
                return CombineComponents(first, second, third, fourth);

            return null;
        }

        public Alignment[] SplitSet(Alignment set)
        {
            CompositeElement composite;

            composite = set as CompositeElement;

            // A set that is not a CompositeElement cannot be split, so the result is null.
            if (composite != null)
                return new Alignment[] { ExtractComponent(composite, 0), ExtractComponent(composite, 1), ExtractComponent(composite, 2), ExtractComponent(composite, 3) };

            return null;
        }
        

        private static Alignment ExtractComponent(CompositeElement composite, int index)
        {
            // Items that are not ItemCollection2 are skipped; for [a,b,c,d] and [e,f,g,h], index 1
            // gives a composite of b and f.
            var components = composite.GetItems().OfType<ItemCollection2>().Select(z => z.GetItems()[index]);

            if (components.Any())
                return new CompositeElement(components.ToArray());

            return null;
        }


        private static Alignment CombineComponents(CompositeElement first, CompositeElement second, CompositeElement third, CompositeElement fourth)
        {
            Alignment[] source, combined;

            // The first non-null side sets the number of positions, and shorter or missing sides
            // fill the remaining slots with null.
            source = (first ?? second ?? third ?? fourth).GetItems();

            combined = new Alignment[source.Length];

            for (int i = 0; i < source.Length; i++)
                combined[i] = new ItemCollection2(new Alignment[] { GetItemAt(first, i), GetItemAt(second, i), GetItemAt(third, i), GetItemAt(fourth, i) }, null);

            return new CompositeElement(combined);
        }

        private static Alignment GetItemAt(CompositeElement composite, int index)
        {
            // Yields null for a missing side or an index past its end.
            if (composite != null && index < composite.GetItems().Length)
                return composite.GetItems()[index];

            return null;
        }
    }
}

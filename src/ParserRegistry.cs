/*
 * Holds shared, mutable parser defaults: a separator, a parser, a null default result, Center
 * priority, and five known tokens. The parser is a ResolverAdapter that hands reading to a parser
 * combined from DefaultSpaces.eem and a CompositeParser. It also converts between a
 * CompositeResult and a five-slot Alignment array. CompositeParser loops over the reader, filling
 * each missing part, until a pass moves the reader no further.
 */
using System;
using String = System.String;

internal static class ParserRegistry
{
    public static String DefaultSeparator = StringTable.Constant046;

    public static ColorSpaceRef ResolverParser = new ResolverAdapter();

    public static Alignment DefaultResult = null;

    public static FontFlags DefaultPriority = FontFlags.Center;

    public static String[] KnownTokens = new String[] { StringTable.Constant047, StringTable.Constant048, StringTable.Constant050, StringTable.Constant049, StringTable.Constant051 };

    private sealed class ResolverAdapter : MergerBase, ColorSpaceRef
    {
        /// <summary>
        /// This is built once per type through DefaultSpaces.Z and shared by every adapter
        /// instance.
        /// </summary>
        private static readonly ColorSpaceRef parser =
            DefaultSpaces.Z(new ColorSpaceRef[] { DefaultSpaces.eem, new CompositeParser() });

        public Alignment Resolve(TokenReader reader)
        {
            return parser.NAFgZ(reader);
        }

        Alignment ColorSpaceRef.NAFgZ(TokenReader reader) => Resolve(reader);

        /// <summary>
        /// The array must have at least five entries or indexing throws. Null is returned only when
        /// all five are null. Otherwise the slots reach CompositeResult in the order 3, 2, 4, 0, 1.
        /// </summary>
        public Alignment Combine(Alignment[] values)
        {
            Alignment first = values[0];
            Alignment second = values[1];
            Alignment third = values[2];
            Alignment fourth = values[3];
            Alignment fifth = values[4];
            if (first != null || second != null || third != null || fourth != null ||
                fifth != null)
                return new CompositeResult(fourth, third, fifth, first, second);
            return null;

        }

        Alignment MergerBase.oAFgZ(Alignment[] values) => Combine(values);

        /// <summary>
        /// A CompositeResult gives its five parts from y, U, u, Z and C in that order. A
        /// Uy&lt;object&gt; goes alone into index 3, and any other value, including null, gives
        /// null.
        /// </summary>
        public Alignment[] Split(Alignment value)
        {
            CompositeResult composite = value as CompositeResult;
            if (composite != null)
                return new Alignment[]
                {
                    composite.y(), composite.U(), composite.u(), composite.Z(), composite.C()
                };
            if (value is Uy<object>)
            {
                Uy<object> single = (Uy<object>)(object)value;
                return new Alignment[]
                {
                    null, null, null, (Alignment)single, null
                };
            }
            return null;
        }

        Alignment[] MergerBase.oAFgZ(Alignment value) => Split(value);
    }

    private sealed class CompositeParser : ColorSpaceRef
    {
        /// <summary>
        /// Each pass tries only the parts that are still null. The loop ends when irh() is the same
        /// before and after a pass. For example, if the first pass fills everything it can and the
        /// second pass reads nothing, the position stays put and the loop exits.
        /// </summary>
        public Alignment Parse(TokenReader reader)
        {
            Alignment first = null;
            Alignment second = null;
            Alignment third = null;
            Alignment fourth = null;
            Alignment fifth = null;
            Alignment sixth = null;
            int position;
            do
            {
                position = reader.irh();

                if (first == null)
                {
                    first = F2.gvc(reader);
                    ReaderHelper.u(reader);
                }

                if (second == null)
                {
                    second = F2.gva(reader);
                    char next = ReaderHelper.u(reader);
                    // Third is read only after a non-null second followed by '/', and fourth only
                    // after a second '/'. A missing fourth after that slash makes the whole parse
                    // return null.
                    if (second != null && next == '/')
                    {
                        ReaderHelper.C(reader);
                        third = F2.Z<Alignment>(reader, new System.Func<TokenReader, Alignment>(TokenSource.u));

                        next = ReaderHelper.u(reader);
                        if (third != null && next == '/')
                        {
                            ReaderHelper.C(reader);
                            fourth = F2.Z<Alignment>(reader, new System.Func<TokenReader, Alignment>(TokenSource.D));
                            if (fourth == null)
                                return null;
                            ReaderHelper.u(reader);
                        }
                    }
                }

                if (fifth == null)
                {
                    // The fifth and sixth parts use the same keyword set, so a second matching
                    // keyword fills sixth and is merged with fifth by Join.
                    fifth = TokenParserExtensions.ReadKeywordValue<Un>(reader, i2.c);
                    ReaderHelper.u(reader);
                }

                if (sixth == null)
                {
                    sixth = TokenParserExtensions.ReadKeywordValue<Un>(reader, i2.c);
                    ReaderHelper.u(reader);
                }

            }
            while (position != reader.irh());

            return new CompositeResult(first, second, third, fourth, Join(fifth, sixth));
        }

        Alignment ColorSpaceRef.NAFgZ(TokenReader reader) => Parse(reader);

        /// <summary>
        /// A null first gives null even when second is set. Two non-null values become an
        /// ItemCollection2 of both.
        /// </summary>
        private static Alignment Join(Alignment first, Alignment second)
        {
            if (first == null) return null;
            if (second == null) return first;
            return new ItemCollection2(new Alignment[] { first, second }, null);
        }
    }
}

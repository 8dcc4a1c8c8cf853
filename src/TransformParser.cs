/*
 * Parses one transform function call from a token reader. It reads a function name, checks that
 * the next character is '(' and, if the name has a parser, runs ReaderHelper.C on the reader and
 * calls that parser. Each parser reads comma-separated arguments and a closing ')' and builds an
 * IR, AffineMatrix, eR, kR, TransferFunctionSet or TransformWrapper. It returns null when the
 * arguments don't fit. An unknown name or a missing '(' passes the starting position to
 * ReaderHelper.ijz and returns null.
 */
using System;
using System.Collections.Generic;

internal static class TransformParser
{
    /// <summary>
    /// Names are matched with the dictionary's default string comparer, which is ordinal and
    /// case-sensitive. Several entries share one helper and differ only in the fixed values they
    /// pass.
    /// </summary>
    static readonly Dictionary<string, Func<TokenReader, ITransformable>> parsers = new Dictionary<string, Func<TokenReader, ITransformable>>()
    {
        {
            FunctionNames.j,
            ParseOffsetPair
        },
        {
            FunctionNames.i,
            ParseOffsetFirst
        },
        {
            FunctionNames.W,
            ParseOffsetSecond
        },
        {
            FunctionNames.T,
            ParseMatrix6
        },
        {
            FunctionNames.J,
            ParseMatrix16
        },
        {
            FunctionNames.g,
            ParseAxisDefault
        },
        {
            FunctionNames.n,
            ParseAxis
        },
        {
            FunctionNames.Q,
            ParseAxisX
        },
        {
            FunctionNames.r,
            ParseAxisY
        },
        {
            FunctionNames.h,
            ParseAxisZ
        },
        {
            FunctionNames.Y,
            ParseScale2
        },
        {
            FunctionNames.s,
            ParseScale3
        },
        {
            FunctionNames.w,
            ParseScaleX
        },
        {
            FunctionNames.R,
            ParseScaleY
        },
        {
            FunctionNames.F,
            ParseScaleZ
        },
        {
            FunctionNames.A,
            ParseTransferPair
        },
        {
            FunctionNames.K,
            ParseTransferTriple
        },
        {
            FunctionNames.X,
            ParseTransferFirst
        },
        {
            FunctionNames.P,
            ParseTransferSecond
        },
        {
            FunctionNames.G,
            ParseTransferThird
        },
        {
            FunctionNames.L,
            ParseWrapper
        }
    };

    public static ITransformable ParseShape(this TokenReader reader)
    {
        // The position is saved before the name is read, so that a failed match can hand it to
        // ijz.
        int position = reader.irh();
        string name = TokenParserExtensions.ReadToken(reader);
        // A null name or any next character other than '(' skips the table lookup.
        if (name != null && reader.Z() == '(')
        {
            Func<TokenReader, ITransformable> parser = null;
            if (parsers.TryGetValue(name, out parser))
            {
                ReaderHelper.C(reader);
                // A parser's null result is returned as it is; ijz runs only when no parser was
                // called, so a failed argument list leaves the reader where that parser stopped.
                return parser(reader);
            }
        }
        ReaderHelper.ijz(reader, position);
        return null;
    }

    static IR ParseOffsetPair(TokenReader reader)
    {
        // This needs two Alignment values from TokenSource.U, separated by ',' and followed by
        // ')'. All four reads happen before any check, so a bad first value still consumes the
        // rest.
        Alignment first     = TokenSource.U(reader);
        char separator      = ReaderHelper.ika(reader);
        Alignment second    = TokenSource.U(reader);
        char closing        = ReaderHelper.ika(reader);
        if (first != null && second != null && separator == ',' && closing == ')')
        {
            return new IR(first, second);
        }
        return null;
    }

    static IR ParseOffsetFirst(TokenReader reader)
    {
        Alignment value = TokenSource.U(reader);
        char closing    = ReaderHelper.ika(reader);
        if (value != null && closing == ')')
        {
            // The missing slot stays null. The next parser mirrors this with the value in the
            // second slot.
            return new IR(value, null);
        }
        return null;
    }

    static IR ParseOffsetSecond(TokenReader reader)
    {
        Alignment value = TokenSource.U(reader);
        char closing    = ReaderHelper.ika(reader);
        if (value != null && closing == ')')
        {
            return new IR(null, value);
        }
        return null;
    }

    static AffineMatrix ParseMatrix6(TokenReader reader)
    {
        return ParseMatrix(reader, 6);
    }

    static AffineMatrix ParseMatrix16(TokenReader reader)
    {
        return ParseMatrix(reader, 16);
    }

    static AffineMatrix ParseMatrix(TokenReader reader, int count)
    {
        // This reads exactly count numbers separated by commas, then ')'; for example, count 6
        // with 1,0,0,1,5,7) fills all six values. A non-comma separator or a failed number stops
        // the loop with read below count, giving null. Seven numbers also fail, because the
        // seventh comma is then read as the closing character.
        double[] values = new double[count];
        double? number  = NumericTokenReader.ReadDouble(reader);
        if (number != null)
        {
            values[0] = number.Value;
            int       read = 1;
            while (read < values.Length)
            {
                char separator                  = ReaderHelper.ika(reader);
                number = NumericTokenReader.ReadDouble(reader);
                if (separator != ',' || number == null)
                {
                    break;
                }
                values[read++] = number.Value;
            }
            char closing = ReaderHelper.ika(reader);
            if (read == count && closing == ')')
            {
                return new AffineMatrix(values);
            }
        }
        return null;
    }

    static eR ParseAxisDefault(TokenReader reader)
    {
        // The axis components are NaN here, while the X, Y and Z variants pass unit axes such as
        // (1, 0, 0).
        return ParseAxisAngle(reader, double.NaN, double.NaN, double.NaN);
    }

    static eR ParseAxis(TokenReader reader)
    {
        double? x          = NumericTokenReader.ReadDouble(reader);
        char    separator1 = ReaderHelper.ika(reader);
        double? y          = NumericTokenReader.ReadDouble(reader);
        char    separator2 = ReaderHelper.ika(reader);
        double? z          = NumericTokenReader.ReadDouble(reader);
        char    separator3 = ReaderHelper.ika(reader);
        // All three separators must be ','. The third is the comma between the z number and the
        // angle, which ParseAxisAngle then reads.
        if (x != null && y != null && z != null && separator1 == separator2 && separator1 == separator3 && separator1 == ',')
        {
            return ParseAxisAngle(reader, x.Value, y.Value, z.Value);
        }
        return null;
    }

    static eR ParseAxisX(TokenReader reader)
    {
        return ParseAxisAngle(reader, 1.0, 0.0, 0.0);
    }

    static eR ParseAxisY(TokenReader reader)
    {
        return ParseAxisAngle(reader, 0.0, 1.0, 0.0);
    }

    static eR ParseAxisZ(TokenReader reader)
    {
        return ParseAxisAngle(reader, 0.0, 0.0, 1.0);
    }

    static eR ParseAxisAngle(TokenReader reader, double x, double y, double z)
    {
        // The angle is read by TokenSource.U and must be followed directly by ')'.
        Alignment angle = TokenSource.U(reader);
        char closing    = ReaderHelper.ika(reader);
        if (angle != null && closing == ')')
        {
            return new eR(x, z, y, angle);
        }
        return null;
    }

    static kR ParseScale2(TokenReader reader)
    {
        // This takes one or two numbers, and the third factor is fixed at 1.0. A missing second
        // number copies the first, so 2) gives (2, 2, 1) and 2,3) gives (2, 3, 1).
        double? x      = NumericTokenReader.ReadDouble(reader);
        char    next   = ReaderHelper.ika(reader);
        if (x != null)
        {
            double? y = default(double?);
            if (next == ',')
            {
                y    = NumericTokenReader.ReadDouble(reader);
                next = ReaderHelper.ika(reader);
            }
            if (next == ')')
            {
                double first = x.Value;
                double? second = y;
                return new kR(first, second ?? x.Value, 1.0);
            }
        }
        return null;
    }

    static kR ParseScale3(TokenReader reader)
    {
        // This works like ParseScale2 with an optional third number, where a missing y or z copies
        // x. So 2) gives (2, 2, 2), 2,3) gives (2, 3, 2) and 2,3,4) gives (2, 3, 4).
        double? x    = NumericTokenReader.ReadDouble(reader);
        char    next = ReaderHelper.ika(reader);
        if (x != null)
        {
            double? y = default(double?);
            double? z = default(double?);
            if (next == ',')
            {
                y    = NumericTokenReader.ReadDouble(reader);
                next = ReaderHelper.ika(reader);
                // A comma that is not followed by a valid second number returns null at once.
                if (y == null)
                {
                    return null;
                }
                if (next == ',')
                {
                    z    = NumericTokenReader.ReadDouble(reader);
                    next = ReaderHelper.ika(reader);
                }
            }
            if (next == ')')
            {
                double first = x.Value;
                double? second = y;
                double   scaleY = second ?? x.Value;
                double? third  = z;
                return new kR(first, scaleY, third ?? x.Value);
            }
        }
        return null;
    }

    static kR ParseScaleX(TokenReader reader)
    {
        // Single-axis scales set the other two factors to 1.0; for example, ParseScaleY with 3)
        // gives (1, 3, 1).
        double? value = NumericTokenReader.ReadDouble(reader);
        char closing  = ReaderHelper.ika(reader);
        if (value != null && closing == ')')
        {
            return new kR(value.Value, 1.0, 1.0);
        }
        return null;
    }

    static kR ParseScaleY(TokenReader reader)
    {
        double? value = NumericTokenReader.ReadDouble(reader);
        char closing  = ReaderHelper.ika(reader);
        if (value != null && closing == ')')
        {
            return new kR(1.0, value.Value, 1.0);
        }
        return null;
    }

    static kR ParseScaleZ(TokenReader reader)
    {
        double? value = NumericTokenReader.ReadDouble(reader);
        char closing  = ReaderHelper.ika(reader);
        if (value != null && closing == ')')
        {
            return new kR(1.0, 1.0, value.Value);
        }
        return null;
    }

    static TransferFunctionSet ParseTransferPair(TokenReader reader)
    {
        // The arguments come from TokenSource.D rather than U. An absent second value stays null
        // instead of copying the first, as the scales do.
        Alignment first = TokenSource.D(reader);
        char next       = ReaderHelper.ika(reader);
        if (first != null)
        {
            Alignment second = null;
            if (next == ',')
            {
                second = TokenSource.D(reader);
                next   = ReaderHelper.ika(reader);
            }
            if (next == ')')
            {
                return new TransferFunctionSet(first, second, null);
            }
        }
        return null;
    }

    static TransferFunctionSet ParseTransferTriple(TokenReader reader)
    {
        // This takes up to three D values, and the third may be absent and stay null, so a,b)
        // gives (a, b, null). A comma without a valid second value returns null.
        Alignment first = TokenSource.D(reader);
        char next       = ReaderHelper.ika(reader);
        if (first != null)
        {
            Alignment second = null;
            Alignment third  = null;
            if (next == ',')
            {
                second = TokenSource.D(reader);
                next   = ReaderHelper.ika(reader);
                if (second == null)
                {
                    return null;
                }
                if (next == ',')
                {
                    third = TokenSource.D(reader);
                    next  = ReaderHelper.ika(reader);
                }
            }
            if (next == ')')
            {
                return new TransferFunctionSet(first, second, third);
            }
        }
        return null;
    }

    static TransferFunctionSet ParseTransferFirst(TokenReader reader)
    {
        // This parser and the two after it each place their single value in one slot of the set
        // and leave the other two null.
        Alignment value = TokenSource.D(reader);
        char closing    = ReaderHelper.ika(reader);
        if (value != null && closing == ')')
        {
            return new TransferFunctionSet(value, null, null);
        }
        return null;
    }

    static TransferFunctionSet ParseTransferSecond(TokenReader reader)
    {
        Alignment value = TokenSource.D(reader);
        char closing    = ReaderHelper.ika(reader);
        if (value != null && closing == ')')
        {
            return new TransferFunctionSet(null, value, null);
        }
        return null;
    }

    static TransferFunctionSet ParseTransferThird(TokenReader reader)
    {
        Alignment value = TokenSource.D(reader);
        char closing    = ReaderHelper.ika(reader);
        if (value != null && closing == ')')
        {
            return new TransferFunctionSet(null, null, value);
        }
        return null;
    }

    static ITransformable ParseWrapper(TokenReader reader)
    {
        // The single argument is read by TokenSource.t and wrapped in a TransformWrapper only when
        // ')' follows it.
        Alignment value = TokenSource.t(reader);
        char closing    = ReaderHelper.ika(reader);
        if (value != null && closing == ')')
        {
            return new TransformWrapper(value);
        }
        return null;
    }
}

/*
 * Evaluates a PDF PostScript calculator function. The constructor decodes the function's stream
 * once and compiles its tokens into a flat instruction array. Each Evaluate clamps the inputs to
 * the domain, pushes them, runs the program, then pops the outputs and clamps them to the range.
 * Procedures become If or IfElse instructions holding jump targets into that array, and Execute
 * recurses into each branch it takes until that branch's End. The operand stack is a fixed array:
 * pushes that would overflow are dropped, and pops on an empty stack give 0 or false instead of
 * throwing.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using SautinSoft.Pdf.Objects;

internal sealed partial class PostScriptFunction : PdfFunction
{
    public override FunctionKind GetFunctionType() => FunctionKind.PostScript;

    /// <summary>
    /// Range lists a minimum and maximum per output, so half its length is the output count; for
    /// example Range [0 1 0 1 0 1] gives 3.
    /// </summary>
    public override int GetOutputCount() => ((PdfArray)DictionaryChain.GetEntryResolved(this.GetDictionary(), PdfName.Range, new[] { PdfBasicObjectType.Array })).Count / 2;

    public override double[] Evaluate(double[] inputs)
    {
        double[] outputs = new double[GetOutputCount()];
        int inputCount = GetDomainPairCount();
        double[] domain = GetDomain();
        // Required before each run, because the previous Execute left the cursor at the program's
        // end and may have left values on the stack.
        calculator.Reset();
        // Only the first inputCount inputs are pushed, first input deepest; an inputs array
        // shorter than that throws IndexOutOfRangeException.
        for (int i = 0; i < inputCount; i++)
            calculator.PushNumber(Clamp(inputs[i], domain[i * 2], domain[i * 2 + 1]));
        calculator.Execute();
        double[] range = GetRange();
        // Popped from last to first because the program leaves the first output deepest; a final
        // stack of 0.2 0.7 gives [0.2, 0.7]. Missing values pop as 0 before clamping.
        for (int i = outputs.Length - 1; i >= 0; i--)
            outputs[i] = Clamp(calculator.PopNumber(), range[i * 2], range[i * 2 + 1]);
        return outputs;
    }

    public static PostScriptFunction Create(PdfDictionary dictionary) => dictionary.GetOrCreate(() => new PostScriptFunction(dictionary));

    /// <summary>
    /// Compiling here means the parse cost is paid once, and the decoded stream is closed before
    /// any evaluation.
    /// </summary>
    private PostScriptFunction(PdfDictionary dictionary) : base(dictionary)
    {
        using var stream = dictionary.Stream.Open(PdfStreamDataMode.Read, PdfStreamDataState.Decoded);
        calculator = new PostScriptCalculator(new CalculatorTokenReader(stream));
    }

    private readonly PostScriptCalculator calculator;

    private sealed partial class PostScriptCalculator
    {
        /// <summary>
        /// Reset must follow the stack allocation because it clears the stack. It also rewinds the
        /// cursor that Load left past the last instruction.
        /// </summary>
        public PostScriptCalculator(CalculatorTokenReader reader)
        {
            Load(reader);
            stack = new StackValue[100];
            Reset();
        }

        /// <summary>
        /// Grows the array by 64 slots at a time until index fits; for example index 130 with
        /// length 64 grows it to 128, then 192.
        /// </summary>
        private void EnsureCapacity(ushort index)
        {
            while (index >= instructions.Length)
            {
                var array = new Instruction[instructions.Length + 64];
                instructions.CopyTo(array, 0);
                instructions = array;
            }
        }

        /// <summary>
        /// Compiles tokens recursively until a closing brace or the end of input. A procedure's
        /// first slot is reserved for an If or IfElse, whose targets are filled in once its body,
        /// and an optional second body, are compiled. Load skips the first token, so the outermost
        /// closing brace emits the program's final End.
        /// </summary>
        private void Parse(CalculatorTokenReader reader)
        {
            // Deep nesting throws InsufficientExecutionStackException instead of overflowing the
            // thread stack.
            RuntimeHelpers.EnsureSufficientExecutionStack();
            while (reader.MoveNext())
            {
                // Any other token kind matches no case and emits nothing.
                switch (reader.GetTokenKind())
                {
                    case CalculatorTokenReader.TokenKind.Number:
                        {
                            EnsureCapacity(cursor);
                            instructions[cursor].Kind = InstructionKind.Number;
                            instructions[cursor].Value = reader.GetNumber();
                            cursor++;
                            break;
                        }
                    case CalculatorTokenReader.TokenKind.BeginProcedure:
                        {
                            EnsureCapacity(cursor);
                            var start = cursor;
                            cursor++;
                            Parse(reader);
                            // Reads the token after the body. Another opening brace starts the
                            // second branch; any other token, normally the if operator, is
                            // consumed here and never compiled.
                            reader.MoveNext();
                            if (reader.GetTokenKind() == CalculatorTokenReader.TokenKind.BeginProcedure)
                            {
                                instructions[start].Kind = InstructionKind.IfElse;
                                // For { A } { B } ifelse starting at slot 5, with A at 6 and its
                                // End at 7, the second body begins at 8, so JumpTarget is 8. After
                                // B's End at 9, EndTarget is 10.
                                instructions[start].JumpTarget = cursor;
                                Parse(reader);
                                // Consumes the token after the second body, normally the ifelse
                                // operator, so it is not compiled as an operator.
                                reader.MoveNext();
                            }
                            else
                                instructions[start].Kind = InstructionKind.If;
                            instructions[start].EndTarget = cursor;
                            break;
                        }
                    // Each body ends with End, which returns Execute's recursive call to the If or
                    // IfElse that entered it.
                    case CalculatorTokenReader.TokenKind.EndProcedure:
                        {
                            EnsureCapacity(cursor);
                            instructions[cursor].Kind = InstructionKind.End;
                            cursor++;
                            return;
                        }
                    // The operator's position in OperatorNames, matched ignoring case, is cast
                    // straight to OperatorCode, so the name order must follow the enum. Unknown
                    // names emit nothing.
                    case CalculatorTokenReader.TokenKind.Operator:
                        {
                            string text = reader.GetText();
                            int index = 0;
                            while (index < OperatorNames.Length)
                            {
                                if (OperatorNames[index].Equals(text, StringComparison.OrdinalIgnoreCase))
                                {
                                    EnsureCapacity(cursor);
                                    instructions[cursor].Kind = InstructionKind.Operator;
                                    instructions[cursor].Operator = (OperatorCode)(byte)index;
                                    cursor++;
                                    break;
                                }
                                index++;
                            }
                            break;
                        }
                }
            }
        }

        private void Load(CalculatorTokenReader reader)
        {
            cursor = 0;
            instructions = new Instruction[64];
            reader.MoveNext();
            Parse(reader);
        }

        /// <summary>
        /// The check is stackPointer + count &lt; 100, so at most 99 values fit; at stackPointer
        /// 99, pushing one more counts as overflow. A negative count also counts as overflow.
        /// </summary>
        private bool IsOverflow(int count) => count < 0 || !(stackPointer + count < 100);

        /// <summary>
        /// True for a negative count or when fewer than count values are on the stack.
        /// </summary>
        private bool IsUnderflow(int count) { return count < 0 || stackPointer - count < 0; }

        /// <summary>
        /// An empty stack reports Number, so typed operators then take their numeric path.
        /// </summary>
        private ValueKind PeekKind() => IsUnderflow(1) ? ValueKind.Number : stack[stackPointer - 1].Kind;

        /// <summary>
        /// When the stack is full, the value is dropped without error.
        /// </summary>
        public void PushNumber(double value)
        {
            if (IsOverflow(1))
                return;
            stack[stackPointer].Kind = ValueKind.Number;
            stack[stackPointer].Number = value;
            stackPointer++;
        }

        private void PushBoolean(bool value)
        {
            if (IsOverflow(1))
                return;
            stack[stackPointer].Kind = ValueKind.Boolean;
            stack[stackPointer].Flag = value;
            stackPointer++;
        }

        /// <summary>
        /// Underflow yields 0; popping only moves the pointer and leaves the slot's old contents in
        /// place.
        /// </summary>
        public double PopNumber() => IsUnderflow(1) ? 0.0 : stack[--stackPointer].Number;

        /// <summary>
        /// Underflow yields false. Flag shares byte 1 with Number, so popping a number slot reads
        /// the first byte of its double.
        /// </summary>
        private bool PopBoolean() => !IsUnderflow(1) && stack[--stackPointer].Flag;

        /// <summary>
        /// Duplicates the top count values in order: 1 2 3 with count 2 becomes 1 2 3 2 3. Count 0
        /// changes nothing. A negative count, too few values or too little room also leave the
        /// stack unchanged.
        /// </summary>
        private void Copy(int count)
        {
            if (IsUnderflow(count) || IsOverflow(count))
                return;
            Array.Copy(stack, stackPointer - count, stack, stackPointer, count);
            stackPointer += count;
        }

        /// <summary>
        /// Rotates the top count values up by shift places, one place per loop pass. For count 3
        /// and shift -1, shift becomes 3 - 1 % 3 = 2; one pass turns 1 2 3 into 3 1 2, and a second
        /// into 2 3 1. The count == 0 check also keeps the modulo from dividing by zero.
        /// </summary>
        private void Roll(int count, int shift)
        {
            if (IsUnderflow(count) || shift == 0 || count == 0)
                return;
            // Shifts of count or more wrap around; count 3 with shift 4 becomes 1.
            if (shift >= 0)
                shift %= count;
            else
            {
                shift = -shift % count;
                if (shift != 0)
                    shift = count - shift;
            }
            for (var i = 0; i < shift; i++)
            {
                var top = stack[stackPointer - 1];
                Array.Copy(stack, stackPointer - count, stack, stackPointer - count + 1, count - 1);
                stack[stackPointer - count] = top;
            }
        }

        /// <summary>
        /// Pushes a copy of the value depth places below the top, so depth 0 duplicates the top and
        /// 1 2 3 with depth 2 pushes 1. A negative depth, too shallow a stack or a full stack leave
        /// it unchanged.
        /// </summary>
        private void Index(int depth)
        {
            if (IsOverflow(1) || depth < 0 || IsUnderflow(depth + 1))
                return;
            stack[stackPointer] = stack[stackPointer - depth - 1];
            stackPointer++;
        }

        /// <summary>
        /// Runs from the cursor until an End or the end of the array. A taken If recurses into its
        /// body and comes back with the cursor just past the body's End, which is EndTarget. IfElse
        /// recurses into the chosen branch, then jumps to EndTarget to skip the other branch.
        /// </summary>
        public void Execute()
        {
            RuntimeHelpers.EnsureSufficientExecutionStack();
            while (cursor < instructions.Length)
            {
                switch (instructions[cursor].Kind)
                {
                    case InstructionKind.Number:
                        PushNumber(instructions[cursor++].Value);
                        break;

                    case InstructionKind.If:
                        if (PopBoolean())
                        {
                            cursor++;
                            Execute();
                        }
                        else
                            cursor = instructions[cursor].EndTarget;
                        break;

                    case InstructionKind.IfElse:
                        {
                            var end = instructions[cursor].EndTarget;
                            if (PopBoolean())
                                cursor++;
                            else
                                cursor = instructions[cursor].JumpTarget;
                            Execute();
                            cursor = end;
                            break;
                        }

                    case InstructionKind.End:
                        cursor++;
                        return;

                    case InstructionKind.Operator:
                        // The cursor moves past the operator before it runs. Binary operators pop
                        // the right operand first, because it is on top.
                        switch (instructions[cursor++].Operator)
                        {
                            case OperatorCode.Abs:
                                PushNumber(Math.Abs(PopNumber()));
                                break;
                            case OperatorCode.Add:
                                PushNumber(PopNumber() + PopNumber());
                                break;

                            // The top value's kind picks the mode: booleans combine logically, and
                            // numbers are truncated to int and combined bit by bit.
                            case OperatorCode.And:
                                if (PeekKind() == ValueKind.Boolean)
                                    PushBoolean(PopBoolean() && PopBoolean());
                                else
                                {
                                    int right = (int)PopNumber();
                                    int left = (int)PopNumber();
                                    PushNumber(left & right);
                                }
                                break;
                            case OperatorCode.Atan:
                                {
                                    double denominator = PopNumber();
                                    double numerator = PopNumber();
                                    // Gives degrees in the range 0 to 360: numerator -1 with
                                    // denominator 0 gives atan2 = -90, which becomes 270.
                                    double angle = Math.Atan2(numerator, denominator) * 180.0 / Math.PI;
                                    if (angle < 0.0)
                                        angle += 360.0;
                                    PushNumber(angle);
                                    break;
                                }

                            case OperatorCode.Bitshift:
                                {
                                    var shift = (int)PopNumber();
                                    var value = (int)PopNumber();
                                    // A positive shift moves left and a negative shift moves
                                    // right, keeping the sign: 1 3 gives 8, and -8 -1 gives -4. C#
                                    // uses only the low five bits of the shift count.
                                    if (shift > 0)
                                        PushNumber(value << shift);
                                    else if (shift < 0)
                                        PushNumber(value >> -shift);
                                    else
                                        PushNumber(value);
                                    break;
                                }

                            case OperatorCode.Ceiling:
                                PushNumber(Math.Ceiling(PopNumber()));
                                break;
                            case OperatorCode.Copy:
                                Copy((int)PopNumber());
                                break;

                            // Angles for cos and sin are in degrees and are converted to radians
                            // for Math.
                            case OperatorCode.Cos:
                                {
                                    double degrees = PopNumber();
                                    PushNumber(Math.Cos(degrees * Math.PI / 180.0));
                                    break;
                                }

                            // The cast to int truncates toward zero, so -2.7 becomes -2.
                            case OperatorCode.Cvi:
                                PushNumber((int)PopNumber());
                                break;

                            // Values are already stored as doubles, so this pops and pushes the
                            // same number.
                            case OperatorCode.Cvr:
                                PushNumber(PopNumber());
                                break;

                            // Double division by zero gives infinity or NaN rather than throwing.
                            case OperatorCode.Div:
                                {
                                    double right = PopNumber();
                                    double left = PopNumber();
                                    PushNumber(left / right);
                                    break;
                                }

                            case OperatorCode.Dup:
                                Copy(1);
                                break;

                            // The top value's kind chooses whether booleans or numbers are
                            // compared.
                            case OperatorCode.Eq:
                                if (PeekKind() == ValueKind.Boolean)
                                    PushBoolean(PopBoolean() == PopBoolean());
                                else
                                    PushBoolean(PopNumber() == PopNumber());
                                break;

                            // A one-place roll of two values swaps them.
                            case OperatorCode.Exch:
                                Roll(2, 1);
                                break;

                            case OperatorCode.Exp:
                                {
                                    double exponent = PopNumber();
                                    double value = PopNumber();
                                    PushNumber(Math.Pow(value, exponent));
                                    break;
                                }

                            case OperatorCode.False:
                                PushBoolean(false);
                                break;

                            case OperatorCode.Floor:
                                PushNumber(Math.Floor(PopNumber()));
                                break;

                            case OperatorCode.Ge:
                                {
                                    double right = PopNumber();
                                    double left = PopNumber();
                                    PushBoolean(left >= right);
                                    break;
                                }

                            case OperatorCode.Gt:
                                {
                                    double right = PopNumber();
                                    double left = PopNumber();
                                    PushBoolean(left > right);
                                    break;
                                }

                            // Divides as doubles and truncates toward zero, so -7 2 gives -3.
                            case OperatorCode.Idiv:
                                {
                                    double right = PopNumber();
                                    double left = PopNumber();
                                    PushNumber(Math.Truncate(left / right));
                                    break;
                                }

                            case OperatorCode.Index:
                                Index((int)PopNumber());
                                break;

                            case OperatorCode.Le:
                                {
                                    double right = PopNumber();
                                    double left = PopNumber();
                                    PushBoolean(left <= right);
                                    break;
                                }

                            case OperatorCode.Ln:
                                PushNumber(Math.Log(PopNumber()));
                                break;

                            case OperatorCode.Log:
                                PushNumber(Math.Log10(PopNumber()));
                                break;

                            case OperatorCode.Lt:
                                {
                                    double right = PopNumber();
                                    double left = PopNumber();
                                    PushBoolean(left < right);
                                    break;
                                }

                            // Both operands are truncated to int, and the result takes the
                            // dividend's sign: -7 3 gives -1. A right operand of 0 throws
                            // DivideByZeroException.
                            case OperatorCode.Mod:
                                {
                                    var right = (int)PopNumber();
                                    var left = (int)PopNumber();
                                    PushNumber(left % right);
                                    break;
                                }

                            case OperatorCode.Mul:
                                {
                                    double right = PopNumber();
                                    double left = PopNumber();
                                    PushNumber(left * right);
                                    break;
                                }

                            case OperatorCode.Ne:
                                {
                                    double right = PopNumber();
                                    double left = PopNumber();
                                    PushBoolean(left != right);
                                    break;
                                }

                            case OperatorCode.Neg:
                                PushNumber(-PopNumber());
                                break;

                            // Negates a boolean top value; otherwise takes the bitwise complement
                            // of the truncated int, so 5 becomes -6.
                            case OperatorCode.Not:
                                if (PeekKind() == ValueKind.Boolean)
                                    PushBoolean(!PopBoolean());
                                else
                                    PushNumber(~(int)PopNumber());
                                break;

                            case OperatorCode.Or:
                                if (PeekKind() == ValueKind.Boolean)
                                    PushBoolean(PopBoolean() || PopBoolean());
                                else
                                {
                                    var right = (int)PopNumber();
                                    var left = (int)PopNumber();
                                    PushNumber(left | right);
                                }
                                break;

                            // Discards the top value; an empty stack is left as it is.
                            case OperatorCode.Pop:
                                if (!IsUnderflow(1))
                                    stackPointer--;
                                break;

                            case OperatorCode.Roll:
                                {
                                    // The shift is on top and the count beneath it.
                                    var shift = (int)PopNumber();
                                    var count = (int)PopNumber();
                                    Roll(count, shift);
                                    break;
                                }

                            case OperatorCode.Round:
                                // Halves round upward, so 2.5 gives 3 and -2.5 gives -2, unlike
                                // Math.Round's default to-even rounding, which gives 2 for 2.5.
                                PushNumber(Math.Floor(PopNumber() + 0.5));
                                break;

                            case OperatorCode.Sin:
                                {
                                    double degrees = PopNumber();
                                    PushNumber(Math.Sin(degrees * Math.PI / 180.0));
                                    break;
                                }

                            // A negative input gives NaN.
                            case OperatorCode.Sqrt:
                                PushNumber(Math.Sqrt(PopNumber()));
                                break;

                            case OperatorCode.Sub:
                                {
                                    double right = PopNumber();
                                    double left = PopNumber();
                                    PushNumber(left - right);
                                    break;
                                }

                            case OperatorCode.True:
                                PushBoolean(true);
                                break;

                            case OperatorCode.Truncate:
                                PushNumber(Math.Truncate(PopNumber()));
                                break;

                            case OperatorCode.Xor:
                                if (PeekKind() == ValueKind.Boolean)
                                    PushBoolean(PopBoolean() ^ PopBoolean());
                                else
                                {
                                    var right = (int)PopNumber();
                                    var left = (int)PopNumber();
                                    PushNumber(left ^ right);
                                }
                                break;
                        }
                        break;

                    // Any other instruction kind is stepped over with no effect.
                    default:
                        cursor++;
                        break;
                }
            }
        }

        /// <summary>
        /// Clears every stack slot and both counters so a run starts from the first instruction
        /// with an empty stack.
        /// </summary>
        public void Reset()
        {
            stackPointer = 0;
            cursor = 0;
            Array.Clear(stack, 0, stack.Length);
        }

        /// <summary>
        /// Explicit layout overlays the payload from byte 1 onward. Number uses Value, Operator
        /// uses Operator, and If or IfElse use JumpTarget (bytes 1 and 2) and EndTarget (bytes 3
        /// and 4). Writing one overlaid field changes the others, so each instruction is read only
        /// through the fields of its Kind.
        /// </summary>
        [StructLayout(LayoutKind.Explicit)]
        private struct Instruction
        {
            [FieldOffset(0)] public InstructionKind Kind;
            [FieldOffset(1)] public double Value;
            [FieldOffset(1)] public OperatorCode Operator;
            [FieldOffset(1)] public ushort JumpTarget;
            [FieldOffset(3)] public ushort EndTarget;
        }

        /// <summary>
        /// Number and Flag share storage from byte 1, so a slot must be read according to its Kind.
        /// </summary>
        [StructLayout(LayoutKind.Explicit)]
        private struct StackValue
        {
            [FieldOffset(0)] public ValueKind Kind;
            [FieldOffset(1)] public double Number;
            [FieldOffset(1)] public bool Flag;
        }

        /// <summary>
        /// Forty names, each at the position of its OperatorCode value, as Parse casts the matched
        /// index directly.
        /// </summary>
        private static readonly string[] OperatorNames =
        {
            StringLookup.Get(-1718298369), StringLookup.Get(-1718225966), StringLookup.Get(-1718313249), StringLookup.Get(-1718225960),
            StringLookup.Get(-1718298477), StringLookup.Get(-1718225942), StringLookup.Get(-1718225936), StringLookup.Get(-1718207279),
            StringLookup.Get(-1718225922), StringLookup.Get(-1718226044), StringLookup.Get(-1718226032), StringLookup.Get(-1718289049),
            StringLookup.Get(-1718226019), StringLookup.Get(-1718298471), StringLookup.Get(-1718226005), StringLookup.Get(-1718225999),
            StringLookup.Get(-1718201967), StringLookup.Get(-1718298451), StringLookup.Get(-1718298789), StringLookup.Get(-1718203347),
            StringLookup.Get(-1718225985), StringLookup.Get(-1718204431), StringLookup.Get(-1718226360), StringLookup.Get(-1718226343),
            StringLookup.Get(-1718208065), StringLookup.Get(-1718275856), StringLookup.Get(-1718273358), StringLookup.Get(-1718275863),
            StringLookup.Get(-1718198557), StringLookup.Get(-1718275882), StringLookup.Get(-1718204417), StringLookup.Get(-1718198339),
            StringLookup.Get(-1718208437), StringLookup.Get(-1718226336), StringLookup.Get(-1718203463), StringLookup.Get(-1718226322),
            StringLookup.Get(-1718226316), StringLookup.Get(-1718226431), StringLookup.Get(-1718226419), StringLookup.Get(-1718226405)
        };
        /// <summary>
        /// Compiled program; slots past the last one written keep their default values.
        /// </summary>
        private Instruction[] instructions;
        /// <summary>
        /// Write position while parsing, then read position while executing; being a ushort, it
        /// bounds the addressable instructions.
        /// </summary>
        private ushort cursor;

        private StackValue[] stack;

        /// <summary>
        /// Index of the next free slot, equal to the number of values on the stack.
        /// </summary>
        private int stackPointer;
    }
}

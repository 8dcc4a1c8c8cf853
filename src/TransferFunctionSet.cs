/*
 * Groups three optional per-channel Alignment values for red, green and blue. It names the
 * combination, lists the values, and converts them into a matrix that holds one value per channel
 * after an identity block.
 */
using SautinSoft.Pdf.Objects;

internal sealed class TransferFunctionSet : ITransformable, IFunctionCollection, Alignment
{
    #region Fields: Private (readonly)

    private readonly Alignment red;
    private readonly Alignment green;
    private readonly Alignment blue;

    #endregion

    #region Constructors/Destructors: Public

    public TransferFunctionSet(Alignment red, Alignment green, Alignment blue)
    {
        this.red = red;
        this.green = green;
        this.blue = blue;
    }

    #endregion

    #region Properties: Public

    /// <summary>
    /// Exactly one non-null channel gives X, P or G. Otherwise a null blue gives A, which covers
    /// all three null or red plus green, and a set blue alongside another channel gives K.
    /// </summary>
    public string FunctionName
    {
        get
        {
            if (red != null && green == null && blue == null)
            {
                return FunctionNames.X;
            }

            if (red == null && green != null && blue == null)
            {
                return FunctionNames.P;
            }

            if (red == null && green == null && blue != null)
            {
                return FunctionNames.G;
            }

            if (blue == null)
            {
                return FunctionNames.A;
            }

            return FunctionNames.K;
        }
    }


    public Alignment[] Functions
    {
        get
        {
            // A new array is built on each call, keeping null entries in red, green, blue order.
            return new Alignment[] { red, green, blue };
        }
    }


    public string Description
    {
        get
        {
            return StringHelper.hai(FunctionName, SequenceHelper.u(Functions, StringLookup.Z(-1718205729)));
        }
    }


    public Alignment Red()
    {
        return red;
    }


    public Alignment Green()
    {
        return green;
    }


    public Alignment Blue()
    {
        return blue;
    }

    #endregion

    #region Methods: Public

    public Matrix4x4 ToMatrix(ISettingsProvider settings)
    {
        // A channel that is null or not a Component falls back to Component.bdr before its value
        // is computed.
        var redComponent = (red as Component?) ?? Component.bdr;
        var greenComponent = (green as Component?) ?? Component.bdr;
        var blueComponent = (blue as Component?) ?? Component.bdr;
        var redValue = redComponent.Z(settings, ChannelIndex.Red);
        var greenValue = greenComponent.Z(settings, ChannelIndex.Green);
        var blueValue = blueComponent.Z(settings, ChannelIndex.Blue);
        // The first nine arguments form an identity 3x3 block, the three channel values follow it,
        // and the last three arguments are zero.
        return new Matrix4x4(
            1,
            0,
            0,
            0,
            1,
            0,
            0,
            0,
            1,
            redValue,
            greenValue,
            blueValue,
            0,
            0,
            0);
    }

    #endregion
}

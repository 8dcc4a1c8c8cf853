/*
 * Adds a horizontal or floating-point predictor stage around the base filter's coding. Begin
 * registers the predictor codec descriptor, keeps the output stream, swaps Context.TagHandler for
 * its own buffer stream and resets the mode to NONE; End restores the saved handler. After
 * SetPredictionMode, IsWritable prepares decoding and IsSeekable prepares encoding. Both validate
 * the image through Setup, fix stride and rowSize, and pick one PredictorKind. The Strict
 * overrides let the base decode first and then add differences back, while the Lenient overrides
 * subtract neighbors before handing data to the base, unless a pass-through flag routes the call
 * straight to the base.
 */
using System;

internal partial class PredictionFilter : FilterBase {
    /// <summary>
    /// Begin resets this to NONE. SetPredictionMode must therefore follow Begin and precede
    /// IsWritable or IsSeekable, or Setup sees NONE.
    /// </summary>
    private PredictionMode predictionMode;

    /// <summary>
    /// Distance in elements between a sample and the sample it is predicted from. It is
    /// SamplesPerPixel for contiguous pixels and 1 for separate planes.
    /// </summary>
    private int stride;

    /// <summary>
    /// Bytes in one scanline or one tile row. DecodeTile and EncodeTile run the predictor on each
    /// row of this size separately.
    /// </summary>
    private int rowSize;

    /// <summary>
    /// Holds the handler that was active before Begin, so End can put it back.
    /// </summary>
    private FilterStream savedTagHandler;

    private FilterStream predictorTagHandler;

    private FilterStream outputStream;

    /// <summary>
    /// Set by SetupDecode when no predictor applies, so that the Strict overrides call the base
    /// directly. Before setup it is false, but predictorKind is None then and ApplyPredictor
    /// changes nothing.
    /// </summary>
    private bool passThroughDecode;

    /// <summary>
    /// Encode-side counterpart, set by SetupEncode and read by the Lenient overrides.
    /// </summary>
    private bool passThroughEncode;

    private PredictionFilter.PredictorKind predictorKind;

    public PredictionFilter(ArrayHelpers owner, FilterParams parameters, string name)
        : base(owner, parameters, name) {
        // Each instance owns its own buffer stream, which is installed as Context.TagHandler
        // between Begin and End.
        predictorTagHandler = new BufferStream();
    }

    private static readonly CodecDescriptor[] codecDescriptors = new CodecDescriptor[]
        {
            new CodecDescriptor(CodecId.PREDICTOR, 1, 1, SampleType.SHORT, 66, false, false, StringLookup.Get(-1718156691))
        };

    public void Begin(FilterStream stream) {
        // The current handler is saved before it is replaced; reversing these two steps would make
        // End restore this filter's own stream. predictorKind is reset so that no kind from a
        // previous use survives.
        Context.MergeFieldInfo(codecDescriptors, codecDescriptors.Length); outputStream = stream; savedTagHandler = Context.TagHandler;
        Context.TagHandler = predictorTagHandler; predictionMode = PredictionMode.NONE; predictorKind = PredictorKind.None;
    }
    public void End() {
        Context.TagHandler = savedTagHandler;
    }

    public override bool IsWritable() {
        // Returns false when the base refuses or Setup rejects the image parameters; otherwise an
        // Accumulate kind or pass-through is chosen.
        return SetupDecode();
    }

    public override bool DecodeStrict(byte[] buffer, int offset, int count, short plane) {
        if (passThroughDecode == false) {
            // DecodeRow decodes through the base first and then restores the samples by
            // accumulation.
            return DecodeRow(buffer, offset, count, plane);
        } else {
            return BaseDecode(buffer, offset, count, plane);
        }
    }
    public override bool EncodeStrict(byte[] buffer, int offset, int count, short plane) {
        if (passThroughDecode == false) {
            // Both this override and ValidateStrict go through DecodeTile, which handles a buffer
            // holding several rows one row at a time.
            return DecodeTile(buffer, offset, count, plane);
        } else {
            return BaseEncode(buffer, offset, count, plane);
        }
    }
    public override bool ValidateStrict(byte[] buffer, int offset, int count, short plane) {
        if (passThroughDecode == false) {
            return DecodeTile(buffer, offset, count, plane);
        } else {
            return BaseEncodeChecked(buffer, offset, count, plane);
        }
    }

    public override bool IsSeekable() {
        // Runs SetupEncode, which selects a Difference kind or pass-through.
        return SetupEncode();
    }
    public override bool DecodeLenient(byte[] buffer, int offset, int count, short plane) {
        if (passThroughEncode == false) {
            // EncodeRow differences the caller's buffer in place before the base sees it, so
            // afterwards the buffer no longer holds the original samples.
            return EncodeRow(buffer, offset, count, plane);
        } else {
            return BaseReverse(buffer, offset, count, plane);
        }
    }
    public override bool EncodeLenient(byte[] buffer, int offset, int count, short plane) {
        if (passThroughEncode == false) {
            // EncodeTile works on a copy instead and leaves the caller's buffer unchanged.
            return EncodeTile(buffer, offset, count, plane);
        } else {
            return BasePredict(buffer, offset, count, plane);
        }
    }
    public override bool ValidateLenient(byte[] buffer, int offset, int count, short plane) {
        if (passThroughEncode == false) {
            return EncodeTile(buffer, offset, count, plane);
        } else {
            return BasePredictChecked(buffer, offset, count, plane);
        }
    }

    /// <summary>
    /// Each Base method forwards to the FilterBase member it wraps. The overrides above reach the
    /// base only through these methods, and because they are virtual a subclass can redirect that
    /// inner stage.
    /// </summary>
    public virtual bool BasePrepare() {
        return base.IsWritable();
    }
    
    public virtual bool BaseDecode(byte[] buffer, int offset, int count, short plane) {
        return base.DecodeStrict(buffer, offset, count, plane);
    }
    public virtual bool BaseEncode(byte[] buffer, int offset, int count, short plane) {
        return base.EncodeStrict(buffer, offset, count, plane);
    }
    public virtual bool BaseEncodeChecked(byte[] buffer, int offset, int count, short plane) {
        return base.ValidateStrict(buffer, offset, count, plane);
    }

    public virtual bool BaseActivate() {
        return base.IsSeekable();
    }
    public virtual bool BaseReverse(byte[] buffer, int offset, int count, short plane) {
        return base.DecodeLenient(buffer, offset, count, plane);
    }
    public virtual bool BasePredict(byte[] buffer, int offset, int count, short plane) {
        return base.EncodeLenient(buffer, offset, count, plane);
    }
    public virtual bool BasePredictChecked(byte[] buffer, int offset, int count, short plane) {
        return base.ValidateLenient(buffer, offset, count, plane);
    }

    public PredictionMode GetPredictionMode() {
        return predictionMode;
    }
    public void SetPredictionMode(PredictionMode mode) {
        predictionMode = mode;
    }

    public FilterStream GetOutputStream() {
        return outputStream;
    }

    private void ApplyPredictor(byte[] buffer, int offset, int count) {

        // Dispatches on the kind chosen during setup. None, or any kind not listed, returns
        // without touching the data.
        switch (predictorKind) {
            default:
                return;
            case PredictorKind.AccumulateBytes:
                AccumulateBytes(buffer, offset, count);
                return;
            case PredictorKind.AccumulateShorts:
                AccumulateShorts(buffer, offset, count);
                return;
            case PredictorKind.AccumulateInts:
                AccumulateInts(buffer, offset, count);
                return;
            case PredictorKind.AccumulateSwappedShorts:
                AccumulateSwappedShorts(buffer, offset, count);
                return;
            case PredictorKind.AccumulateSwappedInts:
                AccumulateSwappedInts(buffer, offset, count);
                return;
            case PredictorKind.DifferenceBytes:
                DifferenceBytes(buffer, offset, count);
                return;
            case PredictorKind.DifferenceShorts:
                DifferenceShorts(buffer, offset, count);
                return;
            case PredictorKind.DifferenceInts:
                DifferenceInts(buffer, offset, count);
                return;
            case PredictorKind.AccumulateFloats:
                AccumulateFloats(buffer, offset, count);
                return;
            case PredictorKind.DifferenceFloats:
                DifferenceFloats(buffer, offset, count);
                return;
        }
    }
    /// <summary>
    /// Undoes horizontal differencing on 8-bit data. Each byte after the first pixel has the byte
    /// stride positions before it added, modulo 256. With stride 3, [10,20,30,1,2,3] becomes
    /// [10,20,30,11,22,33]. A buffer no longer than one pixel is left unchanged.
    /// </summary>
    private void AccumulateBytes(byte[] buffer, int offset, int count) {

        int position = offset;
        if (count > stride) {
            // The first pixel has no predecessor, so only count - stride bytes are rebuilt.
            count = count - stride;
            if (stride == 3) {

                // For stride 3 the running sums are kept in locals, so already rebuilt bytes are
                // not read back. The cast to byte wraps each sum.
                int first = buffer[position];
                int second = buffer[position + 1];
                int third = buffer[position + 2];
                do {
                    count = count - 3;
                    position = position + 3;
                    first = first + buffer[position + 0];
                    buffer[position] = (byte)first;
                    second = second + buffer[position + 1];
                    buffer[position + 1] = (byte)second;
                    third = third + buffer[position + 2];
                    buffer[position + 2] = (byte)third;
                }
                while (count > 0);
                return;
            }
            if (stride == 4) {

                // Same unrolled approach as the stride-3 path, with four running sums.
                int first = buffer[position];
                int second = buffer[position + 1];
                int third = buffer[position + 2];
                int fourth = buffer[position + 3];
                do {
                    count = count - 4;
                    position = position + 4;
                    first = first + buffer[position + 0];
                    buffer[position] = (byte)first;
                    second = second + buffer[position + 1];
                    buffer[position + 1] = (byte)second;
                    third = third + buffer[position + 2];
                    buffer[position + 2] = (byte)third;
                    fourth = fourth + buffer[position + 3];
                    buffer[position + 3] = (byte)fourth;
                }
                while (count > 0);
                return;
            }
            // For any other stride the walk goes forward, so each predecessor is already rebuilt
            // when it is added.
            do { 
                int step;
                for (step = stride; step > 0; --step) {
                    buffer[position + stride] = (byte)(buffer[position + stride] + buffer[position]);
                    ++position;
                }
                count = count - stride;
            }
            while (count > 0);
        }
    }
    private void AccumulateShorts(byte[] buffer, int offset, int count) {

        // Works in 16-bit sample units: the bytes are converted to a short array, accumulated,
        // then copied back. The compound += wraps on overflow, so sums stay 16-bit.
        short[] values = ArrayHelpers.ToShorts(buffer, offset, count); int index = 0;
        // Sample count is count / 2. For example, a 12-byte row holds 6 samples; with stride 3, 3
        // of them are rebuilt.
        int remaining = count / 2;
        if (remaining > stride) {
            remaining = remaining - stride;
            do { 
                int step;
                for (step = stride; step > 0; --step) {
                    values[index + stride] += values[index];
                    ++index;
                }
                remaining = remaining - stride;
            }
            while (remaining > 0);
        }
        ArrayHelpers.CopyToBytes(values, 0, count / 2, buffer, offset);
    }
    private void AccumulateInts(byte[] buffer, int offset, int count) {

        // Same walk as AccumulateShorts, over count / 4 samples of 32 bits.
        int[] values = ArrayHelpers.ToInts(buffer, offset, count); int index = 0;
        int remaining = count / 4;
        if (remaining > stride) {
            remaining = remaining - stride;
            do { 
                int step;
                for (step = stride; step > 0; --step) {
                    values[index + stride] += values[index];
                    ++index;
                }
                remaining = remaining - stride;
            }
            while (remaining > 0);
        }
        ArrayHelpers.CopyToBytes(values, 0, count / 4, buffer, offset);
    }
    private void AccumulateSwappedShorts(byte[] buffer, int offset, int count) {

        short[] values = ArrayHelpers.ToShorts(buffer, offset, count); int index = 0;
        int remaining = count / 2;
        if (remaining > stride) {
            // The shorts are swapped through ArrayHelpers.SwapShorts before the sums are formed.
            // SetupDecode picks this kind only when Context.Flags has SwapBytes.
            ArrayHelpers.SwapShorts(values, remaining);
            remaining = remaining - stride;
            do { 
                int step;
                for (step = stride; step > 0; --step) {
                    values[index + stride] += values[index];
                    ++index;
                }
                remaining = remaining - stride;
            }
            while (remaining > 0);
        }
        ArrayHelpers.CopyToBytes(values, 0, count / 2, buffer, offset);
    }
    private void AccumulateSwappedInts(byte[] buffer, int offset, int count) {

        int[] values = ArrayHelpers.ToInts(buffer, offset, count); int index = 0;
        int remaining = count / 4;
        if (remaining > stride) {
            // 32-bit counterpart: SwapInts runs before accumulation.
            ArrayHelpers.SwapInts(values, remaining);
            remaining = remaining - stride;
            do { 
                int step;
                for (step = stride; step > 0; --step) {
                    values[index + stride] += values[index];
                    ++index;
                }
                remaining = remaining - stride;
            }
            while (remaining > 0);
        }
        ArrayHelpers.CopyToBytes(values, 0, count / 4, buffer, offset);
    }
    /// <summary>
    /// Inverse of AccumulateBytes, used for encoding. Each byte after the first pixel is replaced
    /// by its difference from the byte stride positions before it, modulo 256, so
    /// [10,20,30,11,22,33] with stride 3 becomes [10,20,30,1,2,3].
    /// </summary>
    private void DifferenceBytes(byte[] buffer, int offset, int count) {

        if (count > stride) {
            count = count - stride;
            int position = offset;
            if (stride == 3) {

                int first = buffer[position];
                int second = buffer[position + 1];
                int third = buffer[position + 2];
                int remainingTriples;
                do { 
                    // Each original byte is read into a local before it is overwritten, and the
                    // previous original is kept in first, second and third. Every difference
                    // therefore uses unmodified input even while the walk goes forward.
                    int nextFirst = buffer[position + 3];
                    buffer[position + 3] = (byte)(nextFirst - first);
                    first = nextFirst;
                    int nextSecond = buffer[position + 4];
                    buffer[position + 4] = (byte)(nextSecond - second);
                    second = nextSecond;
                    int nextThird = buffer[position + 5];
                    buffer[position + 5] = (byte)(nextThird - third);
                    third = nextThird;
                    position = position + 3;
                    remainingTriples = count - 3;
                    count = remainingTriples;
                } while (remainingTriples > 0);
                return;
            }
            if (stride == 4) {

                int first = buffer[position];
                int second = buffer[position + 1];
                int third = buffer[position + 2];
                int fourth = buffer[position + 3];
                int remainingQuads;
                do { 
                    int nextFirst = buffer[position + 4];
                    buffer[position + 4] = (byte)(nextFirst - first);
                    first = nextFirst;
                    int nextSecond = buffer[position + 5];
                    buffer[position + 5] = (byte)(nextSecond - second);
                    second = nextSecond;
                    int nextThird = buffer[position + 6];
                    buffer[position + 6] = (byte)(nextThird - third);
                    third = nextThird;
                    int nextFourth = buffer[position + 7];
                    buffer[position + 7] = (byte)(nextFourth - fourth);
                    fourth = nextFourth;
                    position = position + 4;
                    remainingQuads = count - 4;
                    count = remainingQuads;
                } while (remainingQuads > 0);
                return;
            }
            // For a general stride the walk starts at the last byte that serves as a predecessor
            // and goes backward, so every subtraction reads a byte that has not yet been replaced.
            position = position + count - 1;
            int step;
            int remaining;
            do {
                for (step = stride; step > 0; --step) {
                    buffer[position + stride] -= buffer[position];
                    --position;
                }
                remaining = count - stride;
                count = remaining;
            } while (remaining > 0);
        }
    }
    private void DifferenceShorts(byte[] buffer, int offset, int count) {

        short[] values = ArrayHelpers.ToShorts(buffer, offset, count); int index = 0;
        int remaining = count / 2;
        if (remaining > stride) {
            remaining = remaining - stride;
            // Starts at the last predecessor sample and walks backward. With 6 samples and stride
            // 3 the order is values[5]-=values[2], values[4]-=values[1], values[3]-=values[0].
            index = index + remaining - 1;
            do { 
                int step;
                for (step = stride; step > 0; --step) {
                    values[index + stride] -= values[index];
                    --index;
                }
                remaining = remaining - stride;
            }
            while (remaining > 0);
        }
        ArrayHelpers.CopyToBytes(values, 0, count / 2, buffer, offset);
    }
    private void DifferenceInts(byte[] buffer, int offset, int count) {

        int[] values = ArrayHelpers.ToInts(buffer, offset, count); int index = 0;
        int remaining = count / 4;
        if (remaining > stride) {
            remaining = remaining - stride;
            // Same backward walk as DifferenceShorts, on 32-bit samples.
            index = index + remaining - 1;
            do { 
                int step;
                for (step = stride; step > 0; --step) {
                    values[index + stride] -= values[index];
                    --index;
                }
                remaining = remaining - stride;
            }
            while (remaining > 0);
        }
        ArrayHelpers.CopyToBytes(values, 0, count / 4, buffer, offset);
    }
    /// <summary>
    /// Decodes floating-point prediction in two passes. The first is a byte-wise accumulation over
    /// the whole buffer at the stride. The second reassembles each sample from byte planes, with
    /// bytesPerSample taken from BitsPerSample / 8.
    /// </summary>
    private void AccumulateFloats(byte[] buffer, int offset, int count) {

        int sample;
        int byteIndex;
        int bytesPerSample = Context.Image.BitsPerSample / 8;
        int position;
        int remaining;
        int sampleCount = count / bytesPerSample;
        remaining = count; position = offset;
        while (remaining > stride) {
            for (byteIndex = stride; byteIndex > 0; --byteIndex) {
                buffer[position + stride] += buffer[position];
                ++position;
            }
            remaining -= stride;
        }

        // The plane layout is read from a copy, because the buffer is rewritten in sample order.
        // With 4 bytes per sample and 2 samples, sample 0 takes copy[6], copy[4], copy[2],
        // copy[0], so plane k supplies byte bytesPerSample - 1 - k.
        byte[] copy = new byte[count];
        Buffer.BlockCopy(buffer, offset, copy, 0, count);
        sample = 0;
        while (sample < sampleCount) {
            for (byteIndex = 0; byteIndex < bytesPerSample; ++byteIndex) {
                buffer[offset + bytesPerSample * sample + byteIndex] = copy[(bytesPerSample - byteIndex - 1) * sampleCount + sample];
            }
            sample = sample + 1;
        }
    }
    /// <summary>
    /// Mirror of AccumulateFloats. It first scatters each sample's bytes into planes: byte k of
    /// sample s goes to plane bytesPerSample - 1 - k at position s. It then differences the planes
    /// byte-wise at the stride.
    /// </summary>
    private void DifferenceFloats(byte[] buffer, int offset, int count) {

        int sample, byteIndex, bytesPerSample, position, remaining;
        byte[] copy = new byte[count];
        // The original sample order is copied first, because the scatter overwrites the buffer it
        // reads from.
        Buffer.BlockCopy(buffer, offset, copy, 0, count);

        bytesPerSample = Context.Image.BitsPerSample / 8;

        {
            int sampleCount = count / bytesPerSample;
            sample = 0;
            while (sample < sampleCount) {
                for (byteIndex = 0; byteIndex < bytesPerSample; ++byteIndex) {
                    buffer[offset + (bytesPerSample - byteIndex - 1) * sampleCount + sample] = copy[bytesPerSample * sample + byteIndex];
                }
                sample = sample + 1;
            }
        }
        // The walk goes backward from the last predecessor byte, so each subtraction reads a value
        // that has not yet been differenced.
        position = offset + count - stride - 1;
        for (remaining = count; remaining > stride; remaining -= stride) {
            for (sample = stride; sample > 0; --sample) {
                buffer[position + stride] -= buffer[position];
                --position;
            }
        }
    }
    private bool DecodeRow(byte[] buffer, int offset, int count, short plane) {

        // Prediction is undone only after the base succeeds. On failure false is returned and the
        // buffer is left as the base left it.
        if (BaseDecode(buffer, offset, count, plane)) {
            ApplyPredictor(buffer, offset, count);
            return true;
        }
        return false;
    }
    private bool DecodeTile(byte[] buffer, int offset, int count, short plane) {

        if (BaseEncodeChecked(buffer, offset, count, plane)) {
            // A strip or tile buffer holds several rows, and each row is accumulated separately in
            // rowSize chunks because a row's first pixel has no left neighbor. A count of three
            // rows calls ApplyPredictor three times.
            while (count > 0) {
                ApplyPredictor(buffer, offset, rowSize);
                count -= rowSize;
                offset += rowSize;
            }
            return true;
        }
        return false;
    }
    private bool EncodeRow(byte[] buffer, int offset, int count, short plane) {

        ApplyPredictor(buffer, offset, count);
        return BaseReverse(buffer, offset, count, plane);
    }
    private bool EncodeTile(byte[] buffer, int offset, int count, short plane) {

        // Only the copy is differenced and passed on, so the caller's buffer keeps its original
        // samples.
        byte[] workingCopy = new byte[count];
        Buffer.BlockCopy(buffer, offset, workingCopy, 0, count);
        int remaining = count;
        int position = 0;
        while (remaining > 0) {
            ApplyPredictor(workingCopy, position, rowSize);
            remaining -= rowSize;
            position += rowSize;
        }
        return BasePredictChecked(workingCopy, 0, count, plane);
    }
    private bool SetupDecode() {

        // The base setup runs first; then Setup validates the mode and image and sets stride and
        // rowSize. If either fails, setup stops before any kind is chosen.
        if (BasePrepare() == false || Setup() == false) {
            return false;
        }
        // Pass-through is the default; only HORIZONTAL and FLOATINGPOINT turn it off.
        passThroughDecode = true;
        if (predictionMode == PredictionMode.HORIZONTAL) {
            switch (Context.Image.BitsPerSample) {
                case 8:
                    predictorKind = PredictorKind.AccumulateBytes;
                    break;
                case 16:
                    predictorKind = PredictorKind.AccumulateShorts;
                    break;
                case 32:
                    predictorKind = PredictorKind.AccumulateInts;
                    break;
            }
            passThroughDecode = false;
            // When bytes are swapped, 16- and 32-bit data use the swapped accumulate variants and
            // Context.PostDecode is set to None. 8-bit data keeps AccumulateBytes and PostDecode
            // is left alone.
            if ((Context.Flags & FlagBits.SwapBytes) == FlagBits.SwapBytes) {
                if (predictorKind == PredictorKind.AccumulateShorts) {
                    predictorKind = PredictorKind.AccumulateSwappedShorts;
                    Context.PostDecode = ArrayHelpers.ArrayKind.None;
                }
                else if (predictorKind == PredictorKind.AccumulateInts) {
                    predictorKind = PredictorKind.AccumulateSwappedInts;
                    Context.PostDecode = ArrayHelpers.ArrayKind.None;
                }
            }
        }
        else if (predictionMode == PredictionMode.FLOATINGPOINT) {
            predictorKind = PredictorKind.AccumulateFloats;
            passThroughDecode = false;
            // For floating-point data, PostDecode is set to None under SwapBytes whatever the
            // sample size, because AccumulateFloats sets the output byte order itself.
            if ((Context.Flags & FlagBits.SwapBytes) == FlagBits.SwapBytes) {
                Context.PostDecode = ArrayHelpers.ArrayKind.None;
            }
        }
        return true;
    }
    private bool SetupEncode() {

        if (BaseActivate() == false || Setup() == false) {
            return false;
        }
        passThroughEncode = true;
        // Unlike SetupDecode, no SwapBytes check is made when the encode kind is chosen.
        if (predictionMode == PredictionMode.HORIZONTAL) {
            switch (Context.Image.BitsPerSample) {
                case 8:
                    predictorKind = PredictorKind.DifferenceBytes;
                    break;
                case 16:
                    predictorKind = PredictorKind.DifferenceShorts;
                    break;
                case 32:
                    predictorKind = PredictorKind.DifferenceInts;
                    break;
            }
            passThroughEncode = false;
        }
        else if (predictionMode == PredictionMode.FLOATINGPOINT) {
            predictorKind = PredictorKind.DifferenceFloats;
            passThroughEncode = false;
        }
        return true;
    }
    private bool Setup() {

        ImageParams image = Context.Image;
        // NONE succeeds without computing stride or rowSize. Those fields keep earlier values,
        // which the pass-through paths never read.
        switch (predictionMode) {
            case PredictionMode.NONE:
                return true;
            case PredictionMode.HORIZONTAL:
                // Horizontal prediction is limited to 8, 16 and 32 bits, the three sizes for which
                // SetupDecode and SetupEncode choose a kind. Any other size is reported and fails.
                if (image.BitsPerSample != 8 && image.BitsPerSample != 16 && image.BitsPerSample != 32) {
                    ArrayHelpers.ReportError(Context, Context.FileName, StringLookup.Get(-1718156675), StringLookup.Get(-1718156784), new object[]
                        {
                            image.BitsPerSample
                        });
                    return false;
                }
                break;
            case PredictionMode.FLOATINGPOINT:
                // Floating-point prediction requires the IEEE sample format; the byte-plane code
                // relies on BitsPerSample / 8 bytes per sample.
                if (image.SampleFormat != FloatFormats.IEEEFP) {
                    ArrayHelpers.ReportError(Context, Context.FileName, StringLookup.Get(-1718156675), StringLookup.Get(-1718156573), new object[]
                        {
                            image.SampleFormat
                        });
                    return false;
                }
                break;
            default:
                // Any other mode value is reported, and setup fails.
                ArrayHelpers.ReportError(Context, Context.FileName, StringLookup.Get(-1718156675), StringLookup.Get(-1718156633), new object[]
                    {
                        predictionMode
                    });
                return false;
        }
        // Contiguous RGB gives stride 3, so each byte is predicted from the same channel one pixel
        // earlier. Planar data holds one sample per plane, so the stride is 1.
        stride = ((image.PlanarConfig != PixelLayout.CONTIG) ? 1 : image.SamplesPerPixel);
        // Tiled images are processed one tile row at a time, and strips one scanline at a time.
        if (!Context.IsTiled()) rowSize = Context.ScanlineSize();
        else rowSize = Context.TileRowSize();
        return true;
    }
}

/// <summary>
/// Turns quantized sign-magnitude code-block samples into reconstructed values, one component at a
/// time. DequantizeCore reads the block from the source u. In reversible mode it shifts integer
/// samples down; otherwise it scales them by a step size. Data type 3 is written as integers in
/// place, and data type 4 is written as floats into block from a reused integer block. The step
/// comes from the stepSizes table for the tile and component, and the derived flag selects a single
/// base step.
/// </summary>
internal sealed class Dequantizer : NM
{
    private dM dequantizationInfo;

    private IM stepSizes;

    private CellPatternMatrix guardBits;

    private Vz integerBlock;

    private int dataType;

    public Dequantizer(Nz source, int[] rangeBits, tz parameters)
        : base(source, rangeBits, parameters)
    {
        // One rangeBits entry is required per component reported by the source.
        if (rangeBits.Length != ((IMetrics)source).GetWidth())
        {
            throw new System.ArgumentException(StringLookup.Z(-1718348981));
        }
        stepSizes = parameters.y;
        dequantizationInfo = parameters.C;
        guardBits = parameters.U;
    }

    public override int GetOffset(int component)
    {
        return 0;
    }

    public override Substitution Dequantize(int component, int column, int row, c6 codeBlock, Substitution block)
    {
        return DequantizeCore(component, column, row, codeBlock, block);
    }

    public override Substitution DequantizeCore(int component, int column, int row, c6 codeBlock, Substitution block)
    {
        bool reversible = dequantizationInfo.dMFgu(((vz)this).Z, component);
        bool derived = dequantizationInfo.dMFgZ(((vz)this).Z, component);
        cM steps = (cM)((Go)stepSizes).GoFgZ(((vz)this).Z, component);
        _ = (int)((Go)guardBits).GoFgZ(((vz)this).Z, component);
        dataType = block.GetDataType();
        // Reversible output stays integer, so only data type 3 is accepted there.
        if (reversible && dataType != 3)
        {
            throw new System.ArgumentException(StringLookup.Z(-1718348959));
        }
        int[] intData = null;
        float[] floatData = null;
        int[] sourceData = null;
        switch (dataType)
        {
            case 3:
                block = base.u.NzFgZ(component, column, row, codeBlock, block);
                intData = (int[])block.RzFgZ();
                break;
            case 4:
                // integerBlock is kept between calls and reused. block copies its geometry, and U
                // = 0 with b = C make the float output packed with a stride equal to its width.
                // The float array is reallocated only when it is missing or shorter than C * y.
                integerBlock = (Vz)base.u.NzFgu(component, column, row, codeBlock, integerBlock);
                sourceData = integerBlock.VzFgZ();
                if (block == null)
                {
                    block = new Fz();
                }
                block.clv = integerBlock.clv;
                block.u = integerBlock.u;
                block.C = integerBlock.C;
                block.y = integerBlock.y;
                block.U = 0;
                block.b = block.C;
                block.D = integerBlock.D;
                floatData = (float[])block.RzFgZ();
                if (floatData == null || floatData.Length < block.C * block.y)
                {
                    floatData = new float[block.C * block.y];
                    block.RzFgZ(floatData);
                }
                break;
        }
        int magnitudeBits = codeBlock.t;
        if (reversible)
        {
            // Samples keep the sign in bit 31 and the magnitude top-aligned below it, and shift
            // drops the unused low bits. With magnitudeBits 10 the shift is 21, so magnitude
            // 0x600000 with the sign bit set becomes -3.
            int shift = 31 - magnitudeBits;
            for (int i = intData.Length - 1; i >= 0; i--)
            {
                int sample = intData[i];
                intData[i] = (sample >= 0) ? (sample >> shift) : (-((sample & int.MaxValue) >> shift));
            }
        }
        else
        {
            float step;
            if (derived)
            {
                int levels = ((Vo)base.u).FoFgZ(GetDepth(), component).y;
                // Addition binds before the shift, so the exponent is C[component] + b + levels -
                // codeBlock.C. For example, 8 + 1 + 3 - 2 scales u[0][0] by 1024. Non-derived
                // steps are looked up by codeBlock.y and D instead, with an exponent that has no
                // level terms.
                step = (float)(steps.u[0][0] * (1L << base.C[component] + ((WaveletLevel)codeBlock).b + levels - codeBlock.C));
            }
            else
            {
                step = (float)(steps.u[codeBlock.y][((WaveletLevel)codeBlock).D] * (1L << base.C[component] + ((WaveletLevel)codeBlock).b));
            }
            int shift = 31 - magnitudeBits;
            // Folds the top alignment into the step so each sample needs only one multiply; a
            // shift of 21 divides by 2097152.
            step /= (1 << shift);
            switch (dataType)
            {
                case 3:
                    {
                        for (int i = intData.Length - 1; i >= 0; i--)
                        {
                            int sample = intData[i];
                            intData[i] = (int)(((sample >= 0) ? sample : (-(sample & int.MaxValue))) * step);
                        }
                        break;
                    }
                case 4:
                    {
                        int width = block.C;
                        int height = block.y;
                        // Walks backward from the last output element. source starts at
                        // integerBlock.U plus the last row and column, and after each row it skips
                        // stride minus width entries: width 4 with stride 6 skips 2.
                        int target = width * height - 1;
                        int source = integerBlock.U + (height - 1) * integerBlock.b + width - 1;
                        int rowStart = width * (height - 1);
                        while (target >= 0)
                        {
                            while (target >= rowStart)
                            {
                                int sample = sourceData[source];
                                floatData[target] = ((sample >= 0) ? sample : (-(sample & int.MaxValue))) * step;
                                source--;
                                target--;
                            }
                            source -= integerBlock.b - width;
                            rowStart -= width;
                        }
                        break;
                    }
            }
        }
        return block;
    }
}

internal sealed class StyleFlagFont : DateTimeFormatBase
{
    public StyleFlagFont(FieldContext document, string name)
        : base(document, name, true) { }

    /// <summary>
    /// OR sets the Symbolic flag, keeping it if the base flags already carry it.
    /// </summary>
    public override FieldValue ComputeFlags(FieldFormatContext flags)
    {
        FieldValue descriptorFlags = DateTimeFormatBase.GetBaseFlags(flags);
        if (DateTimeFormatBase.IsSymbolFont(GetDescriptor().Family, GetDescriptor().Name ?? string.Empty))
            descriptorFlags |= FieldValue.Symbolic;
        return descriptorFlags;
    }
}

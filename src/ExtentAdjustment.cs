/// <summary>
/// When executed, it passes u.ejz and u.eka to the inherited Z.
/// </summary>
internal sealed class ExtentAdjustment : GD
{
    public ExtentAdjustment(cD context) : base(context)
    {
    }

    public override void Execute()
    {
        this.Z(this.u.ejz, this.u.eka);
    }
}

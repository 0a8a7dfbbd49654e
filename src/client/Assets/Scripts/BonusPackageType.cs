/// <summary>
/// Package identifiers; Package3 and unknown values share the default rewards.
/// </summary>
public enum BonusPackageType
{
    Package1 = 0,
    Package2,
    Package3,
}

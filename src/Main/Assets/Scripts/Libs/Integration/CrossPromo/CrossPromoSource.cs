/// <summary>
/// Lists where a cross-promotion window was shown from; Default is zero.
/// </summary>
public enum CrossPromoSource
{
	Default = 0,
	Lives,
	Paywall,
}

/// <summary>
/// Says whether a cross-promo popup may show: both the session flag fixed at construction and the
/// level-passed check must be true.
/// </summary>
public class CrossPromoShowData
{
	private bool _popupSessionReady;

	public CrossPromoShowData(bool popupSessionReady)
	{
		_popupSessionReady = popupSessionReady;
	}

	public bool IsPopupSessionReady()
	{
		return _popupSessionReady;
	}

	public bool IsLevelReady()
	{
		return UserDataHolder.IsLevelPassed(0, 4, LevelType.Normal);
	}

	public bool IsAllReady()
	{
		return IsPopupSessionReady() && IsLevelReady();
	}
}

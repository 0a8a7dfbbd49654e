/// <summary>
/// Why the offer was shown: a button press, a level load or the daily bonus.
/// </summary>
public enum ValentinesDay2017OfferShowReason
{
	ButtonPressed,
	LevelLoad,
	DailyBonus
}

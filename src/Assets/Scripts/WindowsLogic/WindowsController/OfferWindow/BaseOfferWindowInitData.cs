/// <summary>
/// Carries what an offer window receives in Init: the offer id, the offer data and the reason the
/// window was opened.
/// </summary>
public class BaseOfferWindowInitData
{
	public string OfferId;
	public OfferData OfferData;
	public OfferWindowCallReason OfferWindowCallReason;
}

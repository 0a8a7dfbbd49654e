/// <summary>
/// The outcome of a payment check: a code, the item checked and the raw response text.
/// </summary>
public interface IPaymentCheckResult
{
    PaymentCheckResultCode GetCode();

    IPaymentCheckItem GetItem();

    string GetResponceString();
}

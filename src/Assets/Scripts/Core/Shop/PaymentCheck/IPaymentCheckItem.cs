/// <summary>
/// One purchase to verify: its order, package, product, token and price.
/// </summary>
public interface IPaymentCheckItem
{
    string GetOrderId();

    string GetPackageName();

    string GetProductId();

    string GetToken();

    float GetPrice();
}

/*
 * Checks payments without a server: CheckPayment logs the item's fields and at once raises a
 * result whose code is always Success. DefaultPaymentCheckItem returns fixed values with an empty
 * product id and token. Such an item would be rejected as not valid by the server-based checkers.
 */
using UnityEngine;

public class DefaultPaymentCheck : AbstractPaymentCheck
{
    public override void CheckPayment(IPaymentCheckItem data)
    {
        string output = string.Format("orderId:{0}, packageName:{1}, productId: {2}, token:{3}, price: {4}", data.GetOrderId(), data.GetPackageName(), data.GetProductId(), data.GetToken(), data.GetPrice());

        Debug.Log("[DefaultPaymentCheck] :" + output);

        // Raised synchronously, so subscribers such as the OpenIAB controller start consuming
        // before CheckPayment returns.
        FireOnPaymentCheckFinishedEvent(new DefaultPaymentCheckResult(data));
    }

    public override void Init()
    {
       
    }
}

/// <summary>
/// Returns fixed values; its empty product id and token would fail the IsItemValid test of the
/// server-based checkers.
/// </summary>
public class DefaultPaymentCheckItem : IPaymentCheckItem
{
    public string GetOrderId()
    {
        return "default-orderid";
    }

    public string GetPackageName()
    {
        return "com.examplestudio.game";
    }

    public float GetPrice()
    {
        return 0f;
    }

    public string GetProductId()
    {
        return string.Empty;
    }

    public string GetToken()
    {
        return string.Empty;
    }

    public PurchaseType GetPurhaseType()
    {
        return PurchaseType.CoinsPackage1;
    }
}

/// <summary>
/// Always reports Success for the item it wraps, with an empty response string.
/// </summary>
public class DefaultPaymentCheckResult : IPaymentCheckResult
{
    private IPaymentCheckItem _item;

    public DefaultPaymentCheckResult(IPaymentCheckItem item)
    {
        _item = item;
    }

    public PaymentCheckResultCode GetCode()
    {
        return PaymentCheckResultCode.Success;
    }

    public IPaymentCheckItem GetItem()
    {
        return _item;
    }

    public string GetResponceString()
    {
        return string.Empty;
    }
} 

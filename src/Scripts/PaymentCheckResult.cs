using UnityEngine;

/// <summary>
/// Success is zero, so a default-initialized PaymentCheckResultCode reads as Success.
/// </summary>
public enum PaymentCheckResultCode
{
    //success
    Success = 0,

    //common state
    Timeout = 1,
    HttpError = 2,

    //service state
    ItemNotValid = 3,
    ErrorsFromServer = 4,
    ConsumptionStateError = 5,
    PurchaseStateError = 6
}

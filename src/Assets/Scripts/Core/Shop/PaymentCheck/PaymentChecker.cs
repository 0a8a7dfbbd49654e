/*
 * Picks a payment checker in Init from the "payment_check" value in the Configuration resource.
 * For "open_iab" it uses Google Play on Android, App Store on iPhone and the default checker
 * elsewhere; any other value uses the default. The checker is added to this GameObject and its
 * results are forwarded through OnPaymentCheckFinished. CheckPayment needs Init first, or _check
 * is null.
 */
using UnityEngine;
using System;

public class PaymentChecker : MonoBehaviour
{

	public event Action<IPaymentCheckResult> OnPaymentCheckFinished;

	private const string OPEN_IAB = "open_iab";

	private AbstractPaymentCheck _check;

	public void Init ()
	{
		string fileText = Resources.Load<TextAsset> ("Configuration").text;

		JsonObject.JSON _root = new JsonObject.JSON (fileText);

        if ((string)_root.ToString("payment_check") == OPEN_IAB)
		{
			if (Application.platform == RuntimePlatform.Android)
				_check = gameObject.AddComponent<GooglePlayPaymentCheck> ();
			else if (Application.platform == RuntimePlatform.IPhonePlayer)
				_check = gameObject.AddComponent<AppleAppStorePaymentCheck> ();
			else
				_check = gameObject.AddComponent<DefaultPaymentCheck> ();
		}
		else
		{
			_check = gameObject.AddComponent<DefaultPaymentCheck> ();
		}

        _check.Init();


        // Subscribes after the checker's Init; the default checker reports synchronously, so it
        // needs no earlier hookup.
        _check.OnPaymentCheckFinished += _check_OnPaymentCheckFinished;
	}

    void _check_OnPaymentCheckFinished(IPaymentCheckResult obj)
    {
        if (OnPaymentCheckFinished != null)
            OnPaymentCheckFinished(obj);
    }

	public void CheckPayment (IPaymentCheckItem item)
	{
		_check.CheckPayment (item);
	}


}

/*
 * Verifies an iOS purchase by posting its receipt token and price to a server. It polls the
 * request every half second for up to 30 seconds, then reports exactly one result: the parsed
 * response, an HTTP error or a timeout. Items with an empty package name, product id or token get
 * ItemNotValid at once, with no request. The result class maps a JSON status of 0 to Success and
 * any other status, or a missing one, to PurchaseStateError.
 */
using System.Collections;
using UnityEngine;


public class AppleAppStorePaymentCheck : AbstractPaymentCheck
{
	private const string SERVER = "http://ios-purchase.example:3030/mobile/ipurchases/";

	private const string TEST_SERVER = "http://ios-purchase-test.example:3030/mobile/ipurchases/";

	/// <summary>
	/// In seconds; with 0.5 s steps that allows up to 60 polls.
	/// </summary>
	private const float TIMEOUT = 30f;

	const bool _debug = false;

	private const string RECEIPT = "receipt";

	private const string PRICE = "price";

	public override void Init ()
	{
		
	}

	public override void CheckPayment (IPaymentCheckItem item)
	{
		if (IsItemValid (item))
		{
			WWWForm form = PrepareItemForm (item);
			StartCoroutine (CheckRequest (SERVER, item, form));
		}
		else
		{
			AppleAppStorePaymentCheckResult result = new AppleAppStorePaymentCheckResult (PaymentCheckResultCode.ItemNotValid, item);
			FireOnPaymentCheckFinishedEvent (result);
		}
	}

	IEnumerator CheckRequest (string request, IPaymentCheckItem item, WWWForm form)
	{
		WWW www = new WWW (request, form);

		float timer = 0f;

		// The timer counts only the waits, so real elapsed time can run slightly past 30 seconds.
		while (timer < TIMEOUT)
		{

			if (www.isDone)
			{
				if (string.IsNullOrEmpty (www.error))
				{

					AppleAppStorePaymentCheckResult result = new AppleAppStorePaymentCheckResult (www.text, item);
					FireOnPaymentCheckFinishedEvent (result);
				}
				else
				{
					AppleAppStorePaymentCheckResult result = new AppleAppStorePaymentCheckResult (PaymentCheckResultCode.HttpError, item, www.error);
					FireOnPaymentCheckFinishedEvent (result);
				}
				
				// Stops the coroutine so only one result is raised per request.
				yield break;
			}

			yield return new WaitForSeconds (0.5f);

			timer += 0.5f;
		}

		AppleAppStorePaymentCheckResult timout = new AppleAppStorePaymentCheckResult (PaymentCheckResultCode.Timeout, item);
		FireOnPaymentCheckFinishedEvent (timout);

	}

	private bool IsItemValid (IPaymentCheckItem data)
	{
		return !(string.IsNullOrEmpty(data.GetPackageName())|| string.IsNullOrEmpty(data.GetProductId()) ||
		string.IsNullOrEmpty (data.GetToken ()));
	}

	private WWWForm PrepareItemForm (IPaymentCheckItem item)
	{
		WWWForm form = new WWWForm ();
		form.AddField (RECEIPT, item.GetToken());
		// float.ToString uses the current culture, so the decimal separator depends on the device.
		form.AddField (PRICE, item.GetPrice().ToString ()); 

		return form;
	}
}

public class AppleAppStorePaymentCheckResult : IPaymentCheckResult
{
	/// <summary>
	/// Stays -1 when the response has no status field, which then counts as PurchaseStateError.
	/// </summary>
	int _status = -1;
	private const string STATUS = "status";
	string _responceString;

	PaymentCheckResultCode _code;
	IPaymentCheckItem _item;

	public AppleAppStorePaymentCheckResult (string inputString, IPaymentCheckItem item)
	{
		JsonObject.JSON _root = new JsonObject.JSON (inputString);

		_item = item;
		_responceString = inputString;

		if (_root.fields.ContainsKey (STATUS))
		{
			_status = _root.ToInt (STATUS);
		}
			
		// For example, {"status":0} gives Success, while {"status":5} gives PurchaseStateError.
		if (_status == 0)
		{
			_code = PaymentCheckResultCode.Success;
		}
		else
		{
			_code = PaymentCheckResultCode.PurchaseStateError;
		}

	}

	/// <summary>
	/// Leaves the response string null and the status at -1.
	/// </summary>
	public AppleAppStorePaymentCheckResult (PaymentCheckResultCode code, IPaymentCheckItem item)
	{
		_code = code;
		_item = item;
	}

	/// <summary>
	/// The HTTP error text becomes the response string, which ends up in analytics.
	/// </summary>
	public AppleAppStorePaymentCheckResult (PaymentCheckResultCode code, IPaymentCheckItem item, string wwwError)
	{
		_code = code;
		_item = item;
		_responceString = wwwError;
	}

	public int GetStatus ()
	{
		return _status;
	}

	public PaymentCheckResultCode GetCode ()
	{
		return _code;
	}

	public IPaymentCheckItem GetItem ()
	{
		return _item;
	}

	public string GetResponceString ()
	{
		return _responceString;
	}
}

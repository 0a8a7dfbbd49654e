/*
 * Verifies a Google Play purchase with a GET request whose query string holds the package name,
 * product id, token, price and order id. It polls the request every half second for up to 30
 * seconds. It reports exactly one result: the response parsed by GooglePlayPaymentCheckResult, an
 * HTTP error or a timeout. Items with an empty package name, product id or token, and every item
 * while TestFail is set, get ItemNotValid with no request. Log output appears only when _debug is
 * true.
 */
using UnityEngine;
using System.Collections;


public class GooglePlayPaymentCheck : AbstractPaymentCheck
{
	private const string SERVER = "https://purchase-check.example/mobile/purchases/?packageName={0}&productId={1}&token={2}&price={3}&orderId={4}";
	private const float TIMEOUT = 30f;
	private bool _debug;

    
    /// <summary>
    /// Static, so setting it makes every instance fail all checks as ItemNotValid until it is
    /// cleared.
    /// </summary>
    public static bool TestFail = false;

	public override void Init() {}

	public override void CheckPayment (IPaymentCheckItem item)
	{
		if (IsItemValid (item) && !TestFail)
		{
			// Placeholders are filled in order: package name, product id, token, price, then order
			// id.
			string request = string.Format (SERVER, item.GetPackageName (), item.GetProductId (), item.GetToken (), item.GetPrice (), item.GetOrderId());
			StartCoroutine (CheckRequest (request, item));
		}
		else
		{
			if (_debug)
				Debug.Log ("[GooglePlayPaymentCheck]: item not valid");
			GooglePlayPaymentCheckResult result = new GooglePlayPaymentCheckResult (PaymentCheckResultCode.ItemNotValid, item);
			FireOnPaymentCheckFinishedEvent (result);
		}
	}

	IEnumerator CheckRequest (string request, IPaymentCheckItem item)
	{
		WWW www = new WWW (request);
		if (_debug)
			Debug.Log ("[GooglePlayPaymentCheck]: start request " + request);

		float timer = 0f;

		// Waits are counted in 0.5 s steps, so at most 60 polls happen before the timeout result.
		while (timer < TIMEOUT)
		{

			if (www.isDone)
			{
				if (_debug)
					Debug.Log ("[GooglePlayPaymentCheck]: request finished");
				if (string.IsNullOrEmpty (www.error))
				{
					if (_debug)
						Debug.Log ("[GooglePlayPaymentCheck]: www result: " + www.text);

					GooglePlayPaymentCheckResult result = new GooglePlayPaymentCheckResult (www.text, item);
					FireOnPaymentCheckFinishedEvent (result);
				}
				else
				{
					if (_debug)
						Debug.Log ("[GooglePlayPaymentCheck]: http error: " + www.error);
					GooglePlayPaymentCheckResult result = new GooglePlayPaymentCheckResult (PaymentCheckResultCode.HttpError, item, www.error);
					FireOnPaymentCheckFinishedEvent (result);
				}
				
				// Ends the coroutine so the timeout result below is never raised after a finished
				// request.
				yield break;
			}

			yield return new WaitForSeconds (0.5f);
			timer += 0.5f;
		}

		if (_debug)
			Debug.Log ("[GooglePlayPaymentCheck]: timeout");
		GooglePlayPaymentCheckResult timout = new GooglePlayPaymentCheckResult (PaymentCheckResultCode.Timeout, item);
		FireOnPaymentCheckFinishedEvent (timout);

	}

	private bool IsItemValid (IPaymentCheckItem data)
	{
		// Order id and price are not checked here; they go into the request as they are.
		return !(string.IsNullOrEmpty(data.GetPackageName())|| string.IsNullOrEmpty(data.GetProductId()) ||
		string.IsNullOrEmpty (data.GetToken ()));
	}
}

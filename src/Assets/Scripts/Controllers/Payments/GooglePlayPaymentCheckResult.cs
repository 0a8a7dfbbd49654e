/*
 * Turns the answer to a purchase check into a result code, and keeps the checked item and the raw
 * text with it. The string constructor parses JSON. Any entry under "errors" gives
 * ErrorsFromServer. Otherwise purchaseState and consumptionState, each -1 when absent, choose the
 * code. The other constructors take a code that was decided elsewhere.
 */
using UnityEngine;

using JsonObject;


public class GooglePlayPaymentCheckResult : IPaymentCheckResult{
	private PaymentCheckResultCode _code;
	private IPaymentCheckItem _item;
	private string _responceString;

	public GooglePlayPaymentCheckResult(string inputString, IPaymentCheckItem item){
		JSON obj = new JSON (inputString);
		JSON[] errors = obj.ToArray<JSON>("errors");
		_item = item;
		_responceString = inputString;
		if (errors.Length > 0) {
			Debug.Log ("[GooglePlayPaymentCheck]: errors");
			_code = PaymentCheckResultCode.ErrorsFromServer;
		} else {
			int purchaseState = -1;
			int consumptionState = -1;
			if (obj.fields.ContainsKey ("purchaseState")) {
				purchaseState = obj.ToInt ("purchaseState");
			}
			if (obj.fields.ContainsKey ("consumptionState")) {
				consumptionState = obj.ToInt ("consumptionState");
			}
			// purchaseState matters only when consumptionState is 0, and Success needs both to be
			// 0. For example, purchaseState 1 with consumptionState 0 gives PurchaseStateError,
			// and a missing consumptionState (-1) gives ConsumptionStateError whatever
			// purchaseState is.
			if (purchaseState != 0 && consumptionState == 0) {
				Debug.Log ("[GooglePlayPaymentCheck]: purchase state error");
				_code = PaymentCheckResultCode.PurchaseStateError;
			} else if (consumptionState != 0) {
				Debug.Log ("[GooglePlayPaymentCheck]: consumption state");
				_code = PaymentCheckResultCode.ConsumptionStateError;
			} else {
				Debug.Log ("[GooglePlayPaymentCheck]: item purhcased");
				_code = PaymentCheckResultCode.Success;
			}
		}
	}
	/// <summary>
	/// No response text is stored here, so GetResponceString returns null for results built this
	/// way.
	/// </summary>
	public GooglePlayPaymentCheckResult(PaymentCheckResultCode code, IPaymentCheckItem item){
		_code = code;
		_item = item;
	}
	public GooglePlayPaymentCheckResult(PaymentCheckResultCode code, IPaymentCheckItem item, string wwwError){
		_code = code;
		_item = item;
		_responceString = wwwError;
	}

	public PaymentCheckResultCode GetCode(){return _code;}

	public IPaymentCheckItem GetItem(){ return _item;}

	public string GetResponceString(){ return _responceString;}
}

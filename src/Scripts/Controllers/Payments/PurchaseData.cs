/*
 * Holds one store purchase as it passes through the payment events: shop type, price, ids, token
 * and the result of its check. ReadDataFromJson leaves every field unchanged.
 */
using System;
using UnityEngine;

#pragma warning disable
public class PurchaseData {

	public ShopTypes Type;
	public string CurrencyCode;
	public int PriceInMicros;
	public string TransactionID;
	public string Sku;
	public string Token;
	public bool Checked;
	public IPaymentCheckResult CheckResult;

	public void ReadDataFromJson(string json)
	{
	}
}

/*
 * One store catalogue entry read from JSON: its shop type, store id and default price, both as
 * text and as a number, plus the currency code used before the store prices load.
 */
using System;
using JsonObject;

public class ShopItem {

	public ShopTypes Type;
	public string Id;
	public string DefaultPrice;
	public string DefaultCurrencyCode;
	public double DefaultPriceValue;

	#pragma warning restore

	public void ReadFromJson (JSON jsonObject)
	{
		string type = jsonObject.ToString ("type");
		// The type name must match a ShopTypes member exactly, because Enum.Parse throws on any
		// other name.
		Type = (ShopTypes)Enum.Parse (typeof(ShopTypes), type);
		Id = jsonObject.ToString ("id");
		DefaultPrice = jsonObject.ToString ("default_price");
		// The float read from JSON is widened to double.
		DefaultPriceValue = jsonObject.ToFloat ("default_price_value");
		DefaultCurrencyCode = jsonObject.ToString ("default_currency_code");
	}
}

/*
 * Wraps an OpenIAB Purchase so that it can be checked. It copies the sku and token when built,
 * keeps the purchase for its order id, and carries a price and purchase type given by the caller.
 * The package name is a fixed string.
 */
using UnityEngine;
using OnePF;

public class OpenIabPaymentCheckItem : IPaymentCheckItem{

	public string Sku;
	public string Token;
	
	private Purchase _puchase;
	private float _defaultPrice;
	private PurchaseType _purchaseType;

	#pragma warning disable
	/// <summary>
	/// item must not be null, because its Sku is read at once.
	/// </summary>
	public OpenIabPaymentCheckItem(Purchase item, float defaultPrice, PurchaseType purchaseType){
		this.Sku = item.Sku;
		this.Token = item.Token;
		_puchase = item;
		_defaultPrice = defaultPrice;
		_purchaseType = purchaseType;
	}
	
	public string GetPackageName(){return "com.brileren.Mermaid";}
	
	public string GetProductId(){ return Sku; }
	
	public string GetToken(){ return Token; }
	
	public string GetOrderId(){ return _puchase.OrderId; }
	
	public float GetPrice(){ return _defaultPrice; }
	
	public PurchaseType GetPurhaseType(){ return _purchaseType; }

	public Purchase GetPurchase(){ return _puchase; }

}

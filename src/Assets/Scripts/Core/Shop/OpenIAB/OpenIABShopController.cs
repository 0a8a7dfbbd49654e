/*
 * Connects the game to the OpenIAB billing plugin. TryInit reads store keys and items from a
 * resource, maps each item id as the SKU for the Google, Amazon and iOS stores, creates a
 * PaymentChecker and starts OpenIAB.init. Plugin events subscribed in Awake drive the rest:
 * billing support triggers an inventory query that fills AllItems and sends each owned purchase to
 * a server check. New purchases are checked the same way, a passed check starts a consume, and a
 * finished consume raises the purchase-succeeded event with its check result attached. Failures
 * raise matching events, and each check result is sent to analytics.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using OnePF;
using UnityEngine;

public class OpenIABShopController : BaseShopController
{
    /// <summary>
    /// Filled by ReadJson on the first TryInit; every method that loops over Items needs TryInit to
    /// have run first.
    /// </summary>
    List<ShopItem> Items;
    List<ItemStore> Stores;

    /// <summary>
    /// Item ids in the same order as Items; this array is what inventory queries ask for.
    /// </summary>
    private string[] _sku;
    /// <summary>
    /// Guards the one-time config read, checker creation and SKU mapping, so repeated TryInit calls
    /// only retry OpenIAB.init.
    /// </summary>
    private bool _skuMapped = false;

    /// <summary>
    /// True from OpenIAB.init until the plugin answers with billing supported or not supported.
    /// </summary>
    private bool _isInitInProcess = false;
    private bool _isSupported = false;
    private string _purchaseError;
    /// <summary>
    /// Only the most recent PurchaseItem type is kept, so purchase and consume failure events name
    /// that item even if another purchase was started.
    /// </summary>
    private ShopTypes _currentItem;
    /// <summary>
    /// Set only on purchase success; the consume-failed event reports this purchase.
    /// </summary>
    private Purchase _currentPurchase;

    private PaymentChecker _paymentChecker;
    /// <summary>
    /// Check results wait here until a consume for the same SKU succeeds; results for other SKUs
    /// stay in the list.
    /// </summary>
    private List<IPaymentCheckResult> _checkedPayments;

    /// <summary>
    /// The Log helpers write only when this is true; it starts false.
    /// </summary>
    private bool _debug;

    /// <summary>
    /// SKU to store details, created empty in TryInit and filled by the first successful inventory
    /// query; a value is null when the store returned no details for that SKU.
    /// </summary>
    public Dictionary<string, SkuDetails> AllItems { get; private set; }

    private void ReadJson()
    {
        Stores = new List<ItemStore>();
        Items = new List<ShopItem>();

        // Resources.Load returns null for a missing asset, and reading .text then throws.
        string fileText = Resources.Load<TextAsset>("Payment/OpenIabConfiguration").text;

        JsonObject.JSON _root = new JsonObject.JSON(fileText);

        JsonObject.JSON[] storesArray = _root.ToArray<JsonObject.JSON>("stores");
        foreach (JsonObject.JSON storeTmpl in storesArray)
        {
            ItemStore store = new ItemStore();
            store.ReadFromJson(storeTmpl);
            Stores.Add(store);
        }

        JsonObject.JSON[] itemsArray = _root.ToArray<JsonObject.JSON>("items");
        foreach (JsonObject.JSON item in itemsArray)
        {
            ShopItem shopItem = new ShopItem();
            shopItem.ReadFromJson(item);
            Items.Add(shopItem);
        }
    }

    public override void TryInit()
    {
        if (!_skuMapped)
        {
            // ReadJson replaces both lists, which is why it runs only inside this one-time block.
            ReadJson();

            // The checker lives on the same GameObject, so it shares the lifetime kept by
            // DontDestroyOnLoad in Awake.
            _paymentChecker = gameObject.AddComponent<PaymentChecker>();
            _paymentChecker.Init();
            _paymentChecker.OnPaymentCheckFinished += _paymentChecker_OnPaymentCheckFinished;

            _checkedPayments = new List<IPaymentCheckResult>();

            _sku = new string[Items.Count];

            AllItems = new Dictionary<string, SkuDetails>(Items.Count);

            for (int i = 0; i < Items.Count; i++)
            {
                // The same id is used as the store SKU in all three stores, so config ids must
                // match the store listings.
                OpenIAB.mapSku(Items[i].Id, OpenIAB_Android.STORE_GOOGLE, Items[i].Id);
                OpenIAB.mapSku(Items[i].Id, OpenIAB_Android.STORE_AMAZON, Items[i].Id);
                OpenIAB.mapSku(Items[i].Id, OpenIAB_iOS.STORE, Items[i].Id);

                _sku[i] = Items[i].Id;
            }

            _skuMapped = true;
        }

        // After billing is reported unsupported, both flags are false, so a later TryInit calls
        // OpenIAB.init again.
        if (!_isInitInProcess && !_isSupported)
        {
            OnePF.Options options = new OnePF.Options();
            options.verifyMode = OptionsVerifyMode.VERIFY_EVERYTHING;
            foreach (var item in Stores)
            {
                // Only Market entries add a key, under the Google store name; other store types
                // add nothing.
                switch (item.Type)
                {
                    case StoreTypes.Market:
                        options.storeKeys.Add(OpenIAB_Android.STORE_GOOGLE, item.PublicKey);
                        break; 
                        
                }
            }
            

            OpenIAB.init(options);
            _isInitInProcess = true;
        }
    }

    public override void PurchaseItem(ShopTypes type)
    {
        if (!_isSupported)
        {
            return;
        }
        // If no configured item has this type, nothing happens and no failure event fires.
        if (Items.Any(x => x.Type == type))
        {
            ShopItem item = Items.FirstOrDefault(x => x.Type == type);
            if (item != null)
            {
                // Recorded before the purchase call so onPurchaseFailed can name the item; the
                // result arrives later through the plugin events.
                _currentItem = type;
				OpenIAB.purchaseProduct(item.Id, string.Empty);
            }
            else
            {
                LogError("Unknown shop type: " + type);
            }
        }
    }

    public override void QueryInventory()
    {
        if (!_isSupported)
        {
            LogError("ShopController.LoadPrices: Payment system NOT SUPPORTED!");
            return;
        }

        if (_isInitInProcess)
        {
            LogError("ShopController.LoadPrices: Init in process");
            return;
        }
        // Runs only while AllItems is empty, so prices are fetched once; RestorePurchases is the
        // path that queries again regardless.
        if (AllItems.Count == 0)
        {
            OpenIAB.queryInventory(_sku);
        }
    }

    public override string GetIdForItem(ShopTypes type)
    {
        string result = string.Empty;
        // Before TryInit, AllItems is null and this returns an empty string; the id itself comes
        // from the config Items, not the store.
        if (AllItems != null)
        {
            foreach (ShopItem item in Items)
            {
                if (item.Type == type)
                {
                    return item.Id;
                }
            }
        }

        return result;
    }

    public override string GetPriceForItem(ShopTypes type)
    {
        string result = string.Empty;
        if (AllItems != null)
        {
            foreach (ShopItem item in Items)
            {
                if (item.Type == type)
                {
                    // An empty result means the store gave no details; GetDefaultPriceForItem
                    // gives the configured fallback.
                    if (AllItems.ContainsKey(item.Id) && AllItems[item.Id] != null)
                    {
                        result = AllItems[item.Id].Price;
                        break;
                    }
                }
            }
        }

        return result;
    }

	/// <summary>
	/// Without a break, the last matching item decides. TryParse sets result to 0 on failure, so
	/// "2.5" gives 2.5 and an unparsable value gives 0 with an error log.
	/// </summary>
	public override double GetPriceValueForItem(ShopTypes type)
    {
        double result = 0;
        if (AllItems != null)
        {
            foreach (ShopItem item in Items)
            {
                if (item.Type == type)
                {
                    if (AllItems.ContainsKey(item.Id) && AllItems[item.Id] != null)
                    {
                        if (!double.TryParse(AllItems[item.Id].PriceValue, out result))
                        {
                            LogError(string.Format("cannot parse price for item {0}, priceValue: {1}", item.Id, AllItems[item.Id].PriceValue));
                        }
                    }
                }
            }
        }

        return result;
    }

    public override string GetCurrencyCodeForItem(ShopTypes type)
    {
        string result = string.Empty;
        if (AllItems != null)
        {
            foreach (ShopItem item in Items)
            {
                if (item.Type == type)
                {
                    if (AllItems.ContainsKey(item.Id) && AllItems[item.Id] != null)
                    {
                        return AllItems[item.Id].CurrencyCode;
                    }
                }
            }
        }

        return result;
    }

    /// <summary>
    /// Defaults come from config, so they work before any store query but still need TryInit to
    /// have loaded Items.
    /// </summary>
    public override string GetDefaultPriceForItem(ShopTypes type)
    {
        foreach (ShopItem item in Items)
        {
            if (item.Type == type)
            {
                return item.DefaultPrice;
            }
        }

        return string.Empty;
    }

    public override double GetDefaultPriceValueForItem(ShopTypes type)
    {
        foreach (ShopItem item in Items)
        {
            if (item.Type == type)
            {
                return item.DefaultPriceValue;
            }
        }

        return 0;
    }

    public override string GetDefaultCurrencyCodeForItem(ShopTypes type)
    {
        foreach (ShopItem item in Items)
        {
            if (item.Type == type)
            {
                return item.DefaultCurrencyCode;
            }
        }

        return string.Empty;
    }

    public override bool RestorePurchases()
    {
        if (!_isSupported)
        {
            LogError("ShopController.LoadPrices: Payment system NOT SUPPORTED!");
        }
        else if (_isInitInProcess)
        {
            LogError("ShopController.LoadPrices: Init in process");
        }
        else
        {
            // Re-queries even when AllItems is filled; onQueryInventorySucceeded then re-checks
            // every owned purchase, which is how restore takes effect.
            OpenIAB.queryInventory(_sku);
            return true;
        }

        return false;
    }

    public override bool IsRestoreAvaliable()
    {
        // Restore is offered in the editor and on Android only.
        if (Application.isEditor || Application.platform == RuntimePlatform.Android)
            return true;
        return false;
    }

    void Awake()
    {
        // Keeps this controller, and its subscriptions to the static plugin events, alive across
        // scene loads.
        DontDestroyOnLoad(gameObject);

		// These are static events; OnDestroy removes each handler so a destroyed controller is not
		// called.
		OpenIABEventManager.billingSupportedEvent += onBillingSupported;
		OpenIABEventManager.billingNotSupportedEvent += onBillingNotSupported;
		OpenIABEventManager.queryInventorySucceededEvent += onQueryInventorySucceeded;
		OpenIABEventManager.queryInventoryFailedEvent += onQueryInventoryFailed;
		OpenIABEventManager.purchaseSucceededEvent += onPurchaseSucceded;
		OpenIABEventManager.purchaseFailedEvent += onPurchaseFailed;
		OpenIABEventManager.consumePurchaseSucceededEvent += onConsumePurchaseSucceeded;
		OpenIABEventManager.consumePurchaseFailedEvent += onConsumePurchaseFailed;
		OpenIABEventManager.transactionRestoredEvent += onTransactionRestored;
		OpenIABEventManager.restoreSucceededEvent += onRestoreSucceeded;
		OpenIABEventManager.restoreFailedEvent += onRestoreFailed;
    }

    

    void OnDestroy()
    {
		OpenIABEventManager.billingSupportedEvent -= onBillingSupported;
		OpenIABEventManager.billingNotSupportedEvent -= onBillingNotSupported;
		OpenIABEventManager.queryInventorySucceededEvent -= onQueryInventorySucceeded;
		OpenIABEventManager.queryInventoryFailedEvent -= onQueryInventoryFailed;
		OpenIABEventManager.purchaseSucceededEvent -= onPurchaseSucceded;
		OpenIABEventManager.purchaseFailedEvent -= onPurchaseFailed;
		OpenIABEventManager.consumePurchaseSucceededEvent -= onConsumePurchaseSucceeded;
		OpenIABEventManager.consumePurchaseFailedEvent -= onConsumePurchaseFailed;
		OpenIABEventManager.transactionRestoredEvent -= onTransactionRestored;
		OpenIABEventManager.restoreSucceededEvent -= onRestoreSucceeded;
		OpenIABEventManager.restoreFailedEvent -= onRestoreFailed;

        // Releases the billing service; OnApplicationQuit does the same on quit.
        OpenIAB.unbindService();
    }

    /// <summary>
    /// Price sent to the checker and to analytics, as float; 0 when the SKU matches no configured
    /// item.
    /// </summary>
    private float GetDefaultPriceForPurchase(Purchase purchase)
    {
        foreach (ShopItem item in Items)
        {
            if (purchase.Sku == item.Id)
            {
                return (float) item.DefaultPriceValue;
            }
        }

        return 0;
    }

    /// <summary>
    /// Falls back to default(PurchaseType) when the SKU matches no configured item.
    /// </summary>
    private PurchaseType GetPuchaseTypeForPurchase(Purchase purchase)
    {
        foreach (ShopItem item in Items)
        {
            if (purchase.Sku == item.Id)
            {
                return GetPurchaseTypeFromShopType(item.Type);
            }
        }
        return default(PurchaseType);
    }

    private void onQueryInventorySucceeded(Inventory inventory)
    {
        if (inventory == null)
        {
            Log("onQueryInventorySucceeded: inventory is null");
            return;
        }
        
        // Only SKUs not yet present are added. A null entry from an earlier query stays, because
        // ContainsKey is then true.
        foreach (string sku in _sku)
        {
            if (!AllItems.ContainsKey(sku))
            {
                AllItems.Add(sku, inventory.GetSkuDetails(sku));
                if (inventory.GetSkuDetails(sku) == null)
                {
                    Log(String.Format("inventory.GetSkuDetails({0}) is Null", sku));
                }
                else{
                    Log(inventory.GetSkuDetails(sku).ToString());
                }
                
            }
        }

        // Every owned SKU goes through the server check, and a passed check leads to a consume, so
        // this query also finishes purchases left unconsumed.
        List<string> ownedSkus = inventory.GetAllOwnedSkus();

        Log("Query inventory succeeded: " + inventory);
        foreach (var ownedSku in ownedSkus)
        {
            Purchase purchase = inventory.GetPurchase(ownedSku);
            OpenIabPaymentCheckItem item = new OpenIabPaymentCheckItem(inventory.GetPurchase(ownedSku), GetDefaultPriceForPurchase(purchase), GetPuchaseTypeForPurchase(purchase));
            _paymentChecker.CheckPayment(item);
            Log("==> Purchase restored: " + ownedSku);
        }
        // Raised as soon as the checks are started, not when they finish.
        FireOnQureyInventoryFinished(true);
    }

    private void onBillingSupported()
    {
        _isSupported = true;
        _isInitInProcess = false;

        // _isInitInProcess was cleared above, so QueryInventory's guards pass and the first price
        // query runs.
        QueryInventory();
    }

    private void onBillingNotSupported(string error)
    {
        LogWarning("ShopController. Billing not supported: " + error);
        _isInitInProcess = false;
        _isSupported = false;
        _purchaseError = error;
    }

    private void onQueryInventoryFailed(string error)
    {
        LogWarning("Query inventory failed: " + error);
        FireOnQureyInventoryFinished(false);
    }

    private void onPurchaseSucceded(Purchase purchase)
    {
        Log("purchase success");

        // Kept so onConsumePurchaseFailed can report which purchase failed.
        _currentPurchase = purchase;
        OpenIabPaymentCheckItem item = new OpenIabPaymentCheckItem(purchase, GetDefaultPriceForPurchase(purchase), GetPuchaseTypeForPurchase(purchase));
        _paymentChecker.CheckPayment(item);
    }

    /// <summary>
    /// Handles each checker result. A pass starts a consume, and a failure raises the check-failed
    /// event with the matching item's data. Either way one analytics event is sent.
    /// </summary>
    private void _paymentChecker_OnPaymentCheckFinished(IPaymentCheckResult checkResult)
    {
        Log("check payment finished");

        OpenIabPaymentCheckItem responceItem = checkResult.GetItem() as OpenIabPaymentCheckItem;
        // Stored before the consume starts so onConsumePurchaseSucceeded can attach this result to
        // the data it raises.
        _checkedPayments.Add(checkResult);

        if (responceItem != null)
        {
		    if (checkResult.GetCode() == PaymentCheckResultCode.Success)
		    {
                Log("check success - start consume!");
                OpenIAB.consumeProduct(responceItem.GetPurchase());
		    }

            else
            {
                Log("check failed - " + checkResult.GetCode());
                foreach (ShopItem shopItem in Items)
                {
                    if (shopItem.Id == responceItem.Sku)
                    {
                        PurchaseData data = GeneratePurchaseData(shopItem, responceItem.GetPurchase());
                        data.Checked = true;
                        data.CheckResult = checkResult;
                        FireOnItemCheckFailed(data);
                        break;
                    }
                }
            }
        }

        AnalyticsEvent eventObject = new AnalyticsEvent();
        
        eventObject.event_id = "6.10"; 
        eventObject.event_name = "transaction server";
        eventObject.event_category = "transaction";
        eventObject.text1 = checkResult.GetItem().GetProductId();
        eventObject.text3 = checkResult.GetResponceString();
        eventObject.value6 = (int)checkResult.GetCode();
        // Trim removes the listed characters only from both ends, so "GPA.1234-5678" becomes
        // "1234-5678".
        eventObject.screen = checkResult.GetItem().GetOrderId().Trim(new char[] { 'A', 'B', 'C', 'D', 'E', 'F', 'G', 'H', 'I', 'K', 'L', 'M', 'N', 'O', 'P', 'Q', 'R', 'S', 'T', 'V', 'X', 'Y', 'Z', '.' });
        // Price in cents, truncated toward zero: 2.5 becomes 250.
        eventObject.event_value = (int)(responceItem.GetPrice() * 100f);
        eventObject.value3 = UserDataHolder.GetCoinsFromPurchaseType(responceItem.GetPurhaseType());
		
		// Codes not listed here leave event_label unset.
		switch (checkResult.GetCode())
		{
		case PaymentCheckResultCode.Success:
			eventObject.event_label = "valid";
			break;

		case PaymentCheckResultCode.ItemNotValid:
		case PaymentCheckResultCode.ConsumptionStateError:
		case PaymentCheckResultCode.PurchaseStateError:
			eventObject.event_label = "risk";
			break;

		case PaymentCheckResultCode.Timeout:
		case PaymentCheckResultCode.HttpError:
		case PaymentCheckResultCode.ErrorsFromServer:
			eventObject.event_label = "undefined";
			break;
		}

        AppController.GetInstance().AnalyticsSender.SendEvent(eventObject);
    }

    private void onPurchaseFailed(int errorCode, string error)
    {
        LogWarning("Purchase failed: " + error);
        // The error text is only logged; listeners get the item type recorded by the last
        // PurchaseItem.
        FireOnItemPurchaseFailed(_currentItem);
    }

    private void onConsumePurchaseSucceeded(Purchase purchase)
    {
        Log("Consume purchase succeded: " + purchase.Serialize());

        foreach (ShopItem item in Items)
        {
            if (item.Id == purchase.Sku)
            {
                 PurchaseData data = GeneratePurchaseData(item, purchase);

                // Attaches the stored check result for this SKU, if any, and removes it from the
                // list.
                AddPaymentCheckResult(data, purchase);

                FireOnItemPurchaseSucceded(data);
                break;
            }
        }
    }

    private PurchaseData GeneratePurchaseData(ShopItem shopItem, Purchase purchase)
    {
        PurchaseData data = new PurchaseData
        {
            Type = shopItem.Type,
            Sku = purchase.Sku,
            Token = purchase.Token,
            TransactionID = purchase.OrderId
        };

        return data;
    }

    /// <summary>
    /// Takes the first stored result whose product id equals the purchase SKU and marks the data as
    /// checked.
    /// </summary>
    private void AddPaymentCheckResult(PurchaseData purchaseData, Purchase purchase)
    {
        IPaymentCheckResult data = null;
        foreach (IPaymentCheckResult result in _checkedPayments)
        {
            if (result.GetItem().GetProductId() == purchase.Sku)
            {
                data = result;
                break;
            }
        }
        if (data != null)
        {
            purchaseData.Checked = true;
            purchaseData.CheckResult = data;
        }

        // Removing it stops a later purchase of the same SKU from picking up this old result.
        _checkedPayments.Remove(data);
    }

    private void onConsumePurchaseFailed(string error)
    {
        LogWarning("Consume purchase failed: " + error);
        // _currentPurchase is the last purchase reported by purchaseSucceededEvent, which may not
        // be the one whose consume failed, for example when the consume came from an inventory
        // query.
        FireOnItemConsumePurchaseFailed(error, _currentPurchase, _currentItem);
    }

    private void onTransactionRestored(string sku)
    {
        Log("Transaction restored: " + sku);
    }

    private void onRestoreSucceeded()
    {
        Log("Transactions restored successfully");
    }

    private void onRestoreFailed(string error)
    {
        Log("Transaction restore failed: " + error);
    }

    private void OnApplicationQuit()
    {
        OpenIAB.unbindService();
    }

    private PurchaseType GetPurchaseTypeFromShopType(ShopTypes type)
    {
        // A numeric cast, so ShopTypes and PurchaseType must give matching members the same
        // numeric value; ShopTypes value 3 becomes PurchaseType value 3.
        return (PurchaseType)type;
    }
        
    /// <summary>
    /// This helper and the two below it write only when _debug is true, adding a class-name prefix.
    /// </summary>
    private void Log(string message)
    {
        if (_debug)
		UnityEngine.Debug.Log("[OpenIABShopController]: " + message);
    }

    private void LogError(string message)
    {if (_debug)
        UnityEngine.Debug.LogError("[OpenIABShopController]: " + message);
    }

    private void LogWarning(string message)
    {if (_debug)
        UnityEngine.Debug.LogWarning("[OpenIABShopController]: " + message);
	}
}

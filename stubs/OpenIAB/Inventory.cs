// Stand-in for OpenIAB's (OnePF) billing data: the inventory a query answers (SKU details and owned purchases),
// a purchase with its receipt token, and a SKU's price as the store shows it.
using System.Collections.Generic;
using System.Linq;

namespace OnePF
{
    public class Inventory
    {
        private readonly Dictionary<string, SkuDetails> _skuMap = new Dictionary<string, SkuDetails>();
        private readonly Dictionary<string, Purchase> _purchaseMap = new Dictionary<string, Purchase>();

        public SkuDetails GetSkuDetails(string sku)
        {
            SkuDetails details;
            return _skuMap.TryGetValue(sku, out details) ? details : null;
        }

        public Purchase GetPurchase(string sku)
        {
            Purchase purchase;
            return _purchaseMap.TryGetValue(sku, out purchase) ? purchase : null;
        }

        public List<string> GetAllOwnedSkus()
        {
            return _purchaseMap.Keys.ToList();
        }

        internal void AddSkuDetails(string sku, SkuDetails details)
        {
            _skuMap[sku] = details;
        }

        internal void AddPurchase(string sku, Purchase purchase)
        {
            _purchaseMap[sku] = purchase;
        }

        public override string ToString()
        {
            return "{purchaseMap:{" + string.Join(",", _purchaseMap.Keys) + "},skuMap:{" + string.Join(",", _skuMap.Keys) + "}}";
        }
    }

    public class Purchase
    {
        internal Purchase(string sku, string token, string orderId)
        {
            Sku = sku;
            Token = token;
            OrderId = orderId;
        }

        public string Sku { get; private set; }

        public string Token { get; private set; }

        public string OrderId { get; private set; }

        /// <summary>
        /// Writes only sku, token and orderId here, while the plugin's Purchase also writes fields
        /// such as purchase time and signature.
        /// </summary>
        public string Serialize()
        {
            JsonObject.JSON json = new JsonObject.JSON();
            json.fields.Add("sku", Sku);
            json.fields.Add("token", Token);
            json.fields.Add("orderId", OrderId);
            return json.serialized;
        }
    }

    public class SkuDetails
    {
        internal SkuDetails(string price, string priceValue, string currencyCode)
        {
            Price = price;
            PriceValue = priceValue;
            CurrencyCode = currencyCode;
        }

        public string Price { get; private set; }

        public string PriceValue { get; private set; }

        public string CurrencyCode { get; private set; }

        public override string ToString()
        {
            return "{price:" + Price + ",priceValue:" + PriceValue + ",currencyCode:" + CurrencyCode + "}";
        }
    }
}

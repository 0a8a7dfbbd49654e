/*
 * A purchase button that always writes its price into a localized pattern, ignoring
 * `_isPriceOnButton`.
 */
using UnityEngine;

public class PurchaseOfferButtonFormatted : PurchaseOfferButton
{
    [SerializeField]
    private LangElement _patternElement = LangElement.BuyFor;
    
    public override void RefreshPrice(string priceString)
    {
        // The pattern's {0} placeholder receives the price string. `_patternElement` defaults to
        // `BuyFor` and can be changed in the inspector.
        _textMeshController.Text = string.Format(LangManager.GetText(_patternElement), priceString);
        _textMeshController.Commit();
    }
}

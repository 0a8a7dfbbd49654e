/*
 * An invite offer window with one layout per mode. It shows only the layout for the current mode
 * and writes the price of the first purchase item into that layout's price text. It also replaces
 * the invite message with a localized text.
 */
using UnityEngine;

public class Summer2016OfferWindow : InviteOfferWindow
{
    [SerializeField]
    private GameObject[] _layouts; 
    
    [SerializeField]
    private TextMeshController[] _priceTextMesh;
    
    [SerializeField]
    private Vector3[] _purchaseButtonPositions;

    [SerializeField]
    private GameObject[] _boosterIndicators;

    protected override void RefreshLayout()
    {
        // `_mode` cast to int indexes both `_layouts` and `_priceTextMesh`, so both arrays must be
        // ordered by the mode values.
        int idx = (int)_mode;

        for (int i = 0; i < _layouts.Length; i++)
        {
            _layouts[i].SetActive(i == idx);
        }

        // Reads `_itemToPurchase[0]`, so this must run after the base `Init` has filled the items.
        string priceString = _paymentController.GetPriceForPackage(_itemToPurchase[0]);
        _priceTextMesh[idx].Text = string.Format(LangManager.GetText(LangElement.SunnyDays2016WindowText2), priceString);
        _priceTextMesh[idx].Commit();
    }

    protected override SelectFriendData GetSelectData()
    {
        SelectFriendData selectFriendData = base.GetSelectData();
        selectFriendData.Message = LangManager.GetText(LangElement.Summer2016OfferInviteText);
        return selectFriendData;
    }
}

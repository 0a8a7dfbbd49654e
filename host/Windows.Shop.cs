// The window prefabs of purchases and offers (the special offer, the offer windows, a failed purchase, the restore of purchases), as the preloader's inspector lists them.
using System;
using System.Collections.Generic;
using UnityEngine;

public static partial class Windows
{
    [Windows]
    private static void Shop(List<WindowsController.WindowPrefab> windows)
    {
        // Its close, purchase, price and coins objects are the blanks of its fields (CloseButton, PurchaseButton, Price, Coins).
        Add(windows, WindowType.Action, typeof(ActionWindow));

        // The message says why the receipt was refused; the OK and close buttons close it.
        Add(windows, WindowType.FailedPurchase, typeof(FailedPurchaseWindow));

        // The indicator shows while the store is asked, the success group once it answered.
        Add(windows, WindowType.RestorePurchase, typeof(RestorePurchasesWindow));

        // The offer windows that OffersShowController names by their offer id, with a purchase button per purchase of the offer.
        GameObject smile = Add(windows, WindowType.SmileFestival2016, typeof(SmileFestival2016OfferWindow));
        OfferPurchaseButtons(smile, typeof(PurchaseOfferButtonFormatted), "PurchaseButton");

        GameObject valentine = Add(windows, WindowType.ValentinesDay2017, typeof(ValentinesDay2017OfferWindow));
        OfferPurchaseButtons(valentine, typeof(PurchaseOfferButtonFormatted), "PurchaseButton");

        // Invite mode shows the invite button and the first purchase, shared mode the second (the shared offer's).
        GameObject autumn = Add(windows, WindowType.Autumn2016, typeof(Autumn2016OfferWindow));
        OfferPurchaseButtons(autumn, typeof(PurchaseOfferButton), "PurchaseButton", "PurchaseSharedButton");
    }

    /// <summary>The purchase buttons of an offer window: each a tk2dUIItem with its price text, in the order of the offer's purchases.</summary>
    private static void OfferPurchaseButtons(GameObject window, Type buttonClass, params string[] names)
    {
        PurchaseOfferButton[] buttons = new PurchaseOfferButton[names.Length];
        for (int i = 0; i < names.Length; i++)
        {
            tk2dUIItem item = Scenes.Button(window, names[i], buttonClass);
            buttons[i] = (PurchaseOfferButton)item.GetComponent(buttonClass);
            Scenes.Set(buttons[i], "_button", item);
            Scenes.Set(buttons[i], "_textMeshController", Scenes.Child<TextMeshController>(item.gameObject, "Price"));
            Scenes.Set(buttons[i], "_isPriceOnButton", true);
        }
        Scenes.Set(window.GetComponent<PaymentOfferWindow>(), "_purchaseButton", buttons);
    }
}

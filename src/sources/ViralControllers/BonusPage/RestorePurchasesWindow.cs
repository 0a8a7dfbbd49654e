/*
 * Restores earlier purchases when shown, with a busy indicator until the payment controller
 * reports the inventory. The window then shows a success view, or closes on failure. While it is
 * open, other windows may be added in the background, and closing turns that off again. In the
 * editor, a coroutine opens three reward windows a second apart and then reports success.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

public class RestorePurchasesWindow : WindowWithClose 
{
    [SerializeField]
    private GameObject _successGameObject;

    [SerializeField]
    private GameObject _indicator;

    private PaymentController _paymentController;

    void Start()
    {
        // OnEnable, which Unity runs before Start, has already looked the controller up, so this
        // call finds it set.
        this.FindPaymentController();

        _paymentController.RestorePurchases();
       
        _successGameObject.SetActive(false);
        _indicator.SetActive(true);

        _windowsController.EnableAddWindowsInBackground(true);

        if (Application.isEditor)
        {
            StartCoroutine(this.Test());
        }
    }

    private void FindPaymentController()
    {
        if (_paymentController == null)
        {
            _paymentController = AppController.GetInstance().PaymentController;
        }
    }
    
    protected override void OnEnable()
    {
        base.OnEnable();
        // The lookup is needed here because OnEnable runs before Start and subscribes at once.
        this.FindPaymentController();
        _paymentController.OnQueryInventorySucceded += this.OnQueryInventorySucceded;
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        _paymentController.OnQueryInventorySucceded -= this.OnQueryInventorySucceded;
    }

    private void OnQueryInventorySucceded(bool success)
    { 
        // A failed query closes the window, which also turns off background window adding.
        if (!success)
        {
            this.CloseWithEvent();
            return;
        }
        
        _indicator.SetActive(false);
        _successGameObject.SetActive(true);
    }

    private IEnumerator Test()
    {
        yield return new WaitForSeconds(1);
        
        var window = _windowsController.ShowWindow<RewardWindow>(WindowType.Reward);
        List<RewardNodeItem> rew = new List<RewardNodeItem>();
        rew.Add(new RewardNodeItem() { Type = RewardType.Coins, Quantity = 10 });
        window.Initialze(rew);

        yield return new WaitForSeconds(1);

        var window2 = _windowsController.ShowWindow<RewardWindow>(WindowType.Reward);
        rew = new List<RewardNodeItem>();
        rew.Add(new RewardNodeItem() { Type = RewardType.Coins, Quantity = 10 });
        window2.Initialze(rew);

        yield return new WaitForSeconds(1);

        var window3 = _windowsController.ShowWindow<RewardWindow>(WindowType.Reward);
        rew = new List<RewardNodeItem>();
        rew.Add(new RewardNodeItem() { Type = RewardType.Coins, Quantity = 10 });
        window3.Initialze(rew);

        this.OnQueryInventorySucceded(true);
    }

    /// <summary>
    /// This pairs with the enable call made in Start.
    /// </summary>
    protected override void CloseWithEvent()
    {
        base.CloseWithEvent();
        _windowsController.EnableAddWindowsInBackground(false);
    }
}

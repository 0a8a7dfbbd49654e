/*
 * Shows a purchase package's price from the payment controller and raises OnPackageButtonPressed
 * with the package's PurchaseType when its purchase button is clicked. Init has to be called to
 * fill in the prices. The click subscription follows enable and disable, so a disabled button
 * raises nothing.
 */
using UnityEngine;

public class BasePackageButton : MonoBehaviour 
{
    public event System.Action<PurchaseType> OnPackageButtonPressed;
    public PurchaseType Type;

    [SerializeField]
    protected TextMeshController crossedPrice;

    [SerializeField]
    protected TextMeshController realPrice;

    [SerializeField]
    protected tk2dUIItem buttonPurchase;

    public virtual void Init()
    {
        var paymentController = AppController.GetInstance().PaymentController;

        realPrice.Text = paymentController.GetPriceForPackage(Type);
        realPrice.Commit();

        if (crossedPrice != null)
        {
            // The crossed-out old price is optional and is shown with two decimals, so 4.5 appears
            // as "4.50".
            crossedPrice.Text = paymentController.GetOldPrice(Type).ToString("F2");
            crossedPrice.Commit();
        }
    }

    protected virtual void OnEnable()
    {
        buttonPurchase.OnClickUIItem += buttonPurchase_OnClickUIItem;
    }

    protected virtual void OnDisable()
    {
        buttonPurchase.OnClickUIItem -= buttonPurchase_OnClickUIItem;
    }

    private void buttonPurchase_OnClickUIItem(tk2dUIItem obj)
    {
        if(OnPackageButtonPressed != null)
        {
            OnPackageButtonPressed(Type);
        }
    }

}

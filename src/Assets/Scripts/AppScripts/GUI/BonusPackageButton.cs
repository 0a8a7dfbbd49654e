/*
 * Raises OnButtonPressed with itself when its button is clicked, so a handler can read the package
 * type through GetPackageType. The subscription follows enable and disable, and Start sets the
 * localized "buy for" label once.
 */
using UnityEngine;


public class BonusPackageButton : MonoBehaviour
{
    public event System.Action<BonusPackageButton> OnButtonPressed;

    [SerializeField]
    private tk2dUIItem _mainButton;

    [SerializeField]
    protected BonusPackageType _type;

    [SerializeField]
    protected  TextMeshController _buyForText;

    private void Start()
    {
        LocalizeButtonsText();
    }

    private void OnEnable()
    {
        _mainButton.OnClickUIItem += OnMainButtonPressed;
    }

    private void OnDisable()
    {
        _mainButton.OnClickUIItem -= OnMainButtonPressed;
    }

    private void OnMainButtonPressed(tk2dUIItem obj)
    {
        if (OnButtonPressed != null)
        {
            OnButtonPressed(this);
        }
    }

    public BonusPackageType GetPackageType()
    {
        return _type;
    }

    protected virtual void LocalizeButtonsText()
    {
        string buyFor = LangManager.GetText(LangElement.BuyFor);
        // Fills placeholder {0} of the localized text with an empty string, so the label shows no
        // price.
        string buyWithPrice = string.Format(buyFor, string.Empty);

        _buyForText.Text = buyWithPrice;
        _buyForText.ChangeFont(LangManager.GetCurrentFont());
        _buyForText.Commit();
    }
}

/*
 * Shows the player's coin count in a text mesh and opens the bank window when the coins button is
 * tapped. OnEnable subscribes to the button and to coin changes and refreshes the text. OnDisable
 * removes both handlers, so a hidden panel gets no updates.
 */
using UnityEngine;

public class CoinsPanelController : MonoBehaviour
{
    public TextMeshController CoinsText;
    public tk2dUIItem CoinsButton;

    private void Start()
    {
        RefreshCoinsText();
    }

    private void RefreshCoinsText()
    {
        CoinsText.Text = UserDataHolder.GetCoins().ToString();
        CoinsText.Commit();
    }

    private void OnEnable()
    {
        CoinsButton.OnClickUIItem += OnCoinsButtonPressed;
        UserDataHolder.OnCoinsChanged += OnCoinsChanged;
        RefreshCoinsText();
    }

    private void OnDisable()
    {
        CoinsButton.OnClickUIItem -= OnCoinsButtonPressed;
        UserDataHolder.OnCoinsChanged -= OnCoinsChanged;
    }

    private void OnCoinsButtonPressed(tk2dUIItem obj)
    {
        // Ignores taps while the bank is already open, so a second tap does not show it again.
        if (AppController.GetInstance().WindowsController.IsWindowActive(WindowType.Bank))
        {
            return;
        }

        AnalyticsSender.Reason = TransactionReason.Simple;

        BankWindow bankWindow =
            AppController.GetInstance().WindowsController.ShowWindow(WindowType.Bank) as BankWindow;
        // Relies on ShowWindow returning a BankWindow for this type; with the as-cast, any other
        // result would be null.
        bankWindow.SetReason(BankWindowReason.OpenStore);
    }

    private void OnCoinsChanged()
    {
        RefreshCoinsText();
    }
}

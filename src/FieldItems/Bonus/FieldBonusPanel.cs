/*
 * Connects the tornado, dolphin and hoop buttons to the field's bonuses while the panel is
 * enabled. A press acts only when the field has no input lock and no selection mode, and then only
 * if the player owns that bonus or has coins for its price; otherwise the buy-bonus window opens.
 * Tornado fires at once, while dolphin and hoop first enter selection mode and are paid for only
 * once a target is picked.
 */
using UnityEngine;

public class FieldBonusPanel : MonoBehaviour
{
    public tk2dUIItem TornadoButton;
    public tk2dUIItem DolphinButton;
    public tk2dUIItem HoopButton;

    public FieldController FieldController;
    public Dolphin Dolphin;
    public Hoop Hoop;

    void OnEnable()
    {
        TornadoButton.OnClickUIItem += OnTornadoButtonPressed;
        DolphinButton.OnClickUIItem += OnDolphinButtonPressed;
        HoopButton.OnClickUIItem += OnHoopButtonPressed;
    }

    void OnDisable()
    {
        TornadoButton.OnClickUIItem -= OnTornadoButtonPressed;
        DolphinButton.OnClickUIItem -= OnDolphinButtonPressed;
        HoopButton.OnClickUIItem -= OnHoopButtonPressed;
    }

    void OnTornadoButtonPressed(tk2dUIItem item)
    {
        // The && order matters: a busy field fails before IsCanSpend runs, so it never opens the
        // buy-bonus window.
        if (IsFieldReady() && IsCanSpend(BonusTypes.Tornado))
        {
            Spend(BonusTypes.Tornado);
            FieldController.UseTornado(delegate { });
        }
    }

    void OnDolphinButtonPressed(tk2dUIItem item)
    {
        if (IsFieldReady() && IsCanSpend(BonusTypes.Dolphin))
        {
            FieldController.PrepareSelectionMode(target =>
            {
                // Affordability was checked on the press, but payment happens here, so a null
                // target costs nothing.
                if (target != null)
                {
                    Spend(BonusTypes.Dolphin);
                    Dolphin.Activate(target, null);
                }
            });
        }
    }

    void OnHoopButtonPressed(tk2dUIItem item)
    {
        if (IsFieldReady() && IsCanSpend(BonusTypes.Hoop))
        {
            FieldController.PrepareSelectionMode(target =>
            {
                if (target != null)
                {
                    Spend(BonusTypes.Hoop);
                    Hoop.Activate(target, null);
                }
            });
        }
    }

    bool IsFieldReady()
    {
        return !FieldController.GetInputLockedState() && !FieldController.GetSelectionModeState();
    }

    bool IsCanSpend(BonusTypes type)
    {
        if (UserDataHolder.CheckBonus(type) || UserDataHolder.CheckCoins(UserDataHolder.GetBonusPrice(type)))
        {
            return true;
        }
        AppController.GetInstance().WindowsController.ShowWindow(WindowType.BuyBonus);
        return false;
    }

    void Spend(BonusTypes type)
    {
        // An owned bonus is used before any coins are spent.
        if (UserDataHolder.CheckBonus(type))
        {
            UserDataHolder.UseBonus(type);
        }
        else
        {
            UserDataHolder.UseBonusWithCoins(type);
        }
    }
}

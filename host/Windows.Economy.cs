// The window prefabs of the player's economy (the coin bank, buying lives, boosters for coins) and the reward panel's inspector data, as the preloader's inspector lists them.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static partial class Windows
{
    /// <summary>The coin packages of the bank, in the order of its buttons; the last two also give unlimited lives.</summary>
    private static readonly PurchaseType[] _bankPackages =
    {
        PurchaseType.CoinsPackage5, PurchaseType.CoinsPackage6, PurchaseType.CoinsPackage7, PurchaseType.CoinsPackage8, PurchaseType.CoinsPackage9
    };

    [Windows]
    private static void Economy(List<WindowsController.WindowPrefab> windows)
    {
        // The bank: a button per coin package ("CoinsPackage5" .. "CoinsPackage9", the tap buys), the special-offer
        // package of the timed offers above them ("SpecialOfferButton"), the background moved down when the offer shows,
        // and the window's height with and without it.
        GameObject bank = Add(windows, WindowType.Bank, typeof(BankWindow));
        BankWindow bankWindow = bank.GetComponent<BankWindow>();
        // BankWindow closes by its own CloseButton (its OnEnable stands in for WindowWithClose's, which would hook _closeButton).
        bankWindow.CloseButton = Scenes.Button(bank, "CloseButton");
        Scenes.Set(bankWindow, "_closeButton", bankWindow.CloseButton);
        BasePackageButton[] packages = _bankPackages.Select(type => PackageButton<BasePackageButton>(bank, type.ToString(), type)).ToArray();
        foreach (BasePackageButton package in packages.Where(p => p.Type == PurchaseType.CoinsPackage8 || p.Type == PurchaseType.CoinsPackage9))
        {
            BankUnlimButton unlimited = Scenes.Child<BankUnlimButton>(package.gameObject, "UnlimLabel");
            Scenes.Set(unlimited, "_title", Scenes.Child<TextMeshController>(unlimited.gameObject, "Title"));
        }
        Scenes.Set(bankWindow, "buttons", packages);
        SpecialOfferPackageButton offer = PackageButton<SpecialOfferPackageButton>(bank, "SpecialOfferButton", PurchaseType.Action3);
        foreach (string label in new[] { "timeLeft", "coinsNumber", "discountText" })
        {
            Scenes.Set(offer, label, Scenes.Child<TextMeshController>(offer.gameObject, label));
        }
        Scenes.Set(bankWindow, "specialOfferButton", offer);
        Scenes.Set(bankWindow, "_backgroundTransform", Scenes.Child(bank, "Background").transform);
        Scenes.Set(bankWindow, "_offsets", new[] { -70f, 0f });
        Scenes.Set(bankWindow, "_windowSize", new[] { 760f, 620f });
        AddPanelsSwitcher(bank, false, true);

        // Buying lives: restore (5 lives for coins) and ask friends; the layout per BuyLivesWindowState (Full, Free,
        // Paid) shows the ask button only while free lives can be asked for.
        GameObject buyLives = Add(windows, WindowType.BuyLives, typeof(BuyLivesWindow));
        BuyLivesWindow buyLivesWindow = buyLives.GetComponent<BuyLivesWindow>();
        Scenes.Set(buyLivesWindow, "_closeButton", Scenes.Button(buyLives, "CloseButton"));
        // The restore button is greyed and does not take taps while the lives are full.
        tk2dUIItem restore = Scenes.Button(buyLives, "RestoreButton", typeof(UIStateController));
        Scenes.Set(restore.GetComponent<UIStateController>(), "ClickHandler", restore);
        Scenes.Set(buyLivesWindow, "_stateController", restore.GetComponent<UIStateController>());
        tk2dUIItem ask = Scenes.Button(buyLives, "AskButton");
        Scenes.Set(buyLivesWindow, "_restoreButton", restore);
        Scenes.Set(buyLivesWindow, "_askButton", ask);
        Scenes.Set(buyLivesWindow, "_layoutObjects", new[] { restore.gameObject, ask.gameObject });
        Scenes.Set(buyLivesWindow, "_variants", new[]
        {
            new BuyLivesLayoutVariant { State = new[] { true, false }, BackgroundLength = 320f },
            new BuyLivesLayoutVariant { State = new[] { true, true }, BackgroundLength = 440f },
            new BuyLivesLayoutVariant { State = new[] { true, false }, BackgroundLength = 320f }
        });
        AddPanelsSwitcher(buyLives, true, true);

        // Boosters for coins: a button per package, "BonusPackage1" .. "BonusPackage3".
        GameObject buyBonus = Add(windows, WindowType.BuyBonus, typeof(BuyBonusWindow));
        Scenes.Set(buyBonus.GetComponent<BuyBonusWindow>(), "_closeButton", Scenes.Button(buyBonus, "CloseButton"));
        buyBonus.GetComponent<BuyBonusWindow>().Buttons = new[] { BonusPackageType.Package1, BonusPackageType.Package2, BonusPackageType.Package3 }
            .Select(type => BonusButton(buyBonus, type)).ToArray();
        AddPanelsSwitcher(buyBonus, false, true);
    }

    /// <summary>
    /// A reward panel with its inspector data (a RewardPanel under parent, named name): nodes of type TNode ("Node1" ..)
    /// under "Nodes", laid offset apart from left to right; the panel centres the nodes it fills. For the reward windows:
    /// Scenes.Set(window, "_singlePanel", Windows.AddRewardPanel&lt;SingleCoinRewardNode&gt;(prefab, "SinglePanel", 1)).
    /// </summary>
    public static RewardPanel AddRewardPanel<TNode>(GameObject parent, string name, int nodes, float offset = 160f) where TNode : BaseRewardNode
    {
        RewardPanel panel = Scenes.Child<RewardPanel>(parent, name);
        GameObject nodesParent = Scenes.Child(panel.gameObject, "Nodes");
        Scenes.Set(panel, "_nodesParent", nodesParent.transform);
        Scenes.Set(panel, "_nodeOffset", new Vector3(offset, 0f, 0f));
        Scenes.Set(panel, "_nodes", Enumerable.Range(1, nodes).Select(i =>
        {
            TNode node = Scenes.Child<TNode>(nodesParent, "Node" + i);
            node.transform.localPosition = new Vector3(offset * (i - 1), 0f, 0f);
            return (BaseRewardNode)node;
        }).ToArray());
        return panel;
    }

    private static T PackageButton<T>(GameObject window, string name, PurchaseType type) where T : BasePackageButton
    {
        tk2dUIItem item = Scenes.Button(window, name, typeof(T));
        T button = item.GetComponent<T>();
        button.Type = type;
        Scenes.Set(button, "buttonPurchase", item);
        Scenes.Set(button, "realPrice", Scenes.Child<TextMeshController>(item.gameObject, "realPrice"));
        Scenes.Set(button, "crossedPrice", Scenes.Child<TextMeshController>(item.gameObject, "crossedPrice"));
        return button;
    }

    private static BonusPackageButton BonusButton(GameObject window, BonusPackageType type)
    {
        tk2dUIItem item = Scenes.Button(window, "Bonus" + type, typeof(BonusPackageButton));
        BonusPackageButton button = item.GetComponent<BonusPackageButton>();
        Scenes.Set(button, "_mainButton", item);
        Scenes.Set(button, "_type", type);
        Scenes.Set(button, "_buyForText", Scenes.Child<TextMeshController>(item.gameObject, "BuyForText"));
        return button;
    }

    private static void AddPanelsSwitcher(GameObject window, bool lives, bool coins)
    {
        PanelsSwitcher switcher = window.AddComponent<PanelsSwitcher>();
        Scenes.Set(switcher, "_isShowLivesPanel", lives);
        Scenes.Set(switcher, "_isShowCoinsPanel", coins);
    }
}

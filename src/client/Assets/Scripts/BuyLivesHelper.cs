/*
 * Opens the buy-lives window, first trying a cached cross-promo banner when the CrossPromo
 * component exists, its level condition is ready and lives are zero. If the banner shows, the
 * window opens only from the banner's close callback, which also sends cross-promo analytics;
 * otherwise the window opens at once.
 */
using UnityEngine;

public class BuyLivesHelper
{
	public static void	ShowBuyLivesWindow(BuyLivesReason reason)
	{
		CrossPromo crossPromo = GameObject.FindGameObjectWithTag("CrossPromo").GetComponent<CrossPromo>();
		CrossPromoShowData crossPromoData = UserDataHolder.GetCrossPromoShowData();

		if (crossPromo != null && crossPromoData.IsLevelReady() && LivesController.Instance.GetLivesCount() == 0)
		{
			bool crossShown = crossPromo.ShowCachedBanner((clickPlay, projectSlug) =>
			{
				OnPopupClosed(reason);
				CrossPromoAnalytics.SendPopup(clickPlay, projectSlug, CrossPromoSource.Lives);
			});

			if (crossShown)
			{
				return;
			}
		}

		OnPopupClosed(reason);
	}

	private static void OnPopupClosed(BuyLivesReason reason)
	{
		// Skips opening if a buy-lives window is already active.
		if (AppController.GetInstance().WindowsController.IsWindowActive(WindowType.BuyLives))
		{
			return;
		}

		BuyLivesWindow window = AppController.GetInstance().WindowsController.ShowWindow<BuyLivesWindow>(WindowType.BuyLives);
		window.Init(reason);
	}
}

// The window prefabs of the services (app update, cross-promo, offer wall, rewarded video), as the preloader's inspector lists them.
using System.Collections.Generic;
using UnityEngine;

public static partial class Windows
{
    [Windows]
    private static void Services(List<WindowsController.WindowPrefab> windows)
    {
        // The map shows it when the update server has a newer version; the changes text is measured by its renderer.
        // AppUpdateWindow is a BaseWindow with no close button of its own: its close button sends OnWindowClose to it,
        // and the window's OnDestroy hands on to the map's callback (the daily bonus waits behind it).
        GameObject appUpdate = Add(windows, WindowType.AppUpdate, typeof(AppUpdateWindow));
        Scenes.Set(appUpdate.GetComponent<AppUpdateWindow>(), "_message",
            Scenes.Child(appUpdate, "_message", typeof(TextMeshController), typeof(MeshRenderer)).GetComponent<TextMeshController>());
        tk2dUIItem appUpdateClose = Scenes.Button(appUpdate, "CloseButton");
        appUpdateClose.sendMessageTarget = appUpdate;
        appUpdateClose.SendMessageOnClickMethodName = "OnWindowClose";

        // The cross-promo popup: CrossPromo puts the cached banner's sprite under it; _bannerButton opens the store page.
        Add(windows, WindowType.CrossPromo, typeof(CrossPromoWindow));

        // The offer wall: one banner prefab per OfferWallBannerFormat.Size (Big510, Small250), each with its picture and
        // its download button; the window lays them out under _bannersParent.
        GameObject offerWall = Add(windows, WindowType.OfferWall, typeof(OfferWallWindow));
        Scenes.Set(offerWall.GetComponent<OfferWallWindow>(), "_bannerPrefabs", new[] { OfferWallBanner("OfferWallBanner510"), OfferWallBanner("OfferWallBanner250") });

        // The video window: AdButton starts the video, CloseButton gives it up.
        Add(windows, WindowType.Ad, typeof(AdWindowController), "AdWindow");
    }

    private static GameObject OfferWallBanner(string name)
    {
        GameObject banner = Scenes.Prefab(name, typeof(OfferWallBanner));
        Scenes.Set(banner.GetComponent<OfferWallBanner>(), "_sprite", Scenes.Child<tk2dSprite>(banner, "Picture"));
        Scenes.Set(banner.GetComponent<OfferWallBanner>(), "_button", Scenes.Button(banner, "DownloadButton"));
        return banner;
    }
}

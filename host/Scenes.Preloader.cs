// The scene "preloader" as the host builds it: AppController with what its inspector points at, the windows and the game's singletons, all kept across scene loads.
using UnityEngine;

public static partial class Scenes
{
    /// <summary>
    /// The first scene: the AppController object (AppController keeps it with DontDestroyOnLoad), and under it the objects
    /// that live for the whole run: the controllers of its inspector fields, the windows with their prefabs, and the
    /// singletons the code reaches through Instance, GetInstance, FindObjectOfType and the "CrossPromo" tag.
    /// </summary>
    [Scene("preloader")]
    private static void BuildPreloader()
    {
        GameObject app = Root("AppController", typeof(AppController));

        // AppController's inspector: the one component of each type under it is linked to its field.
        Child<WindowsController>(app, "WindowsController").Windows = Windows.Build();
        Child<SocialWorker>(app, "SocialWorker");
        Child<PaymentController>(app, "PaymentController");
        Child<AvatarLoader>(app, "AvatarLoader");
        Child<AnalyticsSender>(app, "AnalyticsSender");
        Child<SuperUserDetector>(app, "SuperUserDetector");
        Child<SpecialSeasonChecker>(app, "SpecialSeasonChecker");
        Child<OfferWallLoader>(app, "OfferWallLoader");
        Child<LogoController>(app, "Logo");
        foreach (string music in new[] { "TitleMusic", "GameMusic", "SpecialMap", "SpecialGame" })
        {
            Set(app.GetComponent<AppController>(), music, Child<AudioSource>(app, music));
        }

        // The singletons.
        Child<LivesController>(app, "LivesController");
        Child<FreeLivesController>(app, "FreeLivesController");
        Child<FreeMovesController>(app, "FreeMovesController");
        Child<FBAnalyticsController>(app, "FBAnalyticsController");
        Child<AppUpdateController>(app, "AppUpdateController");
        Child<OffersShowController>(app, "OffersShowController");
        Child<CrossPromo>(app, CrossPromo.TAG).gameObject.tag = CrossPromo.TAG;
        Child(app, "tk2dUIManager", typeof(tk2dUIManager), typeof(Camera));
        Child<Integration>(app, "Integration").Apps = new[]
        {
            new SocialNetworkAppData { Type = SocialNetworkType.VK, AppId = "5130001", AppKey = "vk-app-key", LoginPermissions = "friends,wall,offline" },
            new SocialNetworkAppData { Type = SocialNetworkType.OK, AppId = "1130001", AppKey = "ok-app-secret", PublicKey = "ok-public-key", LoginPermissions = "VALUABLE_ACCESS;PUBLISH_TO_STREAM" },
            new SocialNetworkAppData { Type = SocialNetworkType.Facebook, AppId = "1130000001", AppKey = "fb-app-secret", LoginPermissions = "public_profile,user_friends" }
        };
    }
}

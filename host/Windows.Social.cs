// The window prefabs of the social login (the auth window with its login, progress and success layouts, and the login-failed window), as the preloader's inspector lists them.
using System.Collections.Generic;
using UnityEngine;

public static partial class Windows
{
    /// <summary>
    /// AuthWindow shows its layouts by index: 0 the login (AuthWindowLayoutLogin: RU the buttons VK, OK and Facebook, the
    /// other languages Facebook only; a button's tag names its SocialNetworkType), 1 the progress, 2 the success with its
    /// confirm button. The coin shows on the paywall. A failed login opens AuthFailWindow2 with its message.
    /// </summary>
    [Windows]
    private static void Social(List<WindowsController.WindowPrefab> windows)
    {
        GameObject auth = Add(windows, WindowType.Auth, typeof(AuthWindow));
        AuthWindow authWindow = auth.GetComponent<AuthWindow>();
        Scenes.Set(authWindow, "_closeButton", Scenes.Button(auth, "CloseButton"));
        Scenes.Set(authWindow, "_coin", Scenes.Child(auth, "Coin"));

        AuthWindowLayoutLogin login = AuthLayout<AuthWindowLayoutLogin>(auth, "LoginLayout", LangElement.AuthWindowMessage);
        GameObject ruButtons = Scenes.Child(login.gameObject, "RuButtons");
        GameObject otherButtons = Scenes.Child(login.gameObject, "OtherButtons");
        Scenes.Set(login, "_ruButtons", ruButtons);
        Scenes.Set(login, "_anotherButtons", otherButtons);
        Scenes.Set(login, "_authButtons", new[]
        {
            NetworkButton(ruButtons, "VKButton", SocialNetworkType.VK),
            NetworkButton(ruButtons, "OKButton", SocialNetworkType.OK),
            NetworkButton(ruButtons, "FBButton", SocialNetworkType.Facebook),
            NetworkButton(otherButtons, "FBButton", SocialNetworkType.Facebook)
        });
        Scenes.Set(login, "_rewardIcon", new[] { Scenes.Child(login.gameObject, "RewardIcon") });

        AuthWindowLayout progress = AuthLayout<AuthWindowLayout>(auth, "ProgressLayout", LangElement.AuthWindowProgress);
        AuthWindowLayoutSuccess success = AuthLayout<AuthWindowLayoutSuccess>(auth, "SuccessLayout", LangElement.AuthSuccessMessage);
        Scenes.Set(success, "_confirmButton", Scenes.Button(success.gameObject, "ConfirmButton"));
        Scenes.Set(authWindow, "_layouts", new AuthWindowLayout[] { login, progress, success });

        GameObject fail = Add(windows, WindowType.AuthFail2, typeof(AuthFailWindow2));
        Scenes.Set(fail.GetComponent<AuthFailWindow2>(), "_closeButton", Scenes.Button(fail, "CloseButton"));
        Scenes.Set(fail.GetComponent<AuthFailWindow2>(), "_text", Scenes.Child<GUILocalizedText>(fail, "Message"));
    }

    private static T AuthLayout<T>(GameObject window, string name, LangElement pattern) where T : AuthWindowLayout
    {
        T layout = Scenes.Child<T>(window, name);
        Scenes.Set(layout, "_messsageTextMesh", Scenes.Child<TextMeshController>(layout.gameObject, "Message"));
        Scenes.Set(layout, "_patternText", pattern);
        return layout;
    }

    private static tk2dUIItem NetworkButton(GameObject parent, string name, SocialNetworkType network)
    {
        tk2dUIItem button = Scenes.Button(parent, name);
        button.gameObject.tag = network.ToString();
        return button;
    }
}

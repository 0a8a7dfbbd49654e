/*
 * Shows the localized login-success message in the current font, with the first-login group
 * visible only after a first login.
 */
using UnityEngine;

public class AuthSucessWindow : BaseInfoWindow {

    public TextMeshController Message;
    public GameObject FirstAuthGroup;
    
    public void Init(bool isFirstAuth) {
        Message.Text = LangManager.GetText(LangElement.AuthSuccessMessage);
        Message.ChangeFont(LangManager.GetCurrentFont());
        Message.Commit();
        FirstAuthGroup.SetActive(isFirstAuth);
    }
}

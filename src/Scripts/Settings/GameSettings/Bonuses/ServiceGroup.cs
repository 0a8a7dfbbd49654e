/*
 * Support panel. On Start it shows a localized help text filled with a device identifier and the
 * build version. Its button opens a support email in the current language, or shows an info window
 * when there is no network.
 */
using UnityEngine;

public class ServiceGroup : MonoBehaviour
{
    [SerializeField]
    private tk2dUIItem _sendMailButton;
    [SerializeField]
    private TextMeshController _message;

	void Start () 
    {
        string message = string.Empty;
        _message.ChangeFont(LangManager.GetCurrentFont());

        // On Android the id comes from the analytics id bridge, and on other platforms from
        // SystemInfo.deviceUniqueIdentifier. The help text gets the id as argument 0 and the
        // bundle version as argument 1.
        if (Application.platform == RuntimePlatform.Android)
        {
            message = string.Format(LangManager.GetText(LangElement.HelpWindowMessage3), AppController.GetInstance().AnalyticsSender.IdBridge.GetAndroidID(), AppController.GetInstance().AnalyticsSender.bundle_version);
        }
        else
        {
            message = string.Format(LangManager.GetText(LangElement.HelpWindowMessage3), SystemInfo.deviceUniqueIdentifier, AppController.GetInstance().AnalyticsSender.bundle_version);
        }
        _message.Text = message;
        _message.Commit();
	}

    private void OnEnable()
    {
        _sendMailButton.OnClickUIItem += OnSendButtonPressed;
    }

    private void OnDisable()
    {
        _sendMailButton.OnClickUIItem -= OnSendButtonPressed;
    }

    private void OnSendButtonPressed(tk2dUIItem obj)
    {
        // Any reachability other than NotReachable counts as online. It only says that a network
        // is present.
        if (Application.internetReachability != NetworkReachability.NotReachable)
        {
            string mailText = null;
            string mailTitle = null;
            switch (LangManager.GetCurrentLanguage())
            {
                case LangType.RU:
                    {
                        mailText = "Опишите вашу проблему: ";
                        mailTitle = "Mermaid - Техническая поддержка";
                        break;
                    }
                case LangType.EN:
                // English and every unlisted language share the English mail text.
                default:
                    {
                        mailText = "Describe your problem: ";
                        mailTitle = "Mermaid - Technical support";
                        break;
                    }
            }

            EmailHelper.SendEmail(mailTitle, mailText);
        }
        else 
        {
            var noInternetWindow = AppController.GetInstance().WindowsController.ShowWindow<InfoWindow>(WindowType.Info);
            noInternetWindow.Init(LangElement.NoInternetHeader, LangElement.NoInternetMessage);
        }
    }
}

// The services' parts of windows that other areas register: the support group (ServiceGroup) of the help window.
using UnityEngine;

public static partial class Scenes
{
    /// <summary>
    /// After the preloader's windows are listed: the help window (which the settings' help button opens) holds the
    /// support group, which shows the device id and the version and whose _sendMailButton opens the support mail.
    /// </summary>
    [Scene("preloader", Order = 1)]
    private static void BuildServicesParts()
    {
        WindowsController windows = Object.FindObjectOfType<WindowsController>();
        GameObject help = windows.Windows.Find(w => w.Type == WindowType.Help).Prefab;
        Child<ServiceGroup>(help, "ServiceGroup");
    }
}

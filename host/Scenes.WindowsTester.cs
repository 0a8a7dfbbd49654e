// The scene "windows_tester" as the host builds it (the menu's test button loads it): a test button for each window, and the WinLister with its labels.
using UnityEngine;

public static partial class Scenes
{
    /// <summary>
    /// The windows tester: WindowsTester makes a button "Test&lt;WindowType&gt;" (a WindowsTestButton from the prefab
    /// below, showing the window's name) for each window of the WindowsController, and shows the window of the button
    /// tapped; the WinLister lays out a label (a TextMesh from its text prefab) named after each window.
    /// </summary>
    [Scene("windows_tester")]
    private static void BuildWindowsTester()
    {
        GameObject tester = Root("WindowsTester", typeof(WindowsTester));
        GameObject buttons = Child(tester, "Buttons");

        GameObject buttonPrefab = Prefab("WindowsTestButton", typeof(tk2dUIItem), typeof(BoxCollider), typeof(WindowsTestButton));
        Set(buttonPrefab.GetComponent<WindowsTestButton>(), "_mainButton", buttonPrefab.GetComponent<tk2dUIItem>());
        Set(buttonPrefab.GetComponent<WindowsTestButton>(), "_buttonTextMesh", Child<TextMeshController>(buttonPrefab, "Text"));

        GameObject lister = Root("WinLister", typeof(WinLister));
        lister.GetComponent<WinLister>().TextPrefab = Prefab("WindowLabel", typeof(TextMesh));

        Set(tester.GetComponent<WindowsTester>(), "_buttonPrefab", buttonPrefab.GetComponent<WindowsTestButton>());
        Set(tester.GetComponent<WindowsTester>(), "_buttonsParent", buttons.transform);
        Set(tester.GetComponent<WindowsTester>(), "_lister", lister.GetComponent<WinLister>());
    }
}

/*
 * Connects the field screen's GUI to the app-wide controller. On Start it points the window
 * controller and loading background at this scene's anchors, hides the loading screen, enables the
 * task panel's report action only when an offer is available, and may open a seasonal offer
 * window. Exit and settings clicks and the Escape key are ignored while the field controller
 * reports input locked. Exit opens a confirmation window only when no other window is open.
 */
using UnityEngine;

public class FieldGUIController : MonoBehaviour
{
    public tk2dUIItem ExitButton;
    public tk2dUIItem SettingsButton;
    public Transform WindowPoint;

    [SerializeField]
    private TaskPanelController taskPanelController;
    [SerializeField]
    private Transform _loadingBackgroundPoint;

    private AppController _appController;
    [SerializeField]
    FieldController _fieldController;

    void Start()
    {
        _appController = AppController.GetInstance();
        // Needs _appController, which is set on the line above.
        ApplyCommonPoints();

        _appController.SetActiveLoading(false);

        taskPanelController.ReportActionEnabled(UserDataHolder.IsAnyOfferAvaliable());

        ValentinesDay2017Check.TryOpenOfferWindow(ValentinesDay2017OfferShowReason.LevelLoad);
    }

    void ApplyCommonPoints()
    {
        _appController.WindowsController.SetWindowPoint(WindowPoint.position);
        _appController.SetBackgroundLoadingPoint(_loadingBackgroundPoint, false);
    }

    void OnEnable()
    {
        // Handlers are added here and removed in OnDisable as a pair, so re-enabling the object
        // does not attach them twice.
        ExitButton.OnClickUIItem += ExitButton_OnClickUIItem;
        SettingsButton.OnClickUIItem += OnSettingsButtonPressed;
    }

    void OnDisable()
    {
        ExitButton.OnClickUIItem -= ExitButton_OnClickUIItem;
        SettingsButton.OnClickUIItem -= OnSettingsButtonPressed;
    }

    void OnSettingsButtonPressed(tk2dUIItem obj)
    {
        if (_fieldController.GetInputLockedState())
        {
            return;
        }

        SettingsWindow window = _appController.WindowsController.ShowWindow<SettingsWindow>(WindowType.Settings);
        window.Initalize(true);
    }

    void ExitButton_OnClickUIItem(tk2dUIItem obj)
    {
        if (_fieldController.GetInputLockedState())
        {
            return;
        }
        TryExit();
    }

    void Update()
    {        
        // Escape takes the same exit path as the on-screen button, including the input-lock check.
        if (Input.GetKeyUp(KeyCode.Escape))
        {
            if (_fieldController.GetInputLockedState())
            {
                return;
            }
            TryExit();
        }
    }

    void TryExit()
    {
        // Exit is offered only when no window is open, so pressing Escape or Exit over a settings
        // or offer window does nothing.
        if (_appController.WindowsController.GetWindowsCount() == 0)
        {
            _appController.WindowsController.ShowWindow(WindowType.LevelExit);
        }
    }

    bool ShowActionsWindows()
    {
        WindowsController windowsController = _appController.WindowsController;
        ActionWindow actionWindow;
        bool result = false;
        
        // Picks one offer window by priority: the first action, then the second, then the VIP
        // action. If none is flagged, no window opens.
        if (UserDataHolder.IsAnyOfferAvaliable())
        {
            if (UserDataHolder.GetFirstAction())
            {
                actionWindow = windowsController.ShowWindow(WindowType.Action) as ActionWindow;
                actionWindow.Init(PurchaseType.Action3, null);
            }
            else if (UserDataHolder.GetSecondAction())
            {
                actionWindow = windowsController.ShowWindow(WindowType.Action) as ActionWindow;
                actionWindow.Init(PurchaseType.Action4, null);
            }
            else if (UserDataHolder.GetVipAction())
            {
                actionWindow = windowsController.ShowWindow(WindowType.Action) as ActionWindow;
                actionWindow.Init(PurchaseType.ActionVip2, null);
            }
        }

        return result;
    }

    void OfferButton_OnButtonPressed()
    {
        ShowActionsWindows();
    }
}

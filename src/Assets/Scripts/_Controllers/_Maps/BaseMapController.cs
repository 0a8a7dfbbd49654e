using UnityEngine;

/// <summary>
/// The base of a map scene's controller (the sea map, the special season map): it takes the app and window
/// controllers, puts the windows and the loading screen at the scene's points, and goes back to the menu on
/// Escape when no window is open.
/// </summary>
public class BaseMapController : MonoBehaviour
{
    public Transform WindowPoint;
    public Transform LoadingBackgroundPoint;

    protected AppController _ac;
    protected WindowsController _wc;

    protected virtual void OnEnable()
    {
        _ac = AppController.GetInstance();
        _wc = _ac.WindowsController;
    }

    protected virtual void Start()
    {
        _wc.SetWindowPoint(WindowPoint.position);
        _ac.SetBackgroundLoadingPoint(LoadingBackgroundPoint, true);
    }

    protected virtual void OnDisable()
    {
    }

    protected virtual void Escape()
    {
        if (_wc.GetWindowsCount() == 0)
        {
            _ac.LoadSceneAsync(AppController.MENU_SCENE_NAME);
        }
    }
}

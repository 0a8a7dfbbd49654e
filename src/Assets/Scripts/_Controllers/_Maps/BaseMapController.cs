/*
 * Base for map scenes. On enable it caches AppController and its WindowsController. On Start it
 * moves the window point and the loading background point to this scene's markers. Escape loads
 * the menu only when no windows are open.
 */
using UnityEngine;

public class BaseMapController : MonoBehaviour
{
    public Transform WindowPoint;
    public Transform LoadingBackgroundPoint;

    protected AppController _ac;
    protected WindowsController _wc;

    protected virtual void OnEnable()
    {
        _ac = AppController.GetInstance();
        // Cached here so that Start and Escape can use them; both depend on OnEnable having run
        // first.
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
        // With any window open, Escape does nothing here.
        if (_wc.GetWindowsCount() == 0)
        {
            _ac.LoadSceneAsync(AppController.MENU_SCENE_NAME);
        }
    }
}

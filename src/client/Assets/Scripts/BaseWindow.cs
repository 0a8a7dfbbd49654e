/*
 * Holds the WindowsController given by SetController, which must be called before OnWindowClose;
 * closing clears the active flag and notifies that controller.
 */
using UnityEngine;

public class BaseWindow : MonoBehaviour
{
	protected WindowsController _windowsController;
    protected bool _isActive;

	public void SetController(WindowsController wc)
	{
		_windowsController = wc;
		_isActive = true;
	}

	protected void OnWindowClose()
	{
		_isActive = false;
		_windowsController.OnWindowClose(this);
	}

}

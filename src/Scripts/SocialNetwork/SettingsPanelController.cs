/*
 * Handles the settings button. In the scene named menu it opens the settings window itself; in any
 * other scene it raises OnClickSettingsButton for its listeners.
 */
using UnityEngine;
using System;
using UnityEngine.SceneManagement;

public class SettingsPanelController : MonoBehaviour
{
	public tk2dUIItem SettingsButton;

	// Use this for initialization
	void Start ()
	{
	
	}

    public event Action<tk2dUIItem> OnClickSettingsButton;

    /// <summary>
    /// Pairing subscribe-on-enable with unsubscribe-on-disable means a disabled panel ignores
    /// clicks and re-enabling does not stack a second handler.
    /// </summary>
    void OnEnable()
    {
		SettingsButton.OnClickUIItem += OnSettingsButtonPressed;
	}
	
	void OnDisable()
    {
		SettingsButton.OnClickUIItem -= OnSettingsButtonPressed;
	}

    private void OnSettingsButtonPressed(tk2dUIItem obj)
    {
        if (SceneManager.GetActiveScene().name == "menu")
        {
            SettingsWindow settingsWnd = AppController.GetInstance().WindowsController.ShowWindow<SettingsWindow>(WindowType.Settings);
            settingsWnd.Initalize(false);
        }
        else
        {
            // Outside the menu scene, a click with no subscribers does nothing.
            if (OnClickSettingsButton != null)
            {
                OnClickSettingsButton(obj);
            }
        
        }
        
    }

}

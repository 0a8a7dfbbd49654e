/*
 * Controls the lives and coins panels as a scene-wide singleton, and opens the buy-lives window
 * from the lives button. The `Instance` property exposes the component that ran `Awake` most
 * recently. `PanelsSwitcher` components call `SwitchPanels` to show or hide the panels, and the
 * method's effect depends on the active scene's name. Only the "game" scene hooks the lives
 * button.
 */
using UnityEngine;
using UnityEngine.SceneManagement;


public class PanelsController : MonoBehaviour
{
	/// <summary>
	/// Set in `Awake` with no duplicate check, so if several instances exist, the last one to wake
	/// is the one returned.
	/// </summary>
	private static PanelsController _instance;

    [SerializeField]
    private LivesPanelController _livesPanel;

    [SerializeField]
    private CoinsPanelController _coinsPanel;

    [SerializeField]
    private tk2dUIItem _livesButton;

	public static PanelsController Instance
	{
		get { return _instance; }
	}

    /// <summary>
    /// In "game" the panels are turned on or off. In "map" they stay active and only their local z
    /// moves: -155 when shown, 0 when hidden. In any other scene the call does nothing. Missing
    /// panel references are skipped.
    /// </summary>
    public void SwitchPanels(bool isShowLivesPanel, bool isShowCoinsPanel)
    {
        switch (SceneManager.GetActiveScene().name)
        {
            case "game":

                if (_livesPanel != null)
                {
                    _livesPanel.gameObject.SetActive(isShowLivesPanel);
                }

                if (_coinsPanel != null)
                {
                    _coinsPanel.gameObject.SetActive(isShowCoinsPanel);
                }

                break;

            case "map":

                if (_livesPanel != null)
                {
                    _livesPanel.transform.localPosition = new Vector3(_livesPanel.transform.localPosition.x, _livesPanel.transform.localPosition.y,isShowLivesPanel ? -155 : 0);                               
                }

                if (_coinsPanel != null)
                {
                    _coinsPanel.transform.localPosition = new Vector3(_coinsPanel.transform.localPosition.x, _coinsPanel.transform.localPosition.y,isShowCoinsPanel ? -155 : 0);                               
                }

                break;
        }
    }

	private void Awake()
	{
		// Assigned before anything else, so other components can reach `Instance` from their own
		// `OnEnable` or `Start` once this `Awake` has run.
		_instance = this;

	    if (SceneManager.GetActiveScene().name == "game")
	    {
	        _livesButton.OnClick += LivesPanelOnClick;
	    }
	}

    private void LivesPanelOnClick()
    {
        // Returns early while a BuyLives window is already open, so repeated clicks do not stack
        // windows.
        if (AppController.GetInstance().WindowsController.IsWindowActive(WindowType.BuyLives))
            return;

        // With unlimited lives there is nothing to buy, so no window is shown.
        if (!LivesController.Instance.IsUnlimitedLives())
        {
            BuyLivesHelper.ShowBuyLivesWindow(BuyLivesReason.Store);
        }
    }
}

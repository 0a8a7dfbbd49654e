/*
 * Applies this object's panel settings through `PanelsController` when it becomes enabled, and
 * hides both panels when it is disabled. Both hooks act only in the "game" and "map" scenes.
 */
using UnityEngine;
using UnityEngine.SceneManagement;


public class PanelsSwitcher : MonoBehaviour
{
    [SerializeField]
    private bool _isShowLivesPanel;

    [SerializeField]
    private bool _isShowCoinsPanel;

    void OnEnable()
    {
        if (SceneManager.GetActiveScene().name != "game" && SceneManager.GetActiveScene().name != "map")
            return;

        // Requires `PanelsController.Instance` to be set, which means its `Awake` must already
        // have run in this scene.
        PanelsController.Instance.SwitchPanels(_isShowLivesPanel,_isShowCoinsPanel);
    }

    void OnDisable()
    {
        if (SceneManager.GetActiveScene().name != "game" && SceneManager.GetActiveScene().name != "map")
            return;

        // On disable, both panels are hidden rather than restored to whatever state they had
        // before.
        PanelsController.Instance.SwitchPanels(false, false);
    }
}

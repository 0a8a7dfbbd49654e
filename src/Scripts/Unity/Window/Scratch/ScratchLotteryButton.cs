/*
 * Button that opens the scratch window and pulses while the player holds free scratch tickets. The
 * click handler is attached only while the object is enabled. The opened window's game-start event
 * runs the ticket check again, so the pulse reflects the ticket count after a round is paid for.
 */
using UnityEngine;

[RequireComponent(typeof(tk2dUIItem))]
public class ScratchLotteryButton : MonoBehaviour {

	public ScaleAnimation scaleAnimation;
    private tk2dUIItem uiItem;


    // Use this for initialization
    void Awake () {
        // Cached in Awake, which Unity runs before OnEnable, so the subscription below has a
        // component to attach to.
        this.uiItem = GetComponent<tk2dUIItem>();
    }
	
	void Start () {
        CheckScratchButtonAnimation();
	}

    void OnEnable() {
        this.uiItem.OnClick += OpenScratchWindow;
    }

    /// <summary>
    /// Detaching on disable keeps repeated enable cycles from stacking handlers.
    /// </summary>
    void OnDisable() {
        this.uiItem.OnClick -= OpenScratchWindow;
    }

    public void CheckScratchButtonAnimation() {
        if (UserDataHolder.GetScratchTickets() > 0) {
            scaleAnimation.StartAnimatinon();
        }
        else {
            scaleAnimation.StopAnimation();
        }
    }

    private void OpenScratchWindow() {
        var windowController = AppController.GetInstance().WindowsController;
        var window = windowController.ShowWindow(WindowType.Scratch) as ScratchWindow;
        window.OnGameStarted += CheckScratchButtonAnimation;
    }
}

/*
 * Extends the two-state UI controller with a Completed state that swaps the button for a
 * completion marker. Setting State stores the extended value and forwards it, cast, to the base
 * state so the base applies its click and colour changes. It then shows Button for Inactive and
 * Active, and shows Completed only for Completed; either object may be unassigned.
 */
using UnityEngine;

public class UIStateCompleteController : UIStateController
{
    [SerializeField]
    protected GameObject Button;

    [SerializeField]
    protected GameObject Completed;

    /// <summary>
    /// Hides the base field, but base.State is still set, so both fields hold the value.
    /// </summary>
    protected new UIElementCompleteState _state;

    public new UIElementCompleteState State
    {
        get
        {
            return this._state;
        }
        set
        {
            this._state = value;
            // The cast keeps the numeric value; a value that matches neither base case is only
            // stored there.
            base.State = (UIElementState)value;
            switch (this._state)
            {
                case UIElementCompleteState.Inactive:
                    if (this.Button != null)
                    {
                        this.Button.SetActive(true);
                    }
                    if (this.Completed != null)
                    {
                        this.Completed.SetActive(false);
                    }
                    break;

                case UIElementCompleteState.Active:
                    if (this.Button != null)
                    {
                        this.Button.SetActive(true);
                    }
                    if (this.Completed != null)
                    {
                        this.Completed.SetActive(false);
                    }
                    break;

                case UIElementCompleteState.Completed:
                    if (this.Button != null)
                    {
                        this.Button.SetActive(false);
                    }
                    if (this.Completed != null)
                    {
                        this.Completed.SetActive(true);
                    }
                    break;
            }
        }
    }
}

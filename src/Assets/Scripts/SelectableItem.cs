using UnityEngine;

public class SelectableItem : MovingItem
{
    public GameObject SelectionIndicator;

    protected TilesDestroyer _currentDestroyer;

    protected virtual bool IsCanSelect()
    {
        // Ordinary items can be picked whenever input is not locked.
        return !MyFieldController.GetInputLockedState();
    }

    public void EnableSelectionIndicator(bool isEnabled)
    {
        SelectionIndicator.SetActive(isEnabled);
    }

    private void OnMouseDown()
    {
        // A booster picks any tile, as a tap on an actinia does (Actinia.OnMouseDown): a tile that may not be swapped
        // (sanded under a crab, in a conch ...) may still be hit; FieldController.OnItemSelect decides what it takes.
        if (MyFieldController.GetSelectionModeState())
        {
            if (!MyFieldController.GetInputLockedState())
            {
                MyFieldController.OnItemSelect(this);
            }
        }
        else if (IsCanSelect())
        {
            // The indicator shows only if the field accepted the selection.
            EnableSelectionIndicator(MyFieldController.OnItemSelect(this));
        }
    }

    private void OnMouseEnter()
    {
        // Hover is passed on only for items that could be selected right now.
        if (IsCanSelect())
        {
            MyFieldController.OnSelectableItemMouseEnter(this);
        }
    }
}

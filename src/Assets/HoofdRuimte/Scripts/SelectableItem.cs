using UnityEngine;

/// <summary>
/// An item the player can pick and swap (fish, lifebuoy). A tap reaches FieldController.OnItemSelect;
/// dragging onto a neighbour (the pointer enters it while another item is picked) reaches OnSelectableItemMouseEnter.
/// </summary>
public class SelectableItem : MovingItem
{
    public GameObject SelectionIndicator;

    protected TilesDestroyer _currentDestroyer;

    protected virtual bool IsCanSelect()
    {
        return !MyFieldController.GetInputLockedState();
    }

    public void EnableSelectionIndicator(bool isEnabled)
    {
        SelectionIndicator.SetActive(isEnabled);
    }

    private void OnMouseDown()
    {
        if (IsCanSelect())
        {
            EnableSelectionIndicator(MyFieldController.OnItemSelect(this));
        }
    }

    private void OnMouseEnter()
    {
        if (IsCanSelect())
        {
            MyFieldController.OnSelectableItemMouseEnter(this);
        }
    }
}

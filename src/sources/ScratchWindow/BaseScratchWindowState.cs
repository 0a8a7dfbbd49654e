/*
 * Base for the scratch window's states. Each state holds the window it drives, and Init does
 * nothing by default. Every handler logs an error unless a subclass overrides it, so an event
 * arriving in a state that does not expect it shows up in the log.
 */
using UnityEngine;

public class BaseScratchWindowState
{
    protected ScratchWindow _scratchWindow;
    
    public BaseScratchWindowState(ScratchWindow scratchWindow)
    {
        _scratchWindow = scratchWindow;
    }

    public virtual void Init()
    {
    }

    public virtual void StartButtonClicked()
    {
        Debug.LogError("Does not implemented");
    }

    public virtual void TileScratched(ScratchTileType tileType)
    {
        Debug.LogError("Does not implemented");
    }

    public virtual void ScratchAnimationCompleted(ScratchTile tile)
    {
        Debug.LogError("Does not implemented");
    }

    public virtual void SetReward(int index)
    {
        Debug.LogError("Does not implemented");
    }

    public virtual void RewardAnimationCompleted()
    {
        Debug.LogError("Does not implemented");
    }
}

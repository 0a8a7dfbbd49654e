/*
 * Eases a tk2d scrollable area from its current value to a target over a fixed time. The caller
 * drives it by passing frame time to Update. OnScrollCompleted is raised once, when the target is
 * reached.
 */
using UnityEngine;

public class AutoScroll
{
    tk2dUIScrollableArea scrollableArea;

    float currentTime;  
    float destinationTime; 

    float startPosition;
    float changePosition;

    public System.Action OnScrollCompleted;

    bool active = true;

    public AutoScroll(tk2dUIScrollableArea area, float time, float destination)
    {
        this.scrollableArea = area;
        this.destinationTime = time;
        this.currentTime = 0;
        this.startPosition = area.Value;
        // The offset is stored rather than the target, and the end value is rebuilt as start plus
        // offset.
        this.changePosition = destination - startPosition;
        this.active = true;
    }

    public void Update(float deltaTime)
    {
        if (active)
        {
            currentTime += deltaTime;
            // The factor runs from 0 toward 1, and the value follows start + change·f·(2−f), which
            // slows near the end: f = 0.5 gives three quarters of the distance.
            var factor = currentTime / destinationTime;
            // With a time of zero, the first Update already lands here and snaps straight to the
            // target.
            if (currentTime >= destinationTime)
            {
                scrollableArea.Value = startPosition + changePosition;
                this.EndScroll();
            }
            else
            {
                // mathematical sweet trick, what it does - a == 0  =>  x == 0; a == 1 => x == 1
                scrollableArea.Value = -changePosition * factor * (factor - 2) + startPosition;
            }
        }
    }

    private void EndScroll()
    {
        active = false;
        if (OnScrollCompleted != null)
        {
            OnScrollCompleted();
        }
    }
}

/*
 * Shrinks a window taller than the visible height, measured at 1280 width minus a 40 margin.
 */
using UnityEngine;

public static class WindowsScaler
{
    private const float NATIVE_WIDTH = 1280f;
    private const float MARGIN = 40f;

    public static float GetScale(float windowSize)
    {
        float visibleHeight = NATIVE_WIDTH * Screen.height / Screen.width - MARGIN;
        if (windowSize <= 0f || windowSize <= visibleHeight)
        {
            return 1f;
        }
        // On a 1280x720 screen the visible height is 680, so an 850-tall window gets 0.8.
        return visibleHeight / windowSize;
    }
}

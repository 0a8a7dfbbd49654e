using UnityEngine;

/// <summary>
/// Fits a window to the screen: the interface is laid out for a screen NATIVE_WIDTH units wide, so a wider
/// screen shows fewer units of height; a window taller than that height (less a margin) is scaled down to fit.
/// </summary>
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
        return visibleHeight / windowSize;
    }
}

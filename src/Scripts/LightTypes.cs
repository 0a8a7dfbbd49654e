/*
 * Six light patterns with explicit codes 0 to 5, and Horizontal at 0 is the default value.
 */
using UnityEngine;

public enum LightType
{
    Horizontal      = 0,
    Vertical        = 1,
    Cross           = 2,
    SixHorizontal   = 3,
    SixVertical     = 4,
    Eight           = 5,
}

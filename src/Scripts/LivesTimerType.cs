/*
 * Lives timer modes with explicit codes, and Limited at 0 is the default value.
 */
using UnityEngine;

public enum LivesTimerType
{
    Limited         = 0,
    Unlimited       = 1,
}

/*
 * Loss reasons start at 4, so the default value 0 names no member.
 */
using UnityEngine;

public enum LooseReason
{
    Steps = 4,
    Time = 5,
}

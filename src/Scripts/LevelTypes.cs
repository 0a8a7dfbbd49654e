/*
 * Level kinds with explicit codes 0 to 3, and Normal at 0 is the default value.
 */
using UnityEngine;

public enum LevelType
{
    Normal      = 0, 
    Jar         = 1,
    Time        = 2,
    Bonus       = 3,
}

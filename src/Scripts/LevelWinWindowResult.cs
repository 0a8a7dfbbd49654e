/*
 * Replay and AnotherMode take 1 and 2 implicitly, which leaves no gap before Close at 3.
 */
using UnityEngine;

public enum LevelWinWindowResult
{
    Next         =   0,
    Replay,
    AnotherMode,
    Close           =   3,
}

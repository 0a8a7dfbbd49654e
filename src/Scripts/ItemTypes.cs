/*
 * Gives each kind of board item a fixed integer code, set explicitly on every member so that
 * reordering members leaves the codes unchanged.
 */
using UnityEngine;

public enum ItemType : int
{
    Hole        = 0,
    FishRed     = 1,
    FishGreen   = 2,
    FishBlue    = 3,
    FishYellow  = 4,
    FishPurple  = 5,
    FishOrange  = 6,
    FishWhite   = 7,
    /// <summary>
    /// No member has value 8, so casting 8 to ItemType gives an unnamed value.
    /// </summary>
    RandomFish  = 9,
    Boot        = 10,
    Jar         = 11,
    Jar2        = 12,
    Conch       = 13,
    RunFish     = 14,
    Bottle      = 15,
    Wheel       = 16,
    Anchor      = 17,
    Turtle      = 18,
    Coral       = 19,
    Crab        = 20,
    Actinia     = 21,
    Octopus     = 22,
    BombToss    = 23,
    Eel         = 24,
    EelNest     = 25,
    EelRoyal    = 26,
    Sheaf       = 27,

    LifebuoyRed = 28,
    LifebuoyBlue = 29
}

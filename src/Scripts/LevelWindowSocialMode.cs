/*
 * Social modes numbered implicitly: Online 0, Invite 1 and Offline 2, so reordering them changes
 * the codes.
 */
using UnityEngine;

public enum LevelWindowSocialMode
{
    Online = 0,
    Invite,
    Offline,
}

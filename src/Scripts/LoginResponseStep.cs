/*
 * Login steps numbered implicitly 0 to 3 in declaration order, so reordering them changes the
 * codes.
 */
using UnityEngine;

public enum LoginResponseStep
{
    Login,
    GetInvitableFriends,
    GetInAppFriends,
    RefreshData,
}

/*
 * Failure reasons counted from SocialLoginFail at 0, so SyncAlreadyStarted ends up as 5.
 */
using UnityEngine;

public enum OnQueryFailedCallReason
{
    SocialLoginFail = 0,
    GetAppFriends,
    GetInvFriends,
    RefreshData,
    NoInternet,
    SyncAlreadyStarted
}

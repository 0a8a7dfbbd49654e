/*
 * Sync failure reasons numbered implicitly 0 to 4, and Timeout at 0 is the default value.
 */
using UnityEngine;

public enum OnSyncFailedReason
{
    Timeout,
    NoConnection,
    EmptyResponse,
    FailInResponse,
    InvalidJson
}

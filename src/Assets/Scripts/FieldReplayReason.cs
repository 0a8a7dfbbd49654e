/// <summary>
/// Why a level is started again, as the start analytics report it.
/// </summary>
public enum FieldReplayReason
{
    FromMap,
    MovesEnd,
    TimeEnd,
}

/// <summary>
/// Why a level is played again: from the map, or after moves or time ran out.
/// </summary>
public enum FieldReplayReason
{
    FromMap,
    MovesEnd,
    TimeEnd,
}

/// <summary>What opened the viral quest window: the crab button on the map, or the map after a season paywall.</summary>
public enum QuestWindowSource
{
    Default,
    Paywall
}

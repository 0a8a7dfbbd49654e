using System.Collections.Generic;

/// <summary>
/// One match: its center (the item that may turn into a super fish) and the other items in it.
/// </summary>
public class CombinationInfo
{
    public BaseItem Center;
    public List<BaseItem> Items = new List<BaseItem>();
}

/*
 * Describes one match: a center item, which may be null, and the other matched items.
 */
using System.Collections.Generic;

public class CombinationInfo
{
    public BaseItem Center;
    public List<BaseItem> Items = new List<BaseItem>();
}

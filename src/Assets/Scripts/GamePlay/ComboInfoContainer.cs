/*
 * Collects the matches found on the board, one list per shape, and answers questions over all of
 * them. It reports whether any exist, how many items are not collectable, whether an exploding
 * fish is involved, and which tiles they cover. Each match contributes its center, when set,
 * followed by its other items.
 */
using System.Collections.Generic;
using System.Linq;

public class ComboInfoContainer
{
    public List<CombinationInfo> SameColor = new List<CombinationInfo>();
    public List<CombinationInfo> Simple = new List<CombinationInfo>();
    public List<CombinationInfo> LongHorizontal = new List<CombinationInfo>();
    public List<CombinationInfo> LongVertical = new List<CombinationInfo>();
    public List<CombinationInfo> SuperLong = new List<CombinationInfo>();
    public List<CombinationInfo> Crosses = new List<CombinationInfo>();
    public List<CombinationInfo> SixStarsHorizontal = new List<CombinationInfo>();
    public List<CombinationInfo> SixStarsVertical = new List<CombinationInfo>();
    public List<CombinationInfo> EightStars = new List<CombinationInfo>();

    /// <summary>
    /// Walks the nine lists lazily in a fixed order, so each call sees the current contents. The
    /// tile list from GetAllItemsInComboCoords follows this order.
    /// </summary>
    private IEnumerable<CombinationInfo> All()
    {
        List<CombinationInfo>[] lists = { SameColor, Simple, LongHorizontal, LongVertical, SuperLong, Crosses, SixStarsHorizontal, SixStarsVertical, EightStars };
        foreach (List<CombinationInfo> list in lists)
        {
            foreach (CombinationInfo info in list)
            {
                yield return info;
            }
        }
    }

    private static IEnumerable<BaseItem> ItemsOf(CombinationInfo info)
    {
        // A null center is skipped, so a match made only of items still yields each of them once.
        if (info.Center != null)
        {
            yield return info.Center;
        }
        foreach (BaseItem item in info.Items)
        {
            yield return item;
        }
    }

    public bool IsHasCombos()
    {
        // True as soon as any list holds a match, even one with no items.
        return All().Any();
    }

    // The number of matched items that are not collectable bottom items.
    public int NoBootsLength()
    {
        int result = 0;
        foreach (CombinationInfo info in All())
        {
            foreach (BaseItem item in ItemsOf(info))
            {
                // Both the center and the items count, and an item listed in two matches is
                // counted twice.
                if (!(item is CollectableItem))
                {
                    result++;
                }
            }
        }
        return result;
    }

    // Whether a super fish that explodes (lines, crosses, stars) is among the matched items.
    public bool IsHasExplosion()
    {
        foreach (CombinationInfo info in All())
        {
            foreach (BaseItem item in ItemsOf(info))
            {
                Fish fish = item as Fish;
                if (fish != null && fish.IsExplosionType())
                {
                    return true;
                }
            }
        }
        return false;
    }

    // Returns the tiles of every matched item; crossAndLong is refilled with the tiles of the crosses and long lines.
    public List<ItemCoords> GetAllItemsInComboCoords(List<ItemCoords> crossAndLong)
    {
        // crossAndLong is cleared first, so a list reused between calls holds only this call's
        // tiles.
        crossAndLong.Clear();
        List<CombinationInfo>[] shapes = { Crosses, LongHorizontal, LongVertical, SuperLong };
        foreach (List<CombinationInfo> list in shapes)
        {
            foreach (CombinationInfo info in list)
            {
                foreach (BaseItem item in ItemsOf(info))
                {
                    crossAndLong.Add(item.Coords);
                }
            }
        }

        // No duplicates are removed. A tile in two matches appears twice, and the tiles in
        // crossAndLong also appear here.
        List<ItemCoords> result = new List<ItemCoords>();
        foreach (CombinationInfo info in All())
        {
            foreach (BaseItem item in ItemsOf(info))
            {
                result.Add(item.Coords);
            }
        }
        return result;
    }
}

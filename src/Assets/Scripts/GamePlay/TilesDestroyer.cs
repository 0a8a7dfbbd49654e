/*
 * Works out which board items a match or special fish hits, damages them, and counts completions
 * so that one callback runs when the whole batch is finished. AddToDamageList fills three lists
 * (plain, centers, near) and raises _tilesToDestoy for each tile it adds. OnSingleTileDamaged
 * raises _destroyedTiles and clears board cells; when the two counts are equal it returns the
 * queued fish to the pool and runs the callback. StartDestroyAnimation collects and damages in one
 * call. PrepareDestroySequence only collects, one entry per main item, and the sequence damage
 * methods apply it later until EndDamageSequence. PureDestroyItems removes items directly without
 * damage.
 */
using System;
using System.Collections.Generic;
using Object = UnityEngine.Object;

public class TilesDestroyer
{
    private BaseItem[,] _mainField;
    private BaseItem[,] _backField;
    private TilePoolController _poolController;
    private FieldController _fieldController;
    /// <summary>
    /// Number of completions expected for the current batch. Every add in AddToDamageList and
    /// AddBackField raises it, and the callback fires when _destroyedTiles equals it.
    /// </summary>
    private int _tilesToDestoy;
    private int _destroyedTiles;
    private Action _callback;
    private bool _isAnimated;
    /// <summary>
    /// Fish and run fish cleared during a batch. They go back to the pool only when the whole batch
    /// completes. The list is created in StartDestroyAnimation and PrepareDestroySequence, so
    /// OnSingleTileDamaged must not clear a fish before one of them has run.
    /// </summary>
    private List<BaseItem> itemToRelease;

    /// <summary>
    /// While true, a completed batch leaves _isAnimated set; only EndDamageSequence clears it.
    /// </summary>
    private bool _sequenceMode = false;

    private List<ItemSequenceData> _sequenceDataList;

    public TilesDestroyer(FieldController fieldController, BaseItem[,] mainField, BaseItem[,] backField)
    {
        _mainField = mainField;
        _backField = backField;
        _poolController = fieldController.PoolController;
        _fieldController = fieldController;
    }

    /// <summary>
    /// Takes the main-field item at the coordinates, or the back-field item when the main cell is
    /// empty. A run fish that is not on sand also pulls in random-colour items through the field
    /// controller. If the run fish pulls in 3 items, the method returns 4.
    /// </summary>
    public int GetSingleAndRun(ItemCoords coords, List<BaseItem> listToAdd)
    {
        int counter = 0;
        if (_mainField[coords.I, coords.J] != null)
        {
            listToAdd.Add(_mainField[coords.I, coords.J]);
            if (_mainField[coords.I, coords.J].Type == ItemType.RunFish && !(_mainField[coords.I, coords.J] as Fish).IsOnSand())
            {
                counter += _fieldController.GetRandomColorItems(listToAdd);
            }
            counter++;
        }
        else if(_backField[coords.I, coords.J] != null)
        {
            listToAdd.Add(_backField[coords.I, coords.J]);
            counter++;
        }
        return counter;
    }

    /// <summary>
    /// Resets the counters and callback, then collects damage for each main item without damaging
    /// anything yet.
    /// </summary>
    public void PrepareDestroySequence(List<BaseItem> itemsList, Action onDestroyAnimationEnds)
    {
        _isAnimated = true;
        _callback = onDestroyAnimationEnds;
        _destroyedTiles = 0;
        _tilesToDestoy = 0;
        _sequenceDataList = new List<ItemSequenceData>();
        itemToRelease = new List<BaseItem>();
        _sequenceMode = true;
        List<BaseItem> centers = new List<BaseItem>();
        List<BaseItem> items = new List<BaseItem>();
        List<BaseItem> near = new List<BaseItem>();

        // Both flags are false in every AddToDamageList call here, so only the plain list grows
        // and CenterList and NearList stay empty.
        foreach (BaseItem item in itemsList)
        {
            
            // Each item's share is the new tail the list gains during its call. Items already
            // collected for an earlier main item fail the duplicate check, so they appear only in
            // that earlier item's entry.
            int startItemsIndex = items.Count;
            int startCenterIndex = centers.Count;
            int startNearIndex = near.Count;
            AddToDamageList(item, items, centers, near, false, false);
            
            ItemSequenceData sData = new ItemSequenceData();
            sData.MainItem = item;
            sData.DamageList = new List<BaseItem>();
            sData.CenterList = new List<BaseItem>();
            sData.NearList = new List<BaseItem>();
            for (int i = startItemsIndex; i < items.Count; i++)
            {
                sData.DamageList.Add(items[i]);
            }
            
            for (int i = startCenterIndex; i < centers.Count; i++)
            {
                sData.CenterList.Add(centers[i]);
            }
            for (int i = startNearIndex; i < near.Count; i++)
            {
                sData.NearList.Add(near[i]);
            }
            _sequenceDataList.Add(sData);
        }
    }

    /// <summary>
    /// Compares by reference against each entry's MainItem. An item that is no entry's main item
    /// damages nothing; every matching entry is damaged in plain, center, near order.
    /// </summary>
    public void DamageItemInSequence(BaseItem itemInSequence)
    {
        foreach (ItemSequenceData data in _sequenceDataList)
        {
            if (itemInSequence == data.MainItem)
            {
                foreach (BaseItem item in data.DamageList)
                {
                    item.Damage(this);
                }
                foreach (BaseItem item in data.CenterList)
                {
                    item.DamageAsCenter(this);
                }
                foreach (BaseItem item in data.NearList)
                {
                    item.DamageAsNearItem(this);
                }
            }
        }
    }

    /// <summary>
    /// Applies one entry's damage in the same list order as StartDestroyAnimation.
    /// </summary>
    private void DamageInSequesnce(ItemSequenceData sequenceData)
    {
        foreach (BaseItem item in sequenceData.DamageList)
        {
            item.Damage(this);
        }
        foreach (BaseItem item in sequenceData.CenterList)
        {
            item.DamageAsCenter(this);
        }
        foreach (BaseItem item in sequenceData.NearList)
        {
            item.DamageAsNearItem(this);
        }
    }

    /// <summary>
    /// Damages every entry in collection order, including entries that DamageItemInSequence has
    /// already damaged.
    /// </summary>
    public void DamageAllItemsInSequence()
    {
        foreach (ItemSequenceData data in _sequenceDataList)
        {
            DamageInSequesnce(data);
        }
    }

    /// <summary>
    /// Clears only the flags; the counters, callback and release list keep their values.
    /// </summary>
    public void EndDamageSequence()
    {
        _isAnimated = false;
        _sequenceMode = false;
    }

    /// <summary>
    /// Sets the expected count to the list size. For 3 items the callback runs right after the
    /// third PureDestroy.
    /// </summary>
    public void PureDestroyItems(List<BaseItem> items, Action onDestroyAnimationEnds, bool emitBubbles = true)
    {
        _callback = onDestroyAnimationEnds;
        _tilesToDestoy = items.Count;
        _destroyedTiles = 0;
        // With no items PureDestroy is never called, so the callback must be invoked here
        // directly.
        if (items.Count == 0)
        {
            if (_callback != null)
            {
                _callback();
            }
        }
        foreach (BaseItem item in items)
        {
            PureDestroy(item, emitBubbles);
        }
    }

    /// <summary>
    /// Processes the combination groups in a fixed order, sharing one set of lists so that an item
    /// is counted only once across groups. SameColor members skip near damage. Long, Cross and
    /// SuperLong centers go into the center list, while the six- and eight-star centers go into the
    /// plain list.
    /// </summary>
    public void StartDestroyAnimation(ComboInfoContainer comboInfoContainer, Action onDestoyAnimationEnds)
    {
        _isAnimated = true;
        _destroyedTiles = 0;
        _tilesToDestoy = 0;
        _callback = onDestoyAnimationEnds;
        List<BaseItem> centers = new List<BaseItem>();
        List<BaseItem> items = new List<BaseItem>();
        List<BaseItem> near = new List<BaseItem>();
        itemToRelease = new List<BaseItem>();
        foreach (CombinationInfo info in comboInfoContainer.SameColor)
        {
            AddToDamageList(info.Center, items, centers, near, false, false);
            foreach (BaseItem item in info.Items)
            {
                AddToDamageList(item, items, centers, near, false, false);
            }
        }
        foreach (CombinationInfo info in comboInfoContainer.Simple)
        {
            AddToDamageList(info.Center, items, centers, near, false);
            foreach (BaseItem item in info.Items)
            {
                AddToDamageList(item, items, centers, near, false);
            }
        }
        foreach (CombinationInfo info in comboInfoContainer.LongHorizontal)
        {
            AddToDamageList(info.Center, items, centers, near, true);
            (info.Center as Fish).ChangeSuperType(FigureType.LongHorizontal, true);
            foreach (BaseItem item in info.Items)
            {
                AddToDamageList(item, items, centers, near, false);
            }
        }
        foreach (CombinationInfo info in comboInfoContainer.LongVertical)
        {
            AddToDamageList(info.Center, items, centers, near, true);
            (info.Center as Fish).ChangeSuperType(FigureType.LongVertical, true);
            foreach (BaseItem item in info.Items)
            {
                AddToDamageList(item, items, centers, near, false);
            }
        }
        foreach (CombinationInfo info in comboInfoContainer.SuperLong)
        {
            AddToDamageList(info.Center, items, centers, near, true);
            (info.Center as Fish).ChangeSuperType(FigureType.SuperLong, true);
            foreach (BaseItem item in info.Items)
            {
                AddToDamageList(item, items, centers, near, false);
            }
        }
        foreach (CombinationInfo info in comboInfoContainer.Crosses)
        {
            AddToDamageList(info.Center, items, centers, near, true);
            (info.Center as Fish).ChangeSuperType(FigureType.Cross, true);
            foreach (BaseItem item in info.Items)
            {
                AddToDamageList(item, items, centers, near, false);
            }
        }
        foreach (CombinationInfo info in comboInfoContainer.SixStarsHorizontal)
        {
            AddToDamageList(info.Center, items, centers, near, false);
            foreach (BaseItem item in info.Items)
            {
                AddToDamageList(item, items, centers, near, false);
            }
        }
        foreach (CombinationInfo info in comboInfoContainer.SixStarsVertical)
        {
            AddToDamageList(info.Center, items, centers, near, false);
            foreach (BaseItem item in info.Items)
            {
                AddToDamageList(item, items, centers, near, false);
            }
        }
        foreach (CombinationInfo info in comboInfoContainer.EightStars)
        {
            AddToDamageList(info.Center, items, centers, near, false);
            foreach (BaseItem item in info.Items)
            {
                AddToDamageList(item, items, centers, near, false);
            }
        }
        // Damage is applied after all collection is done, in plain, center, near order, so no
        // item's damage can change the lists while they are being built.
        foreach (BaseItem item in items)
        {
            item.Damage(this);
        }
        foreach (BaseItem item in centers)
        {
            item.DamageAsCenter(this);
        }
        foreach (BaseItem item in near)
        {
            item.DamageAsNearItem(this);
        }
    }

    public int GetVerticalAndRun(ItemCoords centerCoords, List<BaseItem> listToAdd, bool isCoralCalc = true)
    {
        int counter = 0;
        for (int j = centerCoords.J; j < Constants.TILES_VERTICAL; j++)
        {
            if (isCoralCalc && _mainField[centerCoords.I, j] != null && _mainField[centerCoords.I, j].Type == ItemType.Coral)
            {
                break;
            }
            if (IsCanTakeInLine(_mainField[centerCoords.I, j]))
            {
                listToAdd.Add(_mainField[centerCoords.I, j]);
                // A run fish also pulls in random-colour items, and their count is added to the
                // total.
                if (_mainField[centerCoords.I, j].Type == ItemType.RunFish)
                {
                    counter += _fieldController.GetRandomColorItems(listToAdd);
                }
                counter++;
            }
        }
        for (int j = centerCoords.J - 1; j >= 0; j--)
        {
            if (isCoralCalc && _mainField[centerCoords.I, j] != null && _mainField[centerCoords.I, j].Type == ItemType.Coral)
            {
                break;
            }
            if (IsCanTakeInLine(_mainField[centerCoords.I, j]))
            {
                listToAdd.Add(_mainField[centerCoords.I, j]);
                if (_mainField[centerCoords.I, j].Type == ItemType.RunFish)
                {
                    counter += _fieldController.GetRandomColorItems(listToAdd);
                }
                counter++;
            }
        }
        return counter;
    }

    public int GetHorizontalAndRun(ItemCoords centerCoords, List<BaseItem> listToAdd, bool isCoralCalc = true)
    {
        int counter = 0;
        for (int i = centerCoords.I; i < Constants.TILES_HORIZONTAL; i++)
        {
            if (isCoralCalc && _mainField[i, centerCoords.J] != null && _mainField[i, centerCoords.J].Type == ItemType.Coral)
            {
                break;
            }
            if (IsCanTakeInLine(_mainField[i, centerCoords.J]))
            {
                listToAdd.Add(_mainField[i, centerCoords.J]);
                if (_mainField[i, centerCoords.J].Type == ItemType.RunFish)
                {
                    counter += _fieldController.GetRandomColorItems(listToAdd);
                }
                counter++;
            }
        }
        for (int i = centerCoords.I - 1; i >= 0; i--)
        {
            if (isCoralCalc && _mainField[i, centerCoords.J] != null && _mainField[i, centerCoords.J].Type == ItemType.Coral)
            {
                break;
            }
            if (IsCanTakeInLine(_mainField[i, centerCoords.J]))
            {
                listToAdd.Add(_mainField[i, centerCoords.J]);
                if (_mainField[i, centerCoords.J].Type == ItemType.RunFish)
                {
                    counter += _fieldController.GetRandomColorItems(listToAdd);
                }
                counter++;
            }
        }
        return counter;
    }

    /// <summary>
    /// Walks four diagonal rays. Only the first ray starts at delta 0, so the center is included
    /// once. From (3,3) the rays are (3,3),(4,4)…, then (2,2),(1,1),(0,0), then (4,2),(5,1),(6,0),
    /// then (2,4),(1,5)…; each stops at the board edge or at a coral.
    /// </summary>
    public int GetDiagonalsAndRun(ItemCoords centerCoords, List<BaseItem> listToAdd, bool isCoralCalc = true)
    {
        int counter = 0;
        int i = centerCoords.I;
        int j = centerCoords.J;
        int delta = 0;
        // The coordinates are assigned inside the loop condition, so i and j already hold the
        // current cell when the body runs.
        while ((i = centerCoords.I + delta) < Constants.TILES_HORIZONTAL && (j = centerCoords.J + delta) < Constants.TILES_VERTICAL)
        {
            if (isCoralCalc && _mainField[i, j] != null && _mainField[i, j].Type == ItemType.Coral)
            {
                break;
            }
            if (IsCanTakeInLine(_mainField[i, j]))
            {
                listToAdd.Add(_mainField[i, j]);
                if (_mainField[i, j].Type == ItemType.RunFish)
                {
                    counter += _fieldController.GetRandomColorItems(listToAdd);
                }
                counter++;
            }
            delta++;
        }
        i = centerCoords.I;
        j = centerCoords.J;
        int delta2 = 1;
        while ((i = centerCoords.I - delta2) >= 0 && (j = centerCoords.J - delta2) >= 0)
        {
            if (isCoralCalc && _mainField[i, j] != null && _mainField[i, j].Type == ItemType.Coral)
            {
                break;
            }
            if (IsCanTakeInLine(_mainField[i, j]))
            {
                listToAdd.Add(_mainField[i, j]);
                if (_mainField[i, j].Type == ItemType.RunFish)
                {
                    counter += _fieldController.GetRandomColorItems(listToAdd);
                }
                counter++;
            }
            delta2++;
        }
        i = centerCoords.I;
        j = centerCoords.J;
        int delta3 = 1;
        while ((i = centerCoords.I + delta3) < Constants.TILES_HORIZONTAL && (j = centerCoords.J - delta3) >= 0)
        {
            if (isCoralCalc && _mainField[i, j] != null && _mainField[i, j].Type == ItemType.Coral)
            {
                break;
            }
            if (IsCanTakeInLine(_mainField[i, j]))
            {
                listToAdd.Add(_mainField[i, j]);
                if (_mainField[i, j].Type == ItemType.RunFish)
                {
                    counter += _fieldController.GetRandomColorItems(listToAdd);
                }
                counter++;
            }
            delta3++;
        }
        i = centerCoords.I;
        j = centerCoords.J;
        int delta4 = 1;
        while ((i = centerCoords.I - delta4) >= 0 && (j = centerCoords.J + delta4) < Constants.TILES_VERTICAL)
        {
            if (isCoralCalc && _mainField[i, j] != null && _mainField[i, j].Type == ItemType.Coral)
            {
                break;
            }
            if (IsCanTakeInLine(_mainField[i, j]))
            {
                listToAdd.Add(_mainField[i, j]);
                if (_mainField[i, j].Type == ItemType.RunFish)
                {
                    counter += _fieldController.GetRandomColorItems(listToAdd);
                }
                counter++;
            }
            delta4++;
        }
        return counter;
    }

    /// <summary>
    /// Covers only the four orthogonal neighbours, not the center, and returns how many were added.
    /// </summary>
    public int GetLittleCross(ItemCoords centerCoords, List<BaseItem> listToAdd)
    {
        int counter = 0;
        counter += GetItemWithDelta(centerCoords, 1, 0, listToAdd);
        counter += GetItemWithDelta(centerCoords, -1, 0, listToAdd);
        counter += GetItemWithDelta(centerCoords, 0, 1, listToAdd);
        counter += GetItemWithDelta(centerCoords, 0, -1, listToAdd);
        return counter;
    }

    public void GetLittleCrossFish(ItemCoords centerCoords, List<Fish> listToAdd)
    {
        GetItemWithDeltaFish(centerCoords, 1, 0, listToAdd);
        GetItemWithDeltaFish(centerCoords, -1, 0, listToAdd);
        GetItemWithDeltaFish(centerCoords, 0, 1, listToAdd);
        GetItemWithDeltaFish(centerCoords, 0, -1, listToAdd);
    }

    /// <summary>
    /// Off-board or empty neighbours add nothing, and nothing is checked for duplicates. Only fish
    /// colours, turtles, run fish, actinias and lifebuoys are taken.
    /// </summary>
    private int GetItemWithDelta(ItemCoords center, int iDelta, int jDelta, List<BaseItem> listToAdd)
    {
        int newI = center.I + iDelta;
        int newJ = center.J + jDelta;
        int counter = 0;
        if (newI >= 0 && newI < Constants.TILES_HORIZONTAL && newJ >= 0 && newJ < Constants.TILES_VERTICAL && _mainField[newI, newJ] != null)
        {
            if (IsFish(_mainField[newI, newJ].Type) || IsTurtle(_mainField[newI, newJ].Type) ||
                _mainField[newI, newJ].Type == ItemType.RunFish || _mainField[newI, newJ].Type == ItemType.Actinia
                || _mainField[newI, newJ] is Lifebuoy)
            {
                listToAdd.Add(_mainField[newI, newJ]);
                counter++;
            }
        }
        return counter;
    }

    /// <summary>
    /// Fish-only version of GetItemWithDelta that returns no count.
    /// </summary>
    private void GetItemWithDeltaFish(ItemCoords center, int iDelta, int jDelta, List<Fish> listToAdd)
    {
        int newI = center.I + iDelta;
        int newJ = center.J + jDelta;
        if (newI >= 0 && newI < Constants.TILES_HORIZONTAL && newJ >= 0 && newJ < Constants.TILES_VERTICAL && _mainField[newI, newJ] != null)
        {
            if (_mainField[newI, newJ] is Fish)
            {
                listToAdd.Add(_mainField[newI, newJ] as Fish);
            }
        }
    }

    /// <summary>
    /// Null cells are never taken. Unlike GetItemWithDelta, collectable items also qualify for line
    /// damage.
    /// </summary>
    public bool IsCanTakeInLine(BaseItem item)
    {
        return item != null &&
               (IsFish(item.Type) || item.Type == ItemType.RunFish || item.Type == ItemType.Turtle || item.Type == ItemType.Actinia
                || item is CollectableItem || item is Lifebuoy);
    }

    /// <summary>
    /// Relies on enum order: every value from FishRed to FishWhite counts as a fish.
    /// </summary>
    private bool IsFish(ItemType type)
    {
        return type >= ItemType.FishRed && type <= ItemType.FishWhite ? true : false;
    }

    private bool IsTurtle(ItemType type)
    {
        return type == ItemType.Turtle;
    }

    private bool IsFishOrRun(ItemType type)
    {
        return type >= ItemType.FishRed && type <= ItemType.FishWhite || type == ItemType.RunFish ? true : false;
    }

    /// <summary>
    /// A non-center item is added and counted only if neither list holds it yet. A center is always
    /// added and counted. A fish that can damage the back field pulls in its line areas, chosen by
    /// its super type, by recursive calls; each item is added before its own lines are walked, and
    /// the guard skips anything already present, so the recursion ends. The near pass fills
    /// nearItems without duplicate checks.
    /// </summary>
    private void AddToDamageList(BaseItem item, List<BaseItem> listToDamage, List<BaseItem> centers, 
        List<BaseItem> nearItems, bool asCenter = false, bool getNear = true)
    {

        bool isAdded = false;

        if (!asCenter)
        {
            if (!centers.Contains(item) && !listToDamage.Contains(item))
            {
                _tilesToDestoy++;
                listToDamage.Add(item);
                isAdded = true;                                          
            }
        }
        else
        {
            isAdded = true;
            centers.Add(item);
            _tilesToDestoy++;
        }

        // A collectable item always tries to add the back-field tile under it, even when this call
        // did not add the item.
        if (item is CollectableItem)
        {
            AddBackField(listToDamage, item.Coords);
        }
        if (item is Fish && (item as Fish).IsCanDamageBackField())
        {
            List<BaseItem> horizontal = new List<BaseItem>();
            List<BaseItem> vertical = new List<BaseItem>();
            List<BaseItem> diagonal = new List<BaseItem>();
            switch ((item as Fish).GetSuperType())
            {
                case FigureType.LongHorizontal:
                    GetHorizontalAndRun(item.Coords, horizontal);
                    foreach (BaseItem itemToHorizontalDamage in horizontal)
                    {
                        if (!listToDamage.Contains(itemToHorizontalDamage) && !centers.Contains(itemToHorizontalDamage))
                        {
                            AddToDamageList(itemToHorizontalDamage, listToDamage, centers, nearItems, false, false);
                        }
                    }
                    break;
                case FigureType.LongVertical:
                    GetVerticalAndRun(item.Coords, vertical);
                    foreach (BaseItem itemToVerticalDamage in vertical)
                    {
                        if (!listToDamage.Contains(itemToVerticalDamage) && !centers.Contains(itemToVerticalDamage))
                        {
                            AddToDamageList(itemToVerticalDamage, listToDamage, centers, nearItems, false, false);
                        }
                    }
                    break;
                case FigureType.Cross:
                    GetVerticalAndRun(item.Coords, vertical);
                    foreach (BaseItem itemToVerticalDamage in vertical)
                    {
                        if (!listToDamage.Contains(itemToVerticalDamage) && !centers.Contains(itemToVerticalDamage))
                        {
                            AddToDamageList(itemToVerticalDamage, listToDamage, centers, nearItems, false, false);
                        }
                    }
                    GetHorizontalAndRun(item.Coords, horizontal);
                    foreach (BaseItem itemToHorizontalDamage in horizontal)
                    {
                        if (!listToDamage.Contains(itemToHorizontalDamage) && !centers.Contains(itemToHorizontalDamage))
                        {
                            AddToDamageList(itemToHorizontalDamage, listToDamage, centers, nearItems, false, false);
                        }
                    }
                    break;
                case FigureType.SixStarHorizontal:
                    GetDiagonalsAndRun(item.Coords, diagonal);
                    foreach (BaseItem itemToDiagonalDamage in diagonal)
                    {
                        if (!listToDamage.Contains(itemToDiagonalDamage) && !centers.Contains(itemToDiagonalDamage))
                        {
                            AddToDamageList(itemToDiagonalDamage, listToDamage, centers, nearItems, false, false);
                        }
                    }
                    GetHorizontalAndRun(item.Coords, horizontal);
                    foreach (BaseItem itemToHorizontalDamage in horizontal)
                    {
                        if (!listToDamage.Contains(itemToHorizontalDamage) && !centers.Contains(itemToHorizontalDamage))
                        {
                            AddToDamageList(itemToHorizontalDamage, listToDamage, centers, nearItems, false, false);
                        }
                    }
                    break;
                case FigureType.SixStarVertical:
                    GetDiagonalsAndRun(item.Coords, diagonal);
                    foreach (BaseItem itemToDiagonalDamage in diagonal)
                    {
                        if (!listToDamage.Contains(itemToDiagonalDamage) && !centers.Contains(itemToDiagonalDamage))
                        {
                            AddToDamageList(itemToDiagonalDamage, listToDamage, centers, nearItems, false, false);
                        }
                    }
                    GetVerticalAndRun(item.Coords, vertical);
                    foreach (BaseItem itemToVerticalDamage in vertical)
                    {
                        if (!listToDamage.Contains(itemToVerticalDamage) && !centers.Contains(itemToVerticalDamage))
                        {
                            AddToDamageList(itemToVerticalDamage, listToDamage, centers, nearItems, false, false);
                        }
                    }
                    break;
                case FigureType.EigthStar:
                    GetDiagonalsAndRun(item.Coords, diagonal);
                    foreach (BaseItem itemToDiagonalDamage in diagonal)
                    {
                        if (!listToDamage.Contains(itemToDiagonalDamage) && !centers.Contains(itemToDiagonalDamage))
                        {
                            AddToDamageList(itemToDiagonalDamage, listToDamage, centers, nearItems, false, false);
                        }
                    }
                    GetVerticalAndRun(item.Coords, vertical);
                    foreach (BaseItem itemToVerticalDamage in vertical)
                    {
                        if (!listToDamage.Contains(itemToVerticalDamage) && !centers.Contains(itemToVerticalDamage))
                        {
                            AddToDamageList(itemToVerticalDamage, listToDamage, centers, nearItems, false, false);
                        }
                    }
                    GetHorizontalAndRun(item.Coords, horizontal);
                    foreach (BaseItem itemToHorizontalDamage in horizontal)
                    {
                        if (!listToDamage.Contains(itemToHorizontalDamage) && !centers.Contains(itemToHorizontalDamage))
                        {
                            AddToDamageList(itemToHorizontalDamage, listToDamage, centers, nearItems, false, false);
                        }
                    }
                    break;
            }

            // The back-field tile under the fish is added only when this call added the fish, so a
            // repeat visit does not count it twice.
            if (isAdded)
            {
                AddBackField(listToDamage, item.Coords);
            }
        }
        // GetLittleCross returns how many neighbours it added, and that many more completions are
        // expected.
        if (getNear && item is Fish && (item as Fish).IsCanDamageNear())
        {
            _tilesToDestoy += GetLittleCross(item.Coords, nearItems);
        }
    }

    /// <summary>
    /// Adds and counts the back-field tile only when both cells are occupied and the main-field
    /// item can damage the back field.
    /// </summary>
    private void AddBackField(List<BaseItem> listToAdd, ItemCoords coords)
    {
        if (_backField[coords.I, coords.J] != null && _mainField[coords.I, coords.J] != null)
        {
            if (_mainField[coords.I, coords.J].IsCanDamageBackField())
            {
                _tilesToDestoy++;
                listToAdd.Add(_backField[coords.I, coords.J]);
            }
        }
    }

    /// <summary>
    /// Counts the item, clears its cell and removes it at once. A fish goes straight back to the
    /// pool; any other item is treated as a MovingItem and deactivated under the field controller's
    /// transform.
    /// </summary>
    private void PureDestroy(BaseItem item, bool emitBubbles = true)
    {
        _destroyedTiles++;
        ClearMainField(item.Coords);
        if (item is Fish)
        {
            _poolController.ReleaseItem(item as MovingItem);
        }
        else
        {
            (item as MovingItem).Deactivate(_fieldController.transform);
        }
        if (emitBubbles)
        {
            _fieldController.ParticlesController.EmitBubbles(item.Coords);
        }
        // The equality check fires the callback only on the completion that reaches the expected
        // count.
        if (_callback != null && _tilesToDestoy == _destroyedTiles)
        {
            _callback();
        }
    }


    /// <summary>
    /// Each report counts toward the batch even when destroyTile is false, so every expected tile
    /// must report exactly once. With an expected count of 5, the fifth report triggers the release
    /// and the callback.
    /// </summary>
    public void OnSingleTileDamaged(BaseItem item, bool destroyTile = true)
    {
        _destroyedTiles++;
        if (destroyTile)
        {
            if (IsFishOrRun(item.Type))
            {
                ClearMainField(item.Coords);
                // A fish can be reported more than once, so it is queued only once to avoid
                // releasing it to the pool twice.
                if (itemToRelease.Contains(item) == false)
                {
                    itemToRelease.Add(item);
                }
            }
            else
            {
                switch (item.Type)
                {
                    case ItemType.Jar:
                    case ItemType.Jar2:
                        // Jars live in the back field, so only that cell is cleared.
                        _backField[item.Coords.I, item.Coords.J] = null;
                        break;
                    case ItemType.LifebuoyRed:
                    case ItemType.LifebuoyBlue:
                        ClearMainField(item.Coords);
                        break;
                }
                // Bottom items and turtles leave the main field.
                if (_fieldController.IsBottomItem(item.Type) || (item.Type == ItemType.Turtle))
                {
                    ClearMainField(item.Coords);
                }
            }
        }
        if (_destroyedTiles == _tilesToDestoy)
        {
            // Fish are released only now, once the whole batch has reported.
            foreach (BaseItem toRelease in itemToRelease)
            {
                _poolController.ReleaseItem(toRelease as MovingItem);
            }
            // In sequence mode the animation flag stays set until EndDamageSequence.
            if (!_sequenceMode)
            {
                _isAnimated = false;
            } 

            
            if (_callback != null)
            {
                _callback();
            }               
        }
    }

    private void ClearMainField(ItemCoords coords)
    {
        _mainField[coords.I, coords.J] = null;
    }

    /// <summary>
    /// True from StartDestroyAnimation or PrepareDestroySequence until the batch completes outside
    /// sequence mode, or until EndDamageSequence.
    /// </summary>
    public bool IsAnimated()
    {
        return _isAnimated;
    }
}

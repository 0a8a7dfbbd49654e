/*
 * Groups one main item with the items its damage reaches, split into plain, center and near lists;
 * the constructor starts all three empty.
 */
using System.Collections.Generic;

public class ItemSequenceData
{
    public BaseItem MainItem;
    public List<BaseItem> DamageList;
    public List<BaseItem> CenterList;
    public List<BaseItem> NearList;

    public ItemSequenceData()
    {
        CenterList = new List<BaseItem>();
        DamageList = new List<BaseItem>();
        NearList = new List<BaseItem>();
    }
}

using UnityEngine;

public class BaseItem : MonoBehaviour
{
    public const float ITEM_STEP = 80f;

    public tk2dSprite MainSprite;
    public Transform MainGraphicsTransform;

    protected Transform _transform;

    public ItemCoords Coords { get; set; }

    public ItemType Type { get; set; }

    public FieldController MyFieldController { get; protected set; }

    // The tile lies under the octopus (Lily boss): it is hidden and a hit goes to the boss.
    public bool IsUnderOctopus { get; private set; }

    protected virtual void Start()
    {
        GetTransform();
    }

    public Transform GetTransform()
    {
        if (_transform == null)
        {
            _transform = transform;
        }
        return _transform;
    }

    #region Init

    public void Init(ItemCoords coords, Transform parent, ItemType type, FieldController fieldController)
    {
        InitAtPosition(coords, GetLocalPosition(coords), parent, type, fieldController);
    }

    public void InitAtPosition(ItemCoords coords, Vector3 localPosition, Transform parent, ItemType type, FieldController fieldController)
    {
        Coords = coords;
        Type = type;
        MyFieldController = fieldController;
        GetTransform().SetParent(parent, false);
        _transform.localPosition = localPosition;
        RefreshGraphics();
    }

    // The position of a tile under the field's parent, at the item's own depth.
    public Vector3 GetLocalPosition(ItemCoords coords)
    {
        return new Vector3(coords.I * ITEM_STEP, -coords.J * ITEM_STEP, GetTransform().localPosition.z);
    }

    #endregion

    protected virtual void RefreshGraphics()
    {
    }

    public void SetOctopus(bool isUnderOctopus)
    {
        IsUnderOctopus = isUnderOctopus;
        RefreshGraphics();
    }

    #region Damage

    // An item that a hit does not destroy reports at once that it took the hit.
    public virtual void Damage(TilesDestroyer destroyer)
    {
        destroyer.OnSingleTileDamaged(this, false);
    }

    public virtual void DamageAsNearItem(TilesDestroyer destroyer)
    {
        destroyer.OnSingleTileDamaged(this, false);
    }

    public virtual void DamageAsCenter(TilesDestroyer destroyer)
    {
        destroyer.OnSingleTileDamaged(this, false);
    }

    public virtual bool IsCanDamageBackField()
    {
        return true;
    }

    #endregion
}

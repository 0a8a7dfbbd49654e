// Stand-in for 2D Toolkit's sprites (tk2dBaseSprite, tk2dSprite, tk2dSlicedSprite, tk2dClippedSprite) and sprite collections: keep what is set on them and nothing else.
using UnityEngine;

[RequireComponent(typeof(MeshRenderer))]
public class tk2dBaseSprite : MonoBehaviour
{
    // The sprite shown, as last set: a name, or an id in Collection. Kept only (serialized in tk2d, so Instantiate copies it).
    protected string _spriteName;
    protected int _spriteId;

    public Color color { get; set; } = Color.white;

    public Vector3 scale { get; set; } = Vector3.one;

    public tk2dSpriteCollectionData Collection { get; private set; }

    public void SetSprite(string spriteName)
    {
        _spriteName = spriteName;
    }

    public void SetSprite(tk2dSpriteCollectionData newCollection, int spriteId)
    {
        Collection = newCollection;
        _spriteName = null;
        _spriteId = spriteId;
    }

    /// <summary>Local bounds of a sprite one unit square, scaled by scale.</summary>
    public Bounds GetBounds()
    {
        return new Bounds(Vector3.zero, new Vector3(scale.x, scale.y, 0f));
    }
}

public class tk2dSprite : tk2dBaseSprite
{
    /// <summary>A new GameObject with a sprite showing sprite 0 of a new collection (on its own GameObject) made for the texture.</summary>
    public static GameObject CreateFromTexture(Texture texture, tk2dSpriteCollectionSize size, Rect region, Vector2 anchor)
    {
        tk2dSpriteCollectionData collection = new GameObject("SpriteCollection").AddComponent<tk2dSpriteCollectionData>();
        GameObject sprite = new GameObject("Sprite");
        sprite.AddComponent<tk2dSprite>().SetSprite(collection, 0);
        return sprite;
    }
}

public class tk2dSlicedSprite : tk2dBaseSprite
{
    /// <summary>Size in pixels.</summary>
    public Vector2 dimensions { get; set; } = new Vector2(50f, 50f);
}

public class tk2dClippedSprite : tk2dBaseSprite
{
    /// <summary>The part shown, in 0..1 of the sprite.</summary>
    public Rect ClipRect { get; set; } = new Rect(0f, 0f, 1f, 1f);
}

public class tk2dSpriteCollectionData : MonoBehaviour
{
}

public class tk2dSpriteCollectionSize
{
    public static tk2dSpriteCollectionSize PixelsPerMeter(float pixelsPerMeter)
    {
        return new tk2dSpriteCollectionSize();
    }
}

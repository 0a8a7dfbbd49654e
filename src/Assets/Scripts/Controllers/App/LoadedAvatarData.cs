/*
 * Result of an avatar load: the texture (null on failure) and the id it belongs to.
 */
using UnityEngine;

public class LoadedAvatarData 
{
    public Texture2D Texture;
    public string Id;
}

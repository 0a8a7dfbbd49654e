/*
 * Base class for components that load avatar textures. Subclasses start the load and report back
 * through FireOnAvatarLoadedEvent, which wraps the texture and id in LoadedAvatarData and raises
 * OnAvatarLoaded when it has listeners.
 */
using System;
using UnityEngine;

public abstract class AbstractAvatarLoader : MonoBehaviour
{
    public event Action<LoadedAvatarData> OnAvatarLoaded;

    public abstract void LoadAvatar(LoadAvatarData data);

    public abstract bool IsAvatarCached(LoadAvatarData data);

    protected void FireOnAvatarLoadedEvent(Texture2D texture, string id)
    {
        if (OnAvatarLoaded != null)
        {
            LoadedAvatarData data = new LoadedAvatarData
            {
                Texture = texture,
                Id = id
            };
            OnAvatarLoaded.Invoke(data);
        }
    }
}

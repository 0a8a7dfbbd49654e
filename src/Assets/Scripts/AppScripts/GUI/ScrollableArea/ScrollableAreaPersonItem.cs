/*
 * A pooled scroll item that shows several people side by side, with the avatar, placeholder,
 * border and text arrays indexed by each person's position in the data list. Refresh places the
 * item, stores the list, updates each slot and requests the avatars. The avatar loader is found
 * once by scene search, and loaded textures arrive through OnAvatarLoaded, where they are matched
 * to slots by person Id. A person without a picture URL gets a sprite placeholder.
 */
using System.Collections.Generic;
using UnityEngine;

namespace SocialArea
{
    public class ScrollableAreaPersonItem : ScrollableAreaPoolItem
    {
        [SerializeField]
        protected tk2dBaseSprite[] _avatarDummy;

        [SerializeField]
        protected MeshRenderer[] _realAvatar;

        [SerializeField]
        protected bool _refreshBorder = true;

        [SerializeField]
        private tk2dBaseSprite[] _border;

        protected AbstractAvatarLoader _avatarLoader;

        protected List<PersonDispalyData> _data;

        protected void FindAvatarLoader()
        {
            if(_avatarLoader == null)
            {
                // The scene search runs only until a loader is found; after that it is cached in
                // _avatarLoader.
                _avatarLoader = FindObjectOfType<AbstractAvatarLoader>();
            }
        }

        public override void Refresh(ScrollableAreaPoolItemData data)
        {
            base.Refresh(data);
            FindAvatarLoader();
            // Data must be a List of PersonDispalyData; anything else leaves the item moved but
            // its slots unchanged. Each array needs at least as many entries as the list has
            // people.
            List<PersonDispalyData> displayData = data.Data as List<PersonDispalyData>;
            if (displayData != null)
            {
                _data = displayData;
                for (int i = 0; i < _data.Count; i++)
                {
                    RefreshTexts(displayData[i], i);
                    RefreshBorder(displayData[i], i);
                }

                LoadAvatar();
            }
        }

        protected virtual void RefreshTexts(PersonDispalyData data, int index)
        {
        }

        protected virtual void RefreshBorder(PersonDispalyData data, int index)
        {
            if (_refreshBorder)
            {
                if (data.IsPlayer)
                {
                    // Border sprite names: the player gets "border_user" and everyone else
                    // "border_friend".
                    _border[index].SetSprite("border_user");
                }
                else
                {
                    _border[index].SetSprite("border_friend");
                }
            }
        }

        protected virtual void OnEnable()
        {
            FindAvatarLoader();
            // OnEnable can run before Refresh, so the loader is looked up here before subscribing.
            _avatarLoader.OnAvatarLoaded += OnAvatarLoaded;
        }

        protected virtual void OnDisable()
        {
            _avatarLoader.OnAvatarLoaded -= OnAvatarLoaded;
        }

        protected virtual void OnAvatarLoaded(LoadedAvatarData obj)
        {
            if (_data != null && obj != null)
            {
                for (int i = 0; i < _data.Count; i++)
                {
                    // Every slot whose person has the loaded Id gets the texture, and its
                    // placeholder is hidden.
                    if (_data[i] != null && _data[i].Id == obj.Id)
                    {
                        _avatarDummy[i].gameObject.SetActive(false);
                        _realAvatar[i].enabled = true;
                        _realAvatar[i].material.mainTexture = obj.Texture;
                    }
                }
            }
        }

        protected void LoadAvatar()
        {
            for (int i = 0; i < _data.Count; i++)
            {
                if (!string.IsNullOrEmpty(_data[i].PictureUrl))
                {
                    LoadAvatarData loadAvatarData = new LoadAvatarData(_data[i], true);
                    // An avatar that is not cached shows the placeholder and hides the real avatar
                    // until OnAvatarLoaded supplies the texture.
                    if (!_avatarLoader.IsAvatarCached(loadAvatarData))
                    {
                        _realAvatar[i].enabled = false;
                        _avatarDummy[i].gameObject.SetActive(true);
                    }
                    else
                    {
                        _avatarDummy[i].gameObject.SetActive(false);
                    }

                    _avatarLoader.LoadAvatar(loadAvatarData);
                }
                else
                {
                    // With no picture URL the placeholder shows the person's SpriteName, and no
                    // load is requested.
                    _avatarDummy[i].gameObject.SetActive(true);
                    _realAvatar[i].enabled = false;
                    _avatarDummy[i].SetSprite(_data[i].SpriteName);
                }
            }
        }
    }
}

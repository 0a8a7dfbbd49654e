/*
 * Base for windows that show which friend helped on a season. It looks up the helper id, then
 * shows either the mermaid default avatar or a friend's name and loaded avatar, and it starts a
 * battle from its play button. Avatar results arrive through the loader's OnAvatarLoaded event,
 * which is subscribed only while the window is enabled.
 */
using UnityEngine;
using System.Collections.Generic;

public class BaseFriendHelpWindow : BaseInfoWindow
{
	public TextMeshController FriendName;
	public tk2dSprite DefaultAvatar;
	public GameObject PersonAvatar;
	public tk2dUIItem ButtonPlay;

	protected AvatarLoader _loader;
	protected string _friendId;

	/// <summary>
	/// Returns true whenever the season has a helper id, even if no friend in the progress list
	/// matches it; in that case no avatar or name is loaded.
	/// </summary>
	protected bool GetHelperFriend(int season)
	{
		string friendHelper = ViralController.GetFirendHelper(season);
		Debug.Log(friendHelper);
		if (!string.IsNullOrEmpty(friendHelper))
		{
			if (friendHelper == "mermaid")
			{
				LoadMermaidAvatar();
			}
			else
			{
				SocialWorker socialWorker = AppController.GetInstance().SocialWorker;
				List<FriendProgress> friendProgress = socialWorker.GetFriendsProgress();
				foreach(var item in friendProgress)
				{
					if (item.profile.Uid == friendHelper)
					{
						LoadPersonAvatar(item.profile);
						break;
					}
				}
			}

			return true;
		}

		return false;
	}	

	protected void LoadMermaidAvatar()
	{
		DefaultAvatar.SetSprite("avatarMermaid1");
		PersonAvatar.SetActive(false);

		FriendName.Text = LangManager.GetText(LangElement.FriendHelperDefaultName);
		FriendName.ChangeFont(LangManager.GetCurrentFont());
		FriendName.Commit();
	}

	protected void LoadPersonAvatar(SocialProfile profile)
	{
		FindAvatarLoader();
		// _friendId is set before the load request so that OnAvatarLoaded accepts only this
		// friend's texture.
		_friendId = profile.Uid;
		_loader.LoadAvatar(new LoadAvatarData(profile,true));
		FriendName.ChangeFont(LangManager.GetCurrentFont());
		FriendName.Text = profile.FirstName;
		FriendName.Commit();
	}

	protected void FindAvatarLoader()
	{
		if(_loader  == null)
		{
			_loader = AppController.GetInstance().AvatarLoader;
		}
	}

	protected override void OnEnable()
	{
		base.OnEnable();

		FindAvatarLoader();
		_loader.OnAvatarLoaded 	+= OnAvatarLoaded;
		ButtonPlay.OnClickUIItem+= OnPlayButtonPressed;
	}

	protected override void OnDisable()
	{
		base.OnDisable();

		FindAvatarLoader();
		_loader.OnAvatarLoaded 	-= OnAvatarLoaded;
		ButtonPlay.OnClickUIItem-= OnPlayButtonPressed;
	}

	private void OnAvatarLoaded(LoadedAvatarData data)
	{
		// Results for other ids, or results without a texture, are ignored, and the default avatar
		// stays visible.
		if (data.Texture != null && data.Id == _friendId)
		{
			DefaultAvatar.gameObject.SetActive(false);
			PersonAvatar.SetActive(true);
			PersonAvatar.GetComponent<Renderer>().material.mainTexture = data.Texture;
		}
	}

	protected virtual void OnPlayButtonPressed(tk2dUIItem obj)
	{
		AppController.GetInstance().StartBattle();
		OnWindowClose();
	}
}

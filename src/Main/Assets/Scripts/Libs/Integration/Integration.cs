/*
 * Exposes static social-network operations over a single adapter component attached to the
 * singleton's GameObject. Login and Logout select the adapter for a network type from the
 * configured Apps list, replacing an adapter of another class, and then delegate to it. Every
 * other call delegates only when an adapter exists. Without one, it returns a Code 0 not-logged-in
 * response, an empty LoginResponse, or null. Awake must run before any call, and Init before any
 * failure response is built.
 */
using System;
using IntegrationData.HttpUtils;
using UnityEngine;



public class Integration : MonoBehaviour {
	/// <summary>
	/// Set in Awake; every static method dereferences it.
	/// </summary>
	private static Integration _instance;

	private BaseSocialAdapter adapter;

	/// <summary>
	/// One shared instance handed to every not-logged-in callback; it stays null until Init runs.
	/// </summary>
	private static BaseResponse defaultNoLoginedResponse;

    /// <summary>
    /// Only the first entry whose Type matches is used by AddAdapter.
    /// </summary>
    public SocialNetworkAppData[] Apps;

	private void Awake()
	{
		_instance = this;
	}

	public static void Init()
	{
		defaultNoLoginedResponse = new BaseResponse();
		defaultNoLoginedResponse.Code = 0;
		defaultNoLoginedResponse.Text = "cannot do this because user are not logged in";
	}

	/// <summary>
	/// Uses the first Apps entry of the given type. It keeps the current adapter if it already has
	/// the matching class, and otherwise destroys it and adds the right component. Then it
	/// initialises that adapter with the entry's data. With no matching entry, the adapter is left
	/// unchanged.
	/// </summary>
	private static void AddAdapter(SocialNetworkType type)
	{
		foreach (SocialNetworkAppData app in _instance.Apps)
		{
			if (type != app.Type)
			{
				continue;
			}
			switch (type)
			{
			case SocialNetworkType.Facebook:
				if (_instance.adapter == null || !(_instance.adapter is FacebookMobileAdapter))
				{
					if (_instance.adapter != null)
					{
						UnityEngine.Object.Destroy(_instance.adapter);
					}
					_instance.adapter = _instance.gameObject.AddComponent<FacebookMobileAdapter>();
				}
				break;
			case SocialNetworkType.VK:
				if (_instance.adapter == null || !(_instance.adapter is VKMobileAdapter))
				{
					if (_instance.adapter != null)
					{
						UnityEngine.Object.Destroy(_instance.adapter);
					}
					_instance.adapter = _instance.gameObject.AddComponent<VKMobileAdapter>();
				}
				break;
			case SocialNetworkType.OK:
				if (_instance.adapter == null || !(_instance.adapter is OKMobileAdapter))
				{
					if (_instance.adapter != null)
					{
						UnityEngine.Object.Destroy(_instance.adapter);
					}
					_instance.adapter = _instance.gameObject.AddComponent<OKMobileAdapter>();
				}
				break;
			}
			_instance.adapter.Init(app, 60f);
			break;
		}
	}

	/// <summary>
	/// The "Unknown Social Network" reply with Code 0 appears only when no adapter exists after
	/// AddAdapter.
	/// </summary>
	public static void Login(LoginOptions options, Action<LoginResponse> callback)
	{
		AddAdapter(options.SocialNetwork);
		if (!CheckAdapter())
		{
			LoginResponse loginResponse = new LoginResponse();
			loginResponse.Code = 0;
			loginResponse.Text = "Unknown Social Network";
			callback(loginResponse);
		}
		else
		{
			_instance.adapter.Login(callback);
		}
	}

	/// <summary>
	/// Creates an adapter only if none exists. After logout the component is destroyed, and
	/// CheckAdapter then reports none. When no adapter can be made, callback is never invoked.
	/// </summary>
	public static void Logout(Action<BaseResponse> callback, SocialNetworkType type)
	{
		if (!CheckAdapter())
		{
			AddAdapter(type);
		}
		if (CheckAdapter())
		{
			_instance.adapter.Logout(delegate(BaseResponse result)
			{
				UnityEngine.Object.Destroy(_instance.adapter);
				callback(result);
			});
		}
	}

	public static bool IsLogined()
	{
		if (!CheckAdapter())
		{
			return false;
		}
		return _instance.adapter.IsLogined;
	}

	/// <summary>
	/// Failure passes the shared defaultNoLoginedResponse object, not a copy.
	/// </summary>
	public static void WallPost(PostWallData post, Action<BaseResponse> callback)
	{
		if (!CheckAdapter())
		{
			callback(defaultNoLoginedResponse);
		}
		else
		{
			_instance.adapter.PostWall(post, callback);
		}
	}

	public static void InviteFriends(InviteData invite, Action<BaseResponse> callback)
	{
		if (!CheckAdapter())
		{
			callback(defaultNoLoginedResponse);
		}
		else
		{
			_instance.adapter.Invite(invite, callback);
		}
	}

	public static void AppRequest(InviteData invite, Action<BaseResponse> callback)
	{
		if (!CheckAdapter())
		{
			callback(defaultNoLoginedResponse);
		}
		else
		{
			_instance.adapter.AppRequset(invite, callback);
		}
	}

	/// <summary>
	/// Copies the shared failure Code and Text into a new ProfileResponse, because the callback
	/// expects that type.
	/// </summary>
	public static void GetUserProfile(GetProfileOptions options, Action<ProfileResponse> callback)
	{
		if (!CheckAdapter())
		{
			ProfileResponse profileResponse = new ProfileResponse();
			profileResponse.Code = defaultNoLoginedResponse.Code;
			profileResponse.Text = defaultNoLoginedResponse.Text;
			callback(profileResponse);
		}
		else
		{
			_instance.adapter.GetUserProfile(options, callback);
		}
	}

	public static void GetFriends(GetFriendsOptions options, Action<FriendsListResponse> callback)
	{
		if (!CheckAdapter())
		{
			FriendsListResponse friendsListResponse = new FriendsListResponse();
			friendsListResponse.Code = defaultNoLoginedResponse.Code;
			friendsListResponse.Text = defaultNoLoginedResponse.Text;
			callback(friendsListResponse);
		}
		else
		{
			_instance.adapter.GetFriends(options, callback);
		}
	}

	public static void CheckToken(string accessToken, string userId, Action<BaseResponse> callback)
	{
		if (!CheckAdapter())
		{
			callback(defaultNoLoginedResponse);
		}
		else
		{
			_instance.adapter.CheckToken(accessToken, userId, callback);
		}
	}

	/// <summary>
	/// Returns an empty LoginResponse rather than null when there is no adapter.
	/// </summary>
	public static LoginResponse GetAuthData()
	{
		if (!CheckAdapter())
		{
			return new LoginResponse();
		}
		return _instance.adapter.GetAuthData();
	}

	/// <summary>
	/// Unity's overloaded == on components also treats an adapter destroyed by Logout as missing.
	/// </summary>
	private static bool CheckAdapter()
	{
		if (_instance.adapter == null)
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// A synchronous read; CrossPromo's event JSON skips the user fields when this returns null.
	/// </summary>
	public static SocialProfile GetUserProfile()
	{
		if (!CheckAdapter())
		{
			return null;
		}
		return _instance.adapter.GetUserProfile();
	}

	public static void ClearLoginData()
	{
		if (_instance.adapter != null)
		{
			_instance.adapter.ClearLoginData();
		}
	}

    /// <summary>
    /// Returns the adapter only when it is a VKMobileAdapter; otherwise it returns null.
    /// </summary>
    public static VKMobileAdapter GetVkModileAdapter()
    {
        if (!CheckAdapter())
        {
            return null;
        }
        if (_instance.adapter is VKMobileAdapter)
        {
            return _instance.adapter as VKMobileAdapter;
        }
        return null;
    }
}
/// <summary>
/// Names the network whose adapter Login selects.
/// </summary>
public class LoginOptions
{
	public SocialNetworkType SocialNetwork;
}
/// <summary>
/// Per-network app settings; [Serializable] lets the Apps array be filled in the Unity inspector.
/// </summary>
[Serializable]
public class SocialNetworkAppData
{
	public SocialNetworkType Type;

	public string AppId;

	public string AppKey;

	public string PublicKey;

	public string LoginPermissions;
}

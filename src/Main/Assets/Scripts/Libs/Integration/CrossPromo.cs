/*
 * Fetches cross-promotion banners from a server, keeps only those of one format not yet shown
 * today, picks one at random by weight, and loads its image from a disk cache or by download into
 * a hidden tk2d sprite. ShowCachedBanner later moves that sprite into a popup window. When the
 * window reports a close or click, BannerClick discards the sprite and preloads the next banner.
 * The IDs of banners shown today are stored in PlayerPrefs together with the date, so a banner is
 * not picked again on the same day. All steps share the cachedBanner, cachedClientInfo,
 * cachedSprite and isPreloading fields, so only one preload runs at a time.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class CrossPromo : MonoBehaviour
{
	private const int clientId = 130;

	public const string promoUrl = "http://crosspromo.example/v1";

	private const string bannerCode = "mobile-popup-portrait-960";

	/// <summary>
	/// Set in Start, so Instance is null until this component has started.
	/// </summary>
	private static CrossPromo _instance;

	public const string CROSSPROMO_VERSION = "U.1.0";

	public const string TAG = "CrossPromo";

	private const bool _isDebug = false;

	private JsonObject.JSON cachedBanner;

	private JsonObject.JSON cachedClientInfo;

	private tk2dSprite cachedSprite;

	/// <summary>
	/// Blocks overlapping preloads; cleared by CleanCache or when TryLoadBanner finishes
	/// successfully.
	/// </summary>
	private bool isPreloading;

	/// <summary>
	/// Once set, PreloadNext refuses every request; nothing shown here clears it again.
	/// </summary>
	private bool isNoMoreToday;

	private List<int> _showedBannersToday = new List<int>();

	/// <summary>
	/// Date text in the short "d" format of the current culture, compared as a string with today's.
	/// </summary>
	private string _crosspromoLastDay;

	public static CrossPromo Instance => _instance;

	/// <summary>
	/// Prefs load before the first preload so FilterBanners already sees today's shown IDs.
	/// </summary>
	private void Start()
	{
		_instance = this;
		UnityEngine.Object.DontDestroyOnLoad(base.gameObject);
		LoadPrefs();
		CheckOldCachedFiles();
		StartCoroutine(PreloadWithDelay());
	}

	private IEnumerator PreloadWithDelay()
	{
		yield return new WaitForSeconds(1f);
		PreloadNext();
	}

	/// <summary>
	/// Returns false and starts a preload when nothing is cached. Otherwise it reparents the hidden
	/// sprite into the window and makes it visible. Banner and sprite stay cached until the window
	/// callback runs BannerClick.
	/// </summary>
	public bool ShowCachedBanner(Action<bool, string> callback)
	{
		if (cachedSprite == null || cachedBanner == null)
		{
			DebugLog("[CrossPromo]: No cached banners, preload it instead show");
			PreloadNext();
			return false;
		}
		CrossPromoWindow crossPromoWindow = AppController.GetInstance().WindowsController.ShowWindow(WindowType.CrossPromo) as CrossPromoWindow;
		cachedSprite.transform.localScale = new Vector2(90f, 90f);
		cachedSprite.transform.parent = crossPromoWindow.transform;
		cachedSprite.transform.localPosition = new Vector3(0f, 0f, 0f);
		cachedSprite.GetComponent<MeshRenderer>().enabled = true;
		crossPromoWindow.GooglePlayURL = cachedBanner.ToString("Url");
		crossPromoWindow.AppStoreURL = cachedBanner.ToString("Url");
		crossPromoWindow.CustomSchemeUrl = cachedBanner.ToString("CustomSchemeUrl");
		crossPromoWindow.SetPromoPicture(cachedSprite.Collection);
		// The callback reads cachedBanner before BannerClick runs, because BannerClick's
		// CleanCache nulls that field.
		crossPromoWindow.SetCallback(delegate(bool isClicked)
		{
			callback?.Invoke(isClicked, cachedBanner.ToString("ProjectSlug"));
			BannerClick(isClicked);
		});
		// Recorded and saved right away so a preload started later skips this banner for the rest
		// of the day.
		_showedBannersToday.Add(cachedBanner.ToInt("ID"));
		SavePrefs();
		if (cachedBanner.ToBoolean("StatsSendShow"))
		{
			SendShowEvent();
		}
		return true;
	}

	/// <summary>
	/// Returns true only when a new preload coroutine was started; any previously cached sprite is
	/// destroyed first.
	/// </summary>
	public bool PreloadNext()
	{
		if (isNoMoreToday)
		{
			return false;
		}
		if (isPreloading)
		{
			DebugLog("[CrossPromo Error]: currently loading banners");
			return false;
		}
		CleanCache();
		isPreloading = true;
		StartCoroutine(StartPreloading());
		return true;
	}

	private IEnumerator StartPreloading()
	{
		// With no profile the query carries only clientId, acceptedFormats and targetLocale;
		// targeting parameters are appended only when a profile exists.
		string url = promoUrl + "?clientId=" + clientId + "&acceptedFormats=" + bannerCode + "&targetLocale=" + LangManager.GetCurrentLanguageISO();
		SocialProfile currentSocialProfile = AppController.GetInstance().SocialWorker.GetCurrentSocialProfile();
		if (currentSocialProfile != null)
		{
			url = url + "&targetAge=" + currentSocialProfile.Age;
			string gender = "z";
			// Sex 2 maps to "m", 1 to "f", any other value stays "z".
			switch (currentSocialProfile.Sex)
			{
			case 2:
				gender = "m";
				break;
			case 1:
				gender = "f";
				break;
			}
			url = url + "&targetGender=" + gender;
		}
		WWW request = new WWW(url);
		yield return request;
		// On a network error CleanCache clears isPreloading so a later call can retry;
		// isNoMoreToday stays false.
		if (request.error != null)
		{
			DebugLog("[CrossPromo Error]: URL Loading error: " + url);
			DebugLog("Error: " + request.error);
			CleanCache();
			yield break;
		}
		List<JsonObject.JSON> banners = new List<JsonObject.JSON>();
		JsonObject.JSON json = new JsonObject.JSON();
		// If parsing fails, banners stays empty and control reaches the no-more-today branch
		// below.
		bool jsonValid = false;
		try
		{
			json = new JsonObject.JSON(request.text);
			jsonValid = true;
		}
		catch (Exception exc)
		{
			Debug.LogException(exc);
		}
		if (jsonValid)
		{
			JsonObject.JSON[] rawBanners = json.ToArray<JsonObject.JSON>("Banners");
			banners = FilterBanners(rawBanners);
			cachedClientInfo = json.ToJSON("ClientInfo");
			// Each pass tries one weighted pick. A failed load leaves cachedSprite null, and
			// CleanCache then keeps cachedBanner, so the failed pick can be removed. The loop ends
			// with either a loaded sprite or an empty list.
			while (cachedSprite == null && banners.Count != 0)
			{
				cachedBanner = ChooseBanner(banners);
				yield return StartCoroutine(TryLoadBanner(null));
				if (cachedSprite == null)
				{
					banners.Remove(cachedBanner);
				}
			}
		}
		if (banners.Count == 0)
		{
			DebugLog("[CrossPromo]: No more crosspromo today");
			isNoMoreToday = true;
			CleanCache();
		}
	}

	/// <summary>
	/// The image URL is "http:" + CDNBaseUrl + path. The cache file name is the path with '/'
	/// turned into '-', so "img/a.jpg" becomes crosspromo/img-a.jpg. The disk copy is tried first;
	/// if it is missing or does not decode, the image is downloaded and saved. The callback
	/// receives the banner on success, and StartPreloading passes null.
	/// </summary>
	private IEnumerator TryLoadBanner(Action<JsonObject.JSON> AfterLoadCallback)
	{
		string cdnPath = cachedClientInfo.ToString("CDNBaseUrl");
		string bannerPath = cachedBanner.ToJSON("DisplayInfo").ToString("path");
		string bannerUrl = "http:" + cdnPath + bannerPath;
		bannerPath = bannerPath.Replace('/', '-');
		string bannerFullPath = Application.persistentDataPath + "/crosspromo/" + bannerPath;
		Texture2D tmptex = null;
		if (!Directory.Exists(Application.persistentDataPath + "/crosspromo"))
		{
			Directory.CreateDirectory(Application.persistentDataPath + "/crosspromo");
		}
		bool fileReaded = false;
		if (File.Exists(bannerFullPath))
		{
			try
			{
				byte[] buffer;
				using (FileStream file = new FileStream(bannerFullPath, FileMode.Open))
				{
					buffer = new byte[file.Length];
					file.Read(buffer, 0, (int)file.Length);
				}
				tmptex = new Texture2D(cachedBanner.ToJSON("Format").ToInt("Width"), cachedBanner.ToJSON("Format").ToInt("Height"), TextureFormat.RGB24, false);
				// LoadImage returns false for bytes that are not a decodable image, which sends
				// control to the download path.
				fileReaded = tmptex.LoadImage(buffer);
			}
			catch (Exception exc)
			{
				Debug.LogException(exc);
			}
		}
		if (!fileReaded)
		{
			WWW request = new WWW(bannerUrl);
			yield return request;
			if (request.error != null)
			{
				CleanCache();
				DebugLog("[CrossPromo Error]: Error loading crosspromo image");
				yield break;
			}
			// The disk copy is always re-encoded as a JPEG at quality 85, whatever format was
			// downloaded.
			byte[] jpg = request.texture.EncodeToJPG(85);
			try
			{
				using (FileStream file2 = new FileStream(bannerFullPath, FileMode.Create))
				{
					file2.Write(jpg, 0, jpg.Length);
				}
			}
			catch (Exception exc)
			{
				Debug.LogException(exc);
			}
			tmptex = request.texture;
		}
		DebugLog("[CrossPromo]: Preloading complete");
		// The pivot is the texture centre using integer division, so a 961-pixel-wide image pivots
		// at 480. The sprite stays hidden and survives scene loads until it is shown or destroyed.
		cachedSprite = tk2dSprite.CreateFromTexture(tmptex, new tk2dSpriteCollectionSize(), new Rect(0f, 0f, tmptex.width, tmptex.height), new Vector2(tmptex.width / 2, tmptex.height / 2)).GetComponent<tk2dSprite>();
		cachedSprite.GetComponent<MeshRenderer>().enabled = false;
		UnityEngine.Object.DontDestroyOnLoad(cachedSprite.gameObject);
		UnityEngine.Object.DontDestroyOnLoad(cachedSprite.Collection.gameObject);
		isPreloading = false;
		AfterLoadCallback?.Invoke(cachedBanner);
	}

	/// <summary>
	/// Deletes cached images last accessed more than 30 days ago; any IO error is logged and
	/// startup continues.
	/// </summary>
	private void CheckOldCachedFiles()
	{
		if (string.IsNullOrEmpty(Application.persistentDataPath))
		{
			return;
		}
		string cacheFolder = Application.persistentDataPath + "/crosspromo/";
		try
		{
			if (!Directory.Exists(cacheFolder))
			{
				Directory.CreateDirectory(cacheFolder);
			}
			string[] files = Directory.GetFiles(cacheFolder);
			for (int i = 0; i < files.Length; i++)
			{
				FileInfo fileInfo = new FileInfo(files[i]);
				if ((DateTime.Now - fileInfo.LastAccessTime).TotalDays > 30.0)
				{
					File.Delete(files[i]);
				}
			}
		}
		catch (Exception exception)
		{
			Debug.LogException(exception);
		}
	}

	/// <summary>
	/// cachedBanner is cleared only together with an existing sprite; isPreloading is cleared in
	/// every case.
	/// </summary>
	private void CleanCache()
	{
		if (cachedSprite != null)
		{
			UnityEngine.Object.Destroy(cachedSprite.Collection.gameObject);
			UnityEngine.Object.Destroy(cachedSprite.gameObject);
			cachedSprite = null;
			cachedBanner = null;
		}
		isPreloading = false;
	}

	/// <summary>
	/// A click event is sent only for a click, but in both cases the shown banner is discarded and
	/// the next one is preloaded.
	/// </summary>
	private void BannerClick(bool isClicked)
	{
		if (isClicked)
		{
			SendClickEvent();
		}
		CleanCache();
		PreloadNext();
	}

	/// <summary>
	/// Weighted pick: with weights 1 and 3 the total is 4, and a roll of 2.5 gives 1.5 after the
	/// first weight and -1.5 after the second, so the second banner wins. If every weight is 0, the
	/// first banner wins. The final return covers float rounding.
	/// </summary>
	private JsonObject.JSON ChooseBanner(List<JsonObject.JSON> banners)
	{
		float[] weights = new float[banners.Count];
		float totalWeight = 0f;
		for (int i = 0; i < banners.Count; i++)
		{
			weights[i] = banners[i].ToFloat("Weight");
			totalWeight += weights[i];
		}
		float randomWeight = UnityEngine.Random.Range(0f, totalWeight);
		for (int j = 0; j < weights.Length; j++)
		{
			randomWeight -= weights[j];
			if (randomWeight <= 0f)
			{
				return banners[j];
			}
		}
		return banners[banners.Count - 1];
	}

	/// <summary>
	/// Keeps banners whose Format.Code equals bannerCode and whose ID is not in today's shown list.
	/// </summary>
	private List<JsonObject.JSON> FilterBanners(JsonObject.JSON[] banners)
	{
		List<JsonObject.JSON> list = new List<JsonObject.JSON>();
		for (int i = 0; i < banners.Length; i++)
		{
			if (banners[i].ToJSON("Format").ToString("Code") == bannerCode && !_showedBannersToday.Contains(banners[i].ToInt("ID")))
			{
				list.Add(banners[i]);
			}
		}
		return list;
	}

	/// <summary>
	/// Reads cachedClientInfo and cachedBanner, so it must run while a banner is cached. The user
	/// fields are added only when a profile exists, and gender only for Sex 0, 1 or 2.
	/// </summary>
	private string GetEventJson(string event_name)
	{
		Dictionary<string, object> dictionary = new Dictionary<string, object>();
		dictionary.Add("app", "crosspromo");
		dictionary.Add("client_ads_version", CROSSPROMO_VERSION);
		dictionary.Add("event", event_name);
		dictionary.Add("client_space_id", cachedClientInfo.ToString("Id"));
		dictionary.Add("client_project", cachedClientInfo.ToString("ProjectSlug"));
		dictionary.Add("client_project_id", cachedClientInfo.ToString("ProjectId"));
		dictionary.Add("client_platform", cachedClientInfo.ToString("PlatformCode"));
		dictionary.Add("space_type", cachedClientInfo.ToString("SpaceTypeCode"));
		dictionary.Add("campaign_id", cachedClientInfo.ToString("CampaignId"));
		dictionary.Add("campaign", cachedClientInfo.ToString("CampaignSlug"));
		dictionary.Add("ad_project", cachedBanner.ToString("ProjectSlug"));
		dictionary.Add("ad_project_id", cachedBanner.ToString("ProjectId"));
		dictionary.Add("ad_platform", cachedBanner.ToString("ApplicationPlatform"));
		dictionary.Add("banner_id", cachedBanner.ToString("ID"));
		dictionary.Add("format_code", cachedBanner.ToJSON("Format").ToString("Code"));
		SocialProfile userProfile = Integration.GetUserProfile();
		if (userProfile != null)
		{
			dictionary.Add("user_country_app", userProfile.Country);
			dictionary.Add("user_city_app", userProfile.City);
			dictionary.Add("user_age_app", userProfile.Age);
			switch (userProfile.Sex)
			{
			case 0:
				dictionary.Add("user_gender_app", "z");
				break;
			case 1:
				dictionary.Add("user_gender_app", "f");
				break;
			case 2:
				dictionary.Add("user_gender_app", "m");
				break;
			}
		}
		return new JsonObject.JSON
		{
			fields = dictionary
		}.serialized;
	}

	private void SendClickEvent()
	{
		SendEvent(GetEventJson("click"));
	}

	private void SendShowEvent()
	{
		SendEvent(GetEventJson("show"));
	}

	private void SendEvent(string jsonString)
	{
		EventTracker.Instance.Send(jsonString);
	}

	/// <summary>
	/// With no stored date, the default is today, so the stored list (empty by default) is read. On
	/// a different day the list is emptied in memory only, and prefs keep the old list until
	/// SavePrefs overwrites it.
	/// </summary>
	private void LoadPrefs()
	{
		_crosspromoLastDay = PlayerPrefs.GetString("CrossPromoLastDay", DateTime.Today.ToString("d"));
		if (_crosspromoLastDay == DateTime.Today.ToString("d"))
		{
			string savedList = PlayerPrefs.GetString("ShowedBannersToday", "{\"list\": []}");
			JsonObject.JSON json = new JsonObject.JSON(savedList);
			_showedBannersToday = new List<int>(json.ToArray<int>("list"));
			DebugLog("[CrossPromo]: Loaded banners today: " + json.serialized);
		}
		else
		{
			_showedBannersToday = new List<int>();
			DebugLog("[CrossPromo]: Refresh days");
		}
	}

	/// <summary>
	/// Stamps today's date and writes the list as {"list":[...]}, the shape LoadPrefs parses.
	/// </summary>
	private void SavePrefs()
	{
		PlayerPrefs.SetString("CrossPromoLastDay", DateTime.Today.ToString("d"));
		Dictionary<string, object> dictionary = new Dictionary<string, object>();
		dictionary.Add("list", _showedBannersToday);
		JsonObject.JSON json = new JsonObject.JSON();
		json.fields = dictionary;
		PlayerPrefs.SetString("ShowedBannersToday", json.serialized);
	}

	/// <summary>
	/// Writes the same empty-list shape that LoadPrefs uses as its default.
	/// </summary>
	private void ResetPrefs()
	{
		PlayerPrefs.SetString("CrossPromoLastDay", DateTime.Today.ToString("d"));
		PlayerPrefs.SetString("ShowedBannersToday", "{\"list\": []}");
	}

	private void DebugLog(object msg)
	{
	}
}

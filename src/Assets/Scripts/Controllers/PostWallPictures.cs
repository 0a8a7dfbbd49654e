/*
 * Picks the image for a social wall post. For VK it returns fixed photo attachment ids, and the
 * seafriend ids come from a text resource loaded by Init. For other networks it fills URL patterns
 * with a language folder, "ru" when the current language is RU and "en" otherwise. Init must run
 * before the seafriend lookups for VK, or they fall back to the dummy photo.
 */
using UnityEngine;
using System.Collections.Generic;
using System;


public class PostWallPictures {

	private const string SEAFRIEND_PATTERN_FB = 
		"http://media.example/storage/social/{0}/{1}.jpg";

	// + lang + seafriend id


	private const string LEVEL_COMPETE_PATTERN_FB =
		"http://media.example/storage/social/{0}/level.jpg";
	//+ lang
	
	private const string CHAMPION_PATTERN_FB =
		"http://media.example/storage/social/{0}/champion.jpg";
	// + lang
	
	private const string CHEST_PATTERN_FB =
		"http://media.example/storage/social/{0}/chest.jpg";
	
	private const string CRISTMAS_SALE_PATTERN =
		"http://media.example/storage/social/{0}/newyearaction_2.jpg";
		//+ lang

	private const string MARCH_PATTERN =
		"http://media.example/game/storage/social/{0}/mermaid_comb.png?v=1";

	private const string LILY_PATTERN =
		"http://media.example/storage/social/{0}/turtleLily.jpg";


	public const string OFFER_SHARE =
		"https://mobile-media.example/post/offer_share.png";


	private const string LEVEL_COMPLETE_VK =
		"photo-71036477_328664191";
	
	private const string CHAMPION_VK =
		"photo-71036477_328664193";
	
	private const string CHEST_VK =
		"photo-71036477_328664190";
	
	private const string CRISTMAS_SALE_VK =
		"photo-71036477_391691336";

	private const string MARCH_VK =
		"photo-71036477_406557548";

	private const string LILY_VK =
		"photo-71036477_416078387";

	public const string VK_SEAFRIEND_DUMMY =
		"photo-71036477_328664170";

	public const string OK_COMMON_SHARE =
		"https://mobile-media.example/post/offer_share.png";



	private const string VK_POST_PATH = "vk_post_wall";

	/// <summary>
	/// This map stays null until Init runs, and GetVkSeafriend checks for that before any lookup.
	/// </summary>
	private static Dictionary<string, string> SeafriendsVk;

	/// <summary>
	/// Builds the seafriend map again on every call, replacing any earlier map.
	/// </summary>
	public static void Init()
	{
		SeafriendsVk = new Dictionary<string, string>();
		string vkPosts = Resources.Load<TextAsset>(VK_POST_PATH).text;
		// Each non-empty line of the resource is read as "id;photo".
		string[] seafriends = vkPosts.Split(new []{'\n'}, StringSplitOptions.RemoveEmptyEntries);
		for(int i = 0; i < seafriends.Length; ++i)
		{
			string[] fields = seafriends[i].Split(new []{';'}, StringSplitOptions.RemoveEmptyEntries);
			// A line with fewer than two non-empty fields is skipped. A repeated id makes
			// Dictionary.Add throw and stops the loading.
			if(fields.Length > 1){
				SeafriendsVk.Add(fields[0], fields[1]);
			}
		}
	}

	/// <summary>
	/// The season and level are turned into a seafriend id, and the network type then chooses
	/// between a VK attachment and a language-specific URL.
	/// </summary>
	public static string GetSeafriendPicture(int season, int level, SocialNetworkType type)
	{
		string seafriendId = SeafriendType.GetSeafriendId(season, level);
		if(type == SocialNetworkType.VK){
			return GetVkSeafriend(seafriendId);
		}
		return GetDefaultSeafriend(seafriendId);
	}

	/// <summary>
	/// VK gets a fixed attachment. Every other network gets the pattern with "ru" or "en".
	/// </summary>
	public static string GetCristmasSalePicture(SocialNetworkType type)
	{
		if(type == SocialNetworkType.VK){
			return CRISTMAS_SALE_VK;
		}
		string lang = "en";

		if(LangManager.CurrentLanguage == LangType.RU){
			lang = "ru";
		}
		return string.Format(CRISTMAS_SALE_PATTERN, lang);
	}

	public static string GetLevelCompleteCommonPicture(SocialNetworkType type)
	{
		if(type == SocialNetworkType.VK){
			return LEVEL_COMPLETE_VK;
		}
		string lang = "en";

		if(LangManager.CurrentLanguage == LangType.RU){
			lang = "ru";
		}
		return string.Format(LEVEL_COMPETE_PATTERN_FB, lang);
	}

	public static string GetChampionPicture(SocialNetworkType type)
	{
		if(type == SocialNetworkType.VK){
			return CHAMPION_VK;
		}
		string lang = "en";

		if(LangManager.CurrentLanguage == LangType.RU){
			lang = "ru";
		}
		return string.Format(CHAMPION_PATTERN_FB, lang);
	}

	public static string GetChestPicture(SocialNetworkType type)
	{
		if(type == SocialNetworkType.VK){
			return CHEST_VK;
		}
		string lang = "en";
		
		if(LangManager.CurrentLanguage == LangType.RU){
			lang = "ru";
		}

		return string.Format(CHEST_PATTERN_FB, lang);
	}

	/// <summary>
	/// An id that is unknown, or looked up before Init has run, gives VK_SEAFRIEND_DUMMY.
	/// </summary>
	private static string GetVkSeafriend(string seafriendId)
	{
		if(SeafriendsVk != null && SeafriendsVk.ContainsKey(seafriendId))
		{
			return SeafriendsVk[seafriendId];
		}
		return VK_SEAFRIEND_DUMMY;
	}

	/// <summary>
	/// A null or empty seafriend id gives a fixed English image URL in place of the pattern.
	/// </summary>
	private static string GetDefaultSeafriend(string seafriendId)
	{
		if(!string.IsNullOrEmpty(seafriendId)){
			string lang = "en";
			
			if(LangManager.CurrentLanguage == LangType.RU){
				lang = "ru";
			}
			return string.Format(SEAFRIEND_PATTERN_FB, lang, seafriendId);
		}
		return "http://static.example/storage/social/en/A1.jpg";
	}

	/// <summary>
	/// Facebook always gets the English image, VK gets its attachment, and any other network
	/// follows the current language.
	/// </summary>
	public static string GetSpecialSeasonPicture(SocialNetworkType type)
	{
		if(type == SocialNetworkType.VK){
			return LILY_VK;
		}
		if(type == SocialNetworkType.Facebook){
			return string.Format(LILY_PATTERN, "en");
		}
		string lang = "en";
		
		if(LangManager.CurrentLanguage == LangType.RU){
			lang = "ru";
		}
		return string.Format(LILY_PATTERN, lang);
	}
}

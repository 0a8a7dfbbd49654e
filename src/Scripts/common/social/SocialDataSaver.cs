/*
 * Keeps one SocialDataContainer in memory, loaded by ReadData through PlayerPrefsSaver, and writes
 * the whole container back after each save method changes part of it. ReadData must run first,
 * since every other member dereferences the container.
 */
using UnityEngine;
using System.Collections.Generic;

public class SocialDataSaver {

	private SocialDataContainer _container;

	public SocialDataSaver() {

	}

	public void ReadData(SocialNetworkType type) {
		_container = PlayerPrefsSaver.ReadSocialDataContainer(type);
	}

	public void GetSocialData(out List<FriendProgress> fProgress, out List<SocialProfile> appFriends, out List<SocialProfile> invFriends) {
		// The lists are copies of the arrays, so adding or removing friends changes nothing until
		// SaveSocialData; the elements themselves are shared.
		fProgress = new List<FriendProgress>(_container.FriendsProgress);
		appFriends =new List<SocialProfile>(_container.AppFriends);
		invFriends = new List<SocialProfile>(_container.InvitableFriends);
	}

	public void SaveSocialData(List<FriendProgress> fProgress, List<SocialProfile> appFriends, List<SocialProfile> invFriends) {		
		_container.FriendsProgress = fProgress.ToArray();
		_container.AppFriends = appFriends.ToArray();
		_container.InvitableFriends = invFriends.ToArray();
		PlayerPrefsSaver.WriteSocialDataContainer(_container);
	}
	
	public void SaveFriendsScore(FriendsLevelScore score) {
		// Season and Level index the grid directly; values outside its dimensions throw
		// IndexOutOfRangeException and nothing is written.
		_container.FriendsScore[score.Season, score.Level] = score;
		PlayerPrefsSaver.WriteSocialDataContainer(_container);
	}

	/// <summary>
	/// Returns the live grid, so edits reach the container but are stored only by a later write.
	/// </summary>
	public FriendsLevelScore[,] GetFriendsScore() {
		return _container.FriendsScore;
	}

	public SocialProfile GetUserProfile() {
		if (_container.UserProfile == null) return null;
		if (string.IsNullOrEmpty(_container.UserProfile.Uid)) return null;
		_container.UserProfile.IsPlayer = true;
		return _container.UserProfile;
	}

	public void SaveUserProfile(SocialProfile profile) {
		_container.UserProfile = profile;
		PlayerPrefsSaver.WriteSocialDataContainer(_container);
	}

	public void Clear() {
		PlayerPrefsSaver.ClearSocialDataContainer();
		ReadData(SocialNetworkType.None);
	}
}

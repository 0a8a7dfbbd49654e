/*
 * Friends result holding the profiles kept after filtering; the list is set only on success.
 */
using System.Collections.Generic;

public class FriendsListResponse : BaseResponse {
    public List<SocialProfile> FriendsList;

    public FriendsListResponse() {
    }
}

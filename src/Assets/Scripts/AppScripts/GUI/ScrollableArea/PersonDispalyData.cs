namespace SocialArea
{
    public class PersonDispalyData
    {
        private const string DEFAULT_SPRITE_NAME = "avatarMermaid1";

        public string Id;
        public string Name;
        public string PictureUrl;
        public bool IsPlayer;
        public SocialNetworkType NetworkType;
        // the avatar shown when there is no picture to load
        public string SpriteName;

        public PersonDispalyData()
        {
            SpriteName = DEFAULT_SPRITE_NAME;
        }

        public PersonDispalyData(SocialProfile profile)
            : this()
        {
            Id = profile.Uid;
            Name = (profile.FirstName + " " + profile.LastName).Trim();
            PictureUrl = profile.PictureUrl;
            IsPlayer = profile.IsPlayer;
            NetworkType = profile.NetworkType;
        }

        // Makes a stand-in person (the mermaid) for the place index of a list with no friends.
        public virtual void MakeDummy(int index)
        {
            Id = "dummy_" + index;
            Name = LangManager.GetText(LangElement.FriendHelperDefaultName);
            PictureUrl = null;
            IsPlayer = false;
            NetworkType = SocialNetworkType.None;
            SpriteName = DEFAULT_SPRITE_NAME;
        }
    }
}

/*
 * Friend entry for the selection scene that adds a selection flag, an invite flag and a ViralMode
 * to the shared person data.
 */
namespace SelectFriend
{
    public class PersonDisplayData : SocialArea.PersonDispalyData
    {
        public bool Selected;
        public bool Invite;

        public ViralMode Mode;

        /// <summary>
        /// Both constructors start every entry as selected with ViralMode.None. Invite keeps its
        /// default of false.
        /// </summary>
        public PersonDisplayData()
            : base()
        {
            Selected = true;

            Mode = ViralMode.None;
        }

        public PersonDisplayData(SocialProfile profile)
            : base(profile)
        {
            Selected = true;

            Mode = ViralMode.None;
        }
    }
}

/*
 * Holds one leaderboard entry's score and cup place on top of the shared person display data,
 * built either from a friend's progress or from the player's profile and score.
 */
namespace SocialArea
{
    public class MiniTopPersonData : PersonDispalyData, System.IComparable
	{
        public static readonly int[] DUMMMY_SCORES = { 3000, 3000, 6000 };

		public int Score;

		public int Place;

        public MiniTopPersonData() : base()
        {
        }

		public MiniTopPersonData(SocialProfile profile, int points) : base(profile)
		{
			Score = points;
		}

        public MiniTopPersonData(FriendProgress progress) : base(progress.profile)
        {
            Score = progress.Score;
        }

		/// <summary>
		/// Returns the other score minus its own, so List.Sort puts the highest score first;
		/// objects of another type compare equal.
		/// </summary>
		public int CompareTo(object obj)
		{

			if (obj is MiniTopPersonData)
			{
				return (obj as MiniTopPersonData).Score - Score;
			}

			return 0;
		}

		public void Copy(MiniTopPersonData input, bool player)
		{
			Name = input.Name;
			Score = input.Score;
			PictureUrl = input.PictureUrl;
			Id = input.Id;
			IsPlayer = player;
			NetworkType = input.NetworkType;
		}

        /// <summary>
        /// An index past the array end reuses the first score.
        /// </summary>
        public override void MakeDummy(int index)
        {
            base.MakeDummy(index);
            if (index < DUMMMY_SCORES.Length)
            {
                Score = DUMMMY_SCORES[index];
            }
            else
            {
                Score = DUMMMY_SCORES[0];
            }
        }
    }
}

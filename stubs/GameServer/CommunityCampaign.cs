// Stand-in for the game's servers: a published user-made campaign (a project save sent with ready=1), its ratings and play counts.
namespace SpaceCommander.GameServer
{
	public class CommunityCampaign
	{
		public long Guid;
		public uint AuthorId;
		public string SaveName = "";
		public string Data = "";
		// packed title and taglines, base64, as sent in the save's "title" property
		public string TitleBase64 = "";
		public bool Leaderboard;
		public bool Listed;
		public int Nation;
		public int RatingCount, RatingSum;
		public int DifficultyCount, DifficultySum;
		public int GamesCount, Games2Count;

		public float RatingAverage => RatingCount == 0 ? 0f : (float)RatingSum / RatingCount;
		public float DifficultyAverage => DifficultyCount == 0 ? 0f : (float)DifficultySum / DifficultyCount;
		// average pulled towards the middle rating (3) while there are few ratings; sorts "by rating"
		public float RatingWeight => (RatingSum + 3f * 5) / (RatingCount + 5);
	}
}

// Stand-in for the game's servers: a player's best score on one campaign leaderboard.
namespace SpaceCommander.GameServer
{
	public class CampaignScore
	{
		public uint AccountId;
		public int Points;
		public int Games;
	}
}

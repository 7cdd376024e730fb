/// <summary>
/// Plain public-field data holders with no logic. LeaderboardScore groups an account id, position,
/// count, name and points. ServerCustomCampaignItem nests one as playerScore, next to its own text,
/// rating and difficulty fields. String fields start empty rather than null.
/// </summary>
public class LeaderboardScore
{
	public uint account_id;
	public int position;
	public int gamesCnt;
	public string playerName = "";
	public int points;
}

public class ServerCustomCampaignItem {
	public long guid;
	public int account_id;

	public string title = "";
	public string tagline = "";
	public string player_name = "";
	public int author_difficulty;
	public bool useLeaderboard = false;

	public string save = "";
	public int nation;

	public int rating_cnt;
	public float rating_avrg;
	public float rating_weight;

	public int difficulty_cnt;
	public float difficulty_avrg;
	public int difficulty_lvl;

    public int totalgames_cnt = 0;
    public int totalgames2_cnt = 0;

	public LeaderboardScore playerScore;
}

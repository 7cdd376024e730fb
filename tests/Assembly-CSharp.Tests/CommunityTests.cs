/*
 * Each test starts a GameServer with TestServer, logs in through the cloud scene and drives the
 * game's ServerWWW community calls, then checks the results both through the calls' callbacks and
 * directly in server.Store. Wait turns a callback-style call into a plain return value by pumping
 * TestServer.RunUntil until the callback fires. Publish pushes a level-editor project through the
 * cloud-save controller, the same path the game uses, and returns the guid the server gave it. The
 * `using` on each server disposes it when the test ends.
 */
using System.Collections.Generic;
using System.Linq;
using SpaceCommander.GameServer;
using UnityEngine;
using Xunit;

namespace GameTests
{
	// Community server calls, the leaderboard window and results of user-made campaigns, against the game-server stand-in.
	public class CommunityTests
	{
		/// <summary>
		/// GetLevelSave must hand this exact string back, which shows the server keeps the save
		/// unchanged.
		/// </summary>
		const string ProjectJson = "{\"ld\":{\"r\":true,\"l\":true}}";

		static GameServer LoggedIn(string mail)
		{
			CloudTests.CloudScene();
			GameServer server = TestServer.Start();
			// The CloudSave_Screen is the one CloudScene just built, and GetResult waits for the
			// login to finish.
			Assert.True(CloudTests.Login(Object.FindObjectOfType<CloudSave_Screen>(), true, mail, "secret1").GetResult());
			return server;
		}

		/// <summary>
		/// The request lambda gets the callback and slots it into the ServerWWW call, either as the
		/// success or the error callback, and the ServerWWW object it returns is ignored.
		/// </summary>
		static T Wait<T>(System.Func<System.Action<T>, ServerWWW> request)
		{
			bool done = false;
			T result = default;
			// done is set after result, so RunUntil can only stop once the value is stored.
			request(r => { result = r; done = true; });
			TestServer.RunUntil(() => done);
			return result;
		}

		// publishes a level-editor project as the game does: a ready project among the saves the controller sends
		static long Publish(GameServer server, string projectId)
		{
			SaveWrapper.SetString("LEP" + projectId, ProjectJson);
			Player.AddEditorCampaignId(projectId);
			// The count is read before the send, so the wait ends on the new campaign and Last()
			// can pick it out.
			int before = server.Store.GetCampaigns().Count;
			CloudSave_Controller.Instance.TrySendChangedLocalSave();
			TestServer.RunUntil(() => server.Store.GetCampaigns().Count > before);
			return server.Store.GetCampaigns().Last().Guid;
		}

		[Fact]
		public void CommunityServerCallsKeepNamesCampaignsRatingsAndScores()
		{
			using GameServer server = LoggedIn("author@example.com");
			// The name is set before publishing, so the listed campaign and the leaderboard row
			// both carry "Ace".
			Assert.True(Wait<bool>(cb => ServerWWW.ChangePlayerName("Ace", cb, null)));
			Assert.Equal("Ace", CloudSave_UserSession.logged_player_name);
			long guid = Publish(server, "AceCampaign01");

			List<ServerCustomCampaignItem> list = null;
			int total = -1;
			bool listed = false;
			// The list callback gets an untyped object together with the total count, and the
			// object is cast back to the item list.
			ServerWWW.GetLevelsList(-1, WindowCommunity.eDifficulty.All, WindowCommunity.eSortBy.New, "", null, 0, 0, 7,
				(o, n) => { list = (List<ServerCustomCampaignItem>)o; total = n; listed = true; }, null);
			TestServer.RunUntil(() => listed);
			Assert.Equal(1, total);
			Assert.Equal(guid, list[0].guid);
			Assert.Equal("Ace", list[0].player_name);
			Assert.True(list[0].useLeaderboard);

			// GetLevelSave returns the whole item, including the save text.
			var full = (ServerCustomCampaignItem)Wait<object>(cb => ServerWWW.GetLevelSave(guid, cb, null));
			Assert.Equal(ProjectJson, full.save);

			// The 3 and the 5 come back as difficulty_lvl and rating_avrg below, and a single 5
			// averages to 5f.
			Assert.True(Wait<bool>(cb => ServerWWW.SetLevelParams(guid, 3, -1, 5, -1, true, false, cb, null)));
			// This one score accounts for both totalgames_cnt 1 and points 1200 below.
			Assert.True(Wait<bool>(cb => ServerWWW.SendCampaignScore(guid, 1200, cb, null)));
			var item = (ServerCustomCampaignItem)Wait<object>(cb => ServerWWW.GetLevelSaveParams(guid, true, cb, null));
			Assert.Equal(5f, item.rating_avrg);
			Assert.Equal(3, item.difficulty_lvl);
			Assert.Equal(1, item.totalgames_cnt);
			Assert.Equal(1200, item.playerScore.points);

			var scores = (LeaderboardScore[])Wait<object>(cb => ServerWWW.GetCampaignLeaderboard(guid, true, cb, null));
			Assert.Single(scores);
			Assert.Equal(1, scores[0].position);
			Assert.Equal("Ace", scores[0].playerName);
		}

		// errors of the community calls
		[Fact]
		public void CommunityCallsReportErrors()
		{
			using GameServer server = LoggedIn("author@example.com");
			// Only the error callback is given, so Wait returns the error code for the unknown
			// author.
			Assert.Equal(ServerWWWErrorCode.ErrorAuthorNotFound, Wait<ServerWWWErrorCode>(err =>
				ServerWWW.GetLevelsList(-1, WindowCommunity.eDifficulty.All, WindowCommunity.eSortBy.Rating, "Nobody", null, 0, 0, 7, null, err)));
			// an empty player name is refused and the old one is kept
			Assert.False(Wait<bool>(cb => ServerWWW.ChangePlayerName("", cb, null)));
			// Nothing in this test set a name, so the name that is kept is empty.
			Assert.Equal("", CloudSave_UserSession.logged_player_name);
			// a rating for a campaign the server does not know is refused
			Assert.False(Wait<bool>(cb => ServerWWW.SetLevelParams(999, -1, -1, 4, -1, false, false, cb, null)));

			// Logging out makes the score call fail with CloudSaveNotLoggedIn, reported through
			// the error callback.
			CloudSave_UserSession.clearUser();
			Assert.Equal(ServerWWWErrorCode.CloudSaveNotLoggedIn, Wait<ServerWWWErrorCode>(err => ServerWWW.SendCampaignScore(1, 10, null, err)));

			bool called = false;
			ServerWWW request = ServerWWW.GetLevelsList(-1, WindowCommunity.eDifficulty.All, WindowCommunity.eSortBy.New, "", null, 0, 0, 7,
				(o, n) => called = true, null);
			// After the cancel, thirty frames pass and the success callback must still not have
			// run.
			request.CancelRequest();
			EngineHost.RunFrames(30);
			Assert.False(called);
		}

		// the leaderboard window lists the scores, the player's own row coloured
		[Fact]
		public void LeaderboardWindowShowsScoresWithOwnRowColoured()
		{
			using GameServer server = LoggedIn("first@example.com");
			// Two accounts send scores to the same campaign guid. The second account scores
			// higher, so its row comes first.
			Assert.True(Wait<bool>(cb => ServerWWW.SendCampaignScore(-2, 500, cb, null)));
			CloudSave_UserSession.clearUser();
			Assert.True(CloudTests.Login(Object.FindObjectOfType<CloudSave_Screen>(), true, "second@example.com", "secret1").GetResult());
			Assert.True(Wait<bool>(cb => ServerWWW.SendCampaignScore(-2, 900, cb, null)));

			// The window stays inactive until every field is set, so none of its Unity start-up
			// code sees empty references.
			GameObject wnd = new GameObject("WindowLeaderboard");
			wnd.SetActive(false);
			WindowLeaderboard board = wnd.AddComponent<WindowLeaderboard>();
			board.ourScoreColor = Color.yellow;
			board.labels = new GameObject("Labels");
			board.playerInfo = new GameObject("PlayerInfo").AddComponent<TextMesh>();
			board.requestInfo = new GameObject("RequestInfo").AddComponent<TextMesh>();
			board.linePrefab = Line(wnd, "Line", 0f);
			board.nextLinePrefab = Line(wnd, "NextLine", -1f);
			board.InitGuid(-2);
			wnd.SetActive(true);
			// The labels object turning active marks that the scores have arrived and been laid
			// out.
			TestServer.RunUntil(() => board.labels.activeSelf);

			WindowLeaderboardLine[] rows = wnd.GetComponentsInChildren<WindowLeaderboardLine>().Where(l => l.gameObject.activeSelf).ToArray();
			Assert.Equal(new[] { "1.", "2." }, rows.Select(r => r.pos.text).ToArray());
			Assert.Equal(new[] { "900", "500" }, rows.Select(r => r.points.text).ToArray());
			// The logged-in user is the second account, whose 900 is in the first row.
			Assert.Equal(Color.yellow, rows[0].player.color);
			Assert.NotEqual(Color.yellow, rows[1].player.color);
			Assert.Equal("Your position: 1", board.playerInfo.text);
		}

		/// <summary>
		/// Builds a row template with pos, player and points TextMesh children, placed at the given
		/// height under the window.
		/// </summary>
		static GameObject Line(GameObject parent, string name, float y)
		{
			GameObject go = new GameObject(name);
			go.transform.parent = parent.transform;
			go.transform.position = new Vector3(0, y, 0);
			WindowLeaderboardLine line = go.AddComponent<WindowLeaderboardLine>();
			line.pos = new GameObject("Pos").AddComponent<TextMesh>();
			line.player = new GameObject("Player").AddComponent<TextMesh>();
			line.points = new GameObject("Points").AddComponent<TextMesh>();
			foreach (TextMesh t in new[] { line.pos, line.player, line.points })
				t.transform.parent = go.transform;
			return go;
		}

		// a finished user-made campaign's score is queued and sent by the player's update
		[Fact]
		public void FinishedUserCampaignScoreIsSent()
		{
			using GameServer server = LoggedIn("author@example.com");
			long guid = Publish(server, "AceCampaign01");
			var item = (ServerCustomCampaignItem)Wait<object>(cb => ServerWWW.GetLevelSave(guid, cb, null));
			Player.AddDownloadedSocialCampaign(item.guid, item.save);
			Campaign.SetCurrent("Social__" + guid);
			// A Player component has to exist because the queued score is sent from its update.
			new GameObject("Player").AddComponent<Player>();
			Player.AddScore(777);
			Player.SetFinished();
			Assert.True(Player.IsFinishedCustomCampaign(guid));

			// The score reaches the store only through that update, so the test waits for it to
			// appear.
			TestServer.RunUntil(() => server.Store.GetScores(guid).Count == 1);
			Assert.Equal(1, server.Store.GetCampaigns()[0].Games2Count);
			var scores = (LeaderboardScore[])Wait<object>(cb => ServerWWW.GetCampaignLeaderboard(guid, true, cb, null));
			Assert.Equal(777, scores.Single().points);
		}
	}
}

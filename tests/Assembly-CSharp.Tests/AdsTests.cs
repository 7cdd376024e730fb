using UnityEngine;
using Xunit;

namespace GameTests
{
	// ads through the ad network stand-in, with an ad loaded by the test.
	public class AdsTests
	{
		// a finished job offers the video; watched to the end it pays the reward and reputation again, closed early it does not.
		[Fact]
		public void WatchedVideoDoublesFinishedJobsReward()
		{
			foreach (bool watched in new[] { true, false })
			{
				EconomyWorld.Build(0);
				AdNetworkStandIn.Reset();
				AdNetworkStandIn.LoadAd();
				QuestPassenger q = QuestTests.Generate<QuestPassenger>(eNation.transport);
				QuestTests.Accept(q);
				int rep = Reputation.Get(eNation.transport);
				// The third '|' field of the job's save string names the fleet to dock at.
				Player.DockToFleetID(q.GetSaveString().Split('|')[2]);
				EconomyWorld.QuestChecks(2);
				// At most three dialogues are closed while waiting for the yes button, so a
				// missing offer fails the asserts instead of looping forever.
				for (int i = 0; i < 3 && !EconomyWorld.Dlg.buttonYes.activeSelf; i++)	// the job's end (and the passenger's message)
				{
					Dialogue.Close();
					EngineHost.RunFrames(2);
				}
				EconomyWorld.Yes();	// "watch a video to double the reward?"
				AdNetworkStandIn.EndAd(watched);
				int times = watched ? 2 : 1;
				// Gold must start at zero here: a reward of 100 ends at 200 when watched and at
				// 100 when closed early.
				Assert.Equal(times * q.GetReward(), GoldManager.Get());
				Assert.Equal(rep + times * q.GetReputation(), Reputation.Get(eNation.transport));
			}
		}

		// the rewarded interstitial on return to base, its ad watched to the end, grants the offered credits, saved.
		[Fact]
		public void RewardedInterstitialWatchedGrantsCredits()
		{
			TestWorld.Fresh();
			AdNetworkStandIn.Reset();
			Player.DeleteAllSaves(false);
			Player.Init();
			AdNetworkStandIn.LoadAd();
			ShowRewardedInterstitialAd ad = ShopTests.StartRewardedInterstitial();
			EngineHost.RunFrames(60 * 7);
			AdNetworkStandIn.EndAd(true);
			Assert.True(ad.wnd.activeSelf);
			Assert.InRange(GoldManager.Get(), 100, 170);
			Assert.True(Player.HasSave());
		}
	}
}

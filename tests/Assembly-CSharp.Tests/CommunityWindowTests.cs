/*
 * Builds the menu scene's community window out of plain objects and drives it through SendMessage,
 * pumping the test server until each list request ends. Parts creates an inactive component and
 * gives every public or [SerializeField] GameObject or TextMesh field a new child. CommunityWindow
 * wires the item template, the rating window with its stars and difficulty combo, and the campaign
 * details, setting private links by reflection through Set. Requesting reads the private
 * requestCampaigns field: the test treats it being non-null as a list request still in flight.
 * ItemsShown counts item lines other than the template.
 */
using System.Linq;
using System.Reflection;
using SpaceCommander.GameServer;
using UnityEngine;
using Xunit;

namespace GameTests
{
	// The community window: browse, sort, search, details and rating of user-made campaigns, against the game-server stand-in.
	public class CommunityWindowTests
	{
		// adds a component to an inactive object, its GameObject/TextMesh fields (public or [SerializeField]) filled with new children,
		// as the scene's window holds them
		static T Parts<T>(string name, Transform parent = null) where T : MonoBehaviour
		{
			GameObject go = new GameObject(name);
			// Staying inactive holds back Awake and OnEnable until the caller has finished wiring
			// the component.
			go.SetActive(false);
			go.transform.parent = parent;
			T c = go.AddComponent<T>();
			foreach (FieldInfo f in typeof(T).GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance))
			{
				// A non-public field without [SerializeField] is skipped.
				if (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null)
					continue;
				// Each child carries a MeshRenderer. A child made for a field of any other type is
				// destroyed, and Unity destroys it at the end of the frame.
				GameObject child = new GameObject(f.Name, typeof(MeshRenderer));
				child.transform.parent = go.transform;
				if (f.FieldType == typeof(GameObject))
					f.SetValue(c, child);
				else if (f.FieldType == typeof(TextMesh))
					f.SetValue(c, child.AddComponent<TextMesh>());
				else
					Object.Destroy(child);
			}
			return c;
		}

		static void Set(object target, string field, object value)
		{
			// Only private instance fields are found. A wrong name gives a null FieldInfo, so
			// SetValue throws.
			target.GetType().GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(target, value);
		}

		// the community window of the menu scene with its item line, rating window and campaign details
		static WindowCommunity CommunityWindow()
		{
			WindowCommunity wnd = Parts<WindowCommunity>("WindowCommunity");
			GameObject input = new GameObject("InputAuthor");
			input.SetActive(false);
			input.transform.parent = wnd.transform;
			wnd.inputAuthorName = input.AddComponent<MUI_InputText>();
			WindowCommunityItemLine line = Parts<WindowCommunityItemLine>("Item", wnd.transform);
			// The template line is active so that copies made from it start active.
			line.gameObject.SetActive(true);
			wnd.itemPrefab = line.gameObject;
			// itemPrefabNext is a child made by Parts. Its offset of one unit down is the gap
			// between listed items.
			wnd.itemPrefabNext.transform.position = new Vector3(0, -1, 0);

			WindowCommunityRate rate = Parts<WindowCommunityRate>("WindowCommunityRate");
			rate.rateRatingStars = Enumerable.Range(0, 5).Select(i => new GameObject("Star" + i, typeof(MeshRenderer))).ToArray();
			MUI_ComboBox combo = Parts<MUI_ComboBox>("Difficulty", rate.transform);
			combo.gameObject.AddComponent<MeshRenderer>();
			// The combo reports its choice by calling OnSelectedRateDifficulty on the rating
			// window.
			combo.objectToCall = rate.gameObject;
			combo.functionToCall = "OnSelectedRateDifficulty";
			combo.gameObject.SetActive(true);
			rate.comboRateDifficulty = combo;
			wnd.rateWindow = rate;

			CampaignDetails details = Parts<CampaignDetails>("CampaignDetails");
			details.transform.Find("taglineTm").gameObject.AddComponent<MUI_setup_LineBreak>();
			Set(details, "wndCommunity", wnd.gameObject);
			Set(details, "rateWindow", rate);
			Set(wnd, "detailsWnd", details);
			return wnd;
		}

		static int ItemsShown(WindowCommunity wnd)
		{
			// The template is itself a WindowCommunityItemLine under the window, so it is left out
			// of the count.
			return wnd.GetComponentsInChildren<WindowCommunityItemLine>().Count(l => l.gameObject != wnd.itemPrefab);
		}

		static bool Requesting(WindowCommunity wnd)
		{
			return typeof(WindowCommunity).GetField("requestCampaigns", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(wnd) != null;
		}

		// 7 published campaigns: 6 a page, next/previous page, a rating sent from the list, sort by rating, author search, details
		[Fact]
		public void CommunityWindowBrowsesRatesAndOpensDetails()
		{
			CloudSave_Screen screen = CloudTests.CloudScene();
			MenuTests.EnglishTexts();
			using GameServer server = TestServer.Start();
			Assert.True(CloudTests.Login(screen, true, "author@example.com", "secret1").GetResult());
			bool named = false;
			// named becomes true only if the server accepts the name.
			ServerWWW.ChangePlayerName("Ace", ok => named = ok, null);
			TestServer.RunUntil(() => named);
			for (int i = 0; i < 7; i++)
			{
				SaveWrapper.SetString("LEPAceCampaign0" + i, "{\"ld\":{\"r\":true,\"l\":true}}");
				Player.AddEditorCampaignId("AceCampaign0" + i);
			}
			CloudSave_Controller.Instance.TrySendChangedLocalSave();
			// Seven campaigns at six a page give "Page 1/2", then one item on page 2.
			TestServer.RunUntil(() => server.Store.GetCampaigns().Count == 7);

			WindowCommunity wnd = CommunityWindow();
			wnd.gameObject.SetActive(true);
			// One frame lets the window send its first list request before the wait starts.
			EngineHost.RunFrames(1);
			TestServer.RunUntil(() => !Requesting(wnd));
			Assert.Equal(6, ItemsShown(wnd));
			Assert.Equal("Page 1/2", wnd.textPageNumber.text);
			Assert.Equal("Sort by: most played", wnd.textSortBy.text);

			wnd.SendMessage("OnNextPage");
			TestServer.RunUntil(() => !Requesting(wnd));
			Assert.Equal(1, ItemsShown(wnd));
			Assert.Equal("Page 2/2", wnd.textPageNumber.text);
			wnd.SendMessage("OnPrevPage");
			EngineHost.RunFrames(1); // the old lines are destroyed at the end of the frame
			Assert.Equal(6, ItemsShown(wnd));

			// rate the 2nd campaign of the list: 5 stars, hard
			long rated = ((System.Collections.Generic.List<ServerCustomCampaignItem>)typeof(WindowCommunity)
				.GetField("campaigns", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(wnd))[1].guid;
			wnd.SendMessage("OnRateCampaign", 1);
			Assert.True(wnd.rateWindow.gameObject.activeSelf);
			wnd.rateWindow.SendMessage("OnSelectedRateRating", 5);
			// Item 2 of the combo arrives on the server as a difficulty of 3.
			wnd.rateWindow.comboRateDifficulty.SendMessage("OnClickItem", 2);
			wnd.rateWindow.SendMessage("OnSendRating");
			TestServer.RunUntil(() => !wnd.rateWindow.gameObject.activeSelf);
			CommunityCampaign onServer = server.Store.GetCampaigns().Single(c => c.Guid == rated);
			Assert.Equal(5, onServer.RatingSum);
			Assert.Equal(3, onServer.DifficultySum);
			// The rating is also kept locally on the Player for that campaign.
			Assert.Equal(5, Player.GetCustomCampaignRatedRating(rated));

			wnd.SendMessage("OnSortByNext"); // by rating: the rated one first
			Assert.Equal("Sort by: rating", wnd.textSortBy.text);
			TestServer.RunUntil(() => !Requesting(wnd));
			WindowCommunityItemLine first = wnd.GetComponentsInChildren<WindowCommunityItemLine>().First(l => l.gameObject != wnd.itemPrefab);
			// Only one rating of 5 was given, so the top line shows "5/5".
			Assert.Equal("5/5", first.rating.text);

			wnd.inputAuthorName.text = "Nobody";
			wnd.SendMessage("OnSearch");
			TestServer.RunUntil(() => !Requesting(wnd));
			Assert.Equal("No author of this name.", wnd.requestStatus.text);
			// A failed author search clears the earlier lines as well as setting the status.
			Assert.Equal(0, ItemsShown(wnd));
			wnd.inputAuthorName.text = "Ace";
			wnd.SendMessage("OnSearch");
			TestServer.RunUntil(() => !Requesting(wnd));
			Assert.Equal(6, ItemsShown(wnd));

			wnd.SendMessage("OnSelectedCampaign", (object)0); // a bare 0 would pick the SendMessageOptions overload
			// Opening the details hides the community window.
			Assert.False(wnd.gameObject.activeSelf);
			CampaignDetails details = Object.FindObjectOfType<CampaignDetails>();
			Assert.True(details.gameObject.activeSelf);
			TextMesh author = (TextMesh)typeof(CampaignDetails).GetField("authorTm", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(details);
			Assert.StartsWith("Author: Ace", author.text);
			// Logging out here stops the session from carrying into later tests.
			CloudSave_UserSession.clearUserAndSession();
		}

		// the window closed and opened again while its list loads asks for the list again and shows it.
		[Fact]
		public void CommunityWindowReopenedWhileLoadingShowsList()
		{
			CloudTests.CloudScene();
			MenuTests.EnglishTexts();
			using GameServer server = TestServer.Start();
			WindowCommunity wnd = CommunityWindow();
			wnd.gameObject.SetActive(true);
			EngineHost.RunFrames(1);
			// After one frame the first request is still in flight when the window is closed.
			Assert.True(Requesting(wnd));
			wnd.gameObject.SetActive(false);
			wnd.gameObject.SetActive(true);
			TestServer.RunUntil(() => !Requesting(wnd));
			// Nothing was published, so the repeated request finishes with the empty-list message.
			Assert.Equal("No campaigns found.", wnd.requestStatus.text);
		}
	}
}

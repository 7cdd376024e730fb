/*
 * These xUnit tests drive the game's cloud account and cloud save requests against a local game
 * server started through TestServer. CloudScene resets the world, the session and the local saves,
 * then builds the game-side object and a screen whose info message receives each request's
 * outcome. Every request is created with Instantiate on that screen and given its parameters with
 * InitParams. Run then starts its coroutine and keeps running the test loop until a wrapper flags
 * the end. The tests then check the request's result, the screen's message text and the server's
 * account store.
 */
using System.Collections;
using SpaceCommander.GameServer;
using UnityEngine;
using Xunit;

namespace GameTests
{
	// Cloud account requests and the game side of cloud save, against the game-server stand-in.
	public class CloudTests
	{
		// the cloud part of the scene: the game's interface and a screen that shows the request messages
		internal static CloudSave_Screen CloudScene()
		{
			// The reset comes first, and the session and every local save are cleared after it, so
			// each test starts with no logged-in user and no save on the device.
			TestWorld.Fresh();
			CloudSave_UserSession.clearUserAndSession();
			Player.DeleteAllSaves(false);
			// Login below exports saves through CloudSave_GameInterface.instance, so this object
			// is created before any request.
			new GameObject("CloudSave_Game").AddComponent<CloudSave_Game>();
			GameObject screenObj = new GameObject("CloudSave_Screen");
			CloudSave_Screen screen = screenObj.AddComponent<CloudSave_Screen>();
			// The info message is a child of the screen with its own TextMesh; the failure test
			// reads the shown text back through GetText.
			GameObject info = new GameObject("InfoMessage");
			info.transform.parent = screenObj.transform;
			screen.infoMessage = info.AddComponent<CloudSave_InfoMessage>();
			screen.infoMessage.text = info.AddComponent<TextMesh>();
			return screen;
		}

		/// <summary>
		/// The flag is a one-element array because an iterator method cannot take a ref parameter;
		/// done[0] turns true only after the nested Run coroutine has finished.
		/// </summary>
		static IEnumerator RunAndFlag(CloudSave_ServerCoroutine c, bool[] done)
		{
			yield return c.StartCoroutine(c.Run());
			done[0] = true;
		}

		// runs a request as a cloud screen does: Instantiate, InitParams (by the caller), StartCoroutine(Run)
		internal static T Run<T>(T c) where T : CloudSave_ServerCoroutine
		{
			bool[] done = { false };
			// The wrapper runs on the request's own component, and RunUntil keeps the loop going
			// until the flag is set, so a request that never ends keeps the test waiting.
			c.StartCoroutine(RunAndFlag(c, done));
			TestServer.RunUntil(() => done[0]);
			return c;
		}

		internal static CloudSave_ServerCoroutine_Login Login(CloudSave_Screen screen, bool register, string mail, string password)
		{
			var login = (CloudSave_ServerCoroutine_Login)CloudSave_ServerCoroutine.Instantiate(CloudSave_ServerCoroutine.CoroutineType.Login, screen);
			// The current local saves, exported by the game interface, are sent along with the
			// login or register request.
			login.InitParams(register, mail, password, false, CloudSave_GameInterface.instance.ExportGameSaves());
			Run(login);
			if (login.GetResult())
			{
				// what the login screen keeps of a successful login
				CloudSave_UserSession.logged_email = mail;
				CloudSave_UserSession.logged_password = password;
			}
			return login;
		}

		static T Request<T>(CloudSave_Screen screen, CloudSave_ServerCoroutine.CoroutineType type) where T : CloudSave_ServerCoroutine
		{
			// Only creates and casts the request; the caller still has to call InitParams where
			// needed and then Run. A type that does not match the request kind throws
			// InvalidCastException.
			return (T)CloudSave_ServerCoroutine.Instantiate(type, screen);
		}

		[Fact]
		public void AccountRequestsChangeTheAccountOnTheServer()
		{
			CloudSave_Screen screen = CloudScene();
			using GameServer server = TestServer.Start();
			// The redeem step relies on this code being registered, since it expects exactly this
			// sku back.
			server.Store.AddCode("SPRING", IAPSku.sku_spacecommander_auto_docking);

			Assert.True(Login(screen, true, "pilot@example.com", "secret1").GetResult());
			Assert.True(CloudSave_UserSession.logged_account_id > 0);

			var newsletter = Request<CloudSave_ServerCoroutine_SetNewsletter>(screen, CloudSave_ServerCoroutine.CoroutineType.SetNewsletter);
			newsletter.InitParams(true);
			Assert.True(Run(newsletter).GetResult());

			var redeem = Request<CloudSave_ServerCoroutine_RedeemCode>(screen, CloudSave_ServerCoroutine.CoroutineType.RedeemCode);
			redeem.InitParams("SPRING");
			Assert.True(Run(redeem).GetResult());
			Assert.Equal(IAPSku.sku_spacecommander_auto_docking, redeem.GetResultSku());

			var change = Request<CloudSave_ServerCoroutine_ChangePassword>(screen, CloudSave_ServerCoroutine.CoroutineType.ChangePassword);
			change.InitParams("secret1", "secret2");
			Assert.True(Run(change).GetResult());

			var reset = Request<CloudSave_ServerCoroutine_SendResetPassword>(screen, CloudSave_ServerCoroutine.CoroutineType.SendResetPassword);
			reset.InitParams("pilot@example.com");
			Assert.True(Run(reset).GetResult());

			// Dropping the user makes the next login a real check that the new password and the
			// newsletter choice were stored on the server.
			CloudSave_UserSession.clearUser();
			Assert.True(Login(screen, false, "pilot@example.com", "secret2").GetResult());
			Assert.True(CloudSave_UserSession.newsletter_agree);

			var delete = Request<CloudSave_ServerCoroutine_DeleteAccount>(screen, CloudSave_ServerCoroutine.CoroutineType.DeleteAccount);
			delete.InitParams("secret2");
			Assert.True(Run(delete).GetResult());
			Assert.Null(server.Store.FindAccount("pilot@example.com"));
		}

		// what the player is shown when a request fails
		[Fact]
		public void FailedRequestsShowTheServersError()
		{
			CloudSave_Screen screen = CloudScene();
			using GameServer server = TestServer.Start();
			Assert.True(Login(screen, true, "pilot@example.com", "secret1").GetResult());
			CloudSave_UserSession.clearUser();

			// A wrong password and a second register with the same mail both fail, and the
			// server's error text appears in the info message as a warning.
			Assert.False(Login(screen, false, "pilot@example.com", "wrong").GetResult());
			Assert.Equal("Wrong password.", screen.infoMessage.GetText());
			Assert.True(screen.infoMessage.IsWarning());
			Assert.False(Login(screen, true, "pilot@example.com", "secret1").GetResult());
			Assert.Equal("An account with this e-mail already exists.", screen.infoMessage.GetText());

			// an empty code is refused, and the account is unchanged
			Assert.True(Login(screen, false, "pilot@example.com", "secret1").GetResult());
			var redeem = Request<CloudSave_ServerCoroutine_RedeemCode>(screen, CloudSave_ServerCoroutine.CoroutineType.RedeemCode);
			redeem.InitParams("");
			Assert.False(Run(redeem).GetResult());
			Assert.Equal("This code is not valid.", screen.infoMessage.GetText());

			// With the server stopped, even a request that takes no parameters fails with the
			// connection message.
			server.Stop();
			var load = Request<CloudSave_ServerCoroutine_LoadGameSave>(screen, CloudSave_ServerCoroutine.CoroutineType.LoadGameSave);
			Assert.False(Run(load).GetResult());
			Assert.Equal("The server can't be reached. Please check your connection.", screen.infoMessage.GetText());
		}

		// the controller sends the changed local saves; a login on a clean device brings the game back
		[Fact]
		public void CloudSaveBringsTheGameBackOnAnotherDevice()
		{
			CloudSave_Screen screen = CloudScene();
			using GameServer server = TestServer.Start();
			Assert.True(Login(screen, true, "pilot@example.com", "secret1").GetResult());

			new GameObject("Player").AddComponent<Player>();
			Player.AddScore(340);
			Player.PassTime(7);
			Player.AddShip(eShip.P_fighter_A);
			Player.SetPurchasedRemovedAds();
			// This call sends the save to the cloud; the test then waits until the account on the
			// server holds at least one save.
			Player.SaveImmediatelyAfterImportantChange();
			string save = Player.GetSaveString();
			TestServer.RunUntil(() => server.Store.FindAccount("pilot@example.com").Saves.Count > 0);

			// another device: nothing saved, the same account
			Player.DeleteAllSaves(false);
			Assert.False(Player.HasSave());
			CloudSave_UserSession.clearUser();
			var login = Login(screen, false, "pilot@example.com", "secret1");
			Assert.True(login.GetLoadSaveResult());
			CloudSave_GameInterface.instance.ImportGameSave(login.GetLoadedSaves());

			Assert.True(Player.HasSave());
			Assert.Equal(340, Player.GetScore());
			Assert.Equal(7, Player.GetTime());
			Assert.Equal(1, Player.GetPlanesCount());
			Assert.True(Player.HasRemovedAds());
			// The two save strings differ only in their date, so both are compared with the date
			// cut out.
			Assert.Equal(WithoutDate(save), WithoutDate(Player.GetSaveString()));
		}

		internal static string WithoutDate(string save)
		{
			// Keeps the text before "<!SAVE_DATE" and everything from "SAVE_DATE!>" on;
			// "A<!SAVE_DATE x SAVE_DATE!>B" becomes "ASAVE_DATE!>B". If either marker is missing,
			// IndexOf gives -1 and Substring throws ArgumentOutOfRangeException.
			int a = save.IndexOf("<!SAVE_DATE"), b = save.IndexOf("SAVE_DATE!>");
			return save.Substring(0, a) + save.Substring(b);
		}

		// comparing saves and merging an import
		[Fact]
		public void ImportKeepsPurchasesAndComparesByProgress()
		{
			// Only the reset and the game interface are needed here; the screen is not used.
			CloudScene();
			new GameObject("Player").AddComponent<Player>();
			Player.Save();
			CloudSave_Saves empty = new CloudSave_Saves();
			CloudSave_Saves first = Player.ExportCloudSave();
			// A real save compares Better than an empty one, Worse the other way round, and Equal
			// to a fresh export of the unchanged state.
			Assert.Equal(CloudSave_GameInterface.CompareSaveResult.Better, CloudSave_GameInterface.instance.CompareSave(first, empty));
			Assert.Equal(CloudSave_GameInterface.CompareSaveResult.Worse, CloudSave_GameInterface.instance.CompareSave(empty, first));
			Assert.Equal(CloudSave_GameInterface.CompareSaveResult.Equal, CloudSave_GameInterface.instance.CompareSave(first, Player.ExportCloudSave()));

			// a purchase made after the cloud copy was taken survives importing that copy
			Player.AddInAppPurchaseLog("sku_spacecommander_customization");
			Player.SetPurchasedCustomization();
			Player.ImportCloudSave(first);
			Assert.True(Player.HaveInAppPurchase("sku_spacecommander_customization"));
			Assert.True(Player.HasCustomization());
			Assert.NotEqual("", Player.GetSavePreview(first, false));
		}
	}
}

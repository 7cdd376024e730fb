/*
 * Keeps the running state of the current campaign in static fields: score, time, chapters,
 * position, docking and the list of player ships. It saves and loads that state, and also a second
 * record of data shared by all campaigns. Each campaign save is one ';'-separated string under a
 * key built by GetSaveKey, made of this class's own fields followed by every subsystem's
 * GetSaveString in a fixed order. LoadSave reads that order back. The shared record lives in
 * CommonData under the common key, loads lazily through LoadCommon and is written by SaveCommon.
 * Random save UIDs and change counters in both records let ExportGameplayCloudSave,
 * ImportCloudSave and CompareSave decide which copy wins and merge local extras. The instance's
 * Update sends queued leaderboard results and moves stored ship parts into a station shop once.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

// Facade to serialization and key/value storage
public class Player : MonoBehaviour
{
	/// <summary>
	/// Event signature raised by PassTime with the number of time units just added.
	/// </summary>
	public delegate void TimePassed(int deltaTime);

	/// <summary>
	/// Pairs a campaign id with the save UID that campaign had when it was deleted, so a cloud
	/// import can tell a deleted save from a missing one.
	/// </summary>
	private struct ValStringUInt
	{
		public string sval;

		public uint uval;

		public ValStringUInt(string _sval, uint _uval)
		{
			sval = _sval;
			uval = _uval;
		}
	}

	/// <summary>
	/// Campaign id, save UID and change counter read from one campaign save; used while merging and
	/// comparing cloud saves.
	/// </summary>
	private struct ValStringUIntInt
	{
		public string sval;

		public uint uval;

		public int ival;

		public ValStringUIntInt(string _sval, uint _uval, int _ival)
		{
			sval = _sval;
			uval = _uval;
			ival = _ival;
		}
	}

	/// <summary>
	/// Data shared by all campaigns, serialized by GetCommonSaveString and parsed by LoadCommon in
	/// the same field order. Any field added here must be added in both places and in the copy
	/// constructor.
	/// </summary>
	private class CommonData
	{
		public uint commonSaveUID;

		public uint cloudSaveUserID;

		public string startCommonSaveAppVersion;

		public string startCommonSaveDate;

		public int commonChangesCounter;

		public string currentCampaignId;

		/// <summary>
		/// Campaigns that have a campaign save; Save adds to it, DeleteSave removes from it, and
		/// the export, import and DeleteAllSaves walk it to find save keys.
		/// </summary>
		public List<string> startedCampaignsIds = new List<string>();

		public bool showAds = true;

		public bool autoDocking;

		public bool customization;

		public int lastUsedFreeBonusItem;

		/// <summary>
		/// Each entry is a base64 string of "sku|tag|0|time", built by AddInAppPurchaseLog and
		/// decoded by HaveInAppPurchase.
		/// </summary>
		public List<string> inAppPurchasesLog = new List<string>();

		public List<string> addPromoSku = new List<string>();

		public List<string> purchasedPlanes = new List<string>();

		public List<string> editorCampaignsIds = new List<string>();

		public List<string> downloadedCampaignsIds = new List<string>();

		/// <summary>
		/// Keyed by the cloud guid from GetCampaignCloudGuid; GetCustomCampaignRatedDifficulty
		/// returns -1 for guids not present.
		/// </summary>
		public Dictionary<long, int> customCampaignRatedDifficulty = new Dictionary<long, int>();

		public Dictionary<long, int> customCampaignRatedRating = new Dictionary<long, int>();

		public List<long> customCampaignFinished = new List<long>();

		/// <summary>
		/// Best finished score per cloud guid still waiting for upload; StepSendResults sends
		/// entries and removes them once the server confirms.
		/// </summary>
		public Dictionary<long, int> customCampaignResultsForSend = new Dictionary<long, int>();

		public List<string> deletedEditorCampaignsIds = new List<string>();

		/// <summary>
		/// Read by ImportCloudSave to avoid restoring a local campaign save that was deleted with
		/// the same UID.
		/// </summary>
		public List<ValStringUInt> deletedCampaignsSavesUIDs = new List<ValStringUInt>();

		public List<Color> customizedShipColors = new List<Color>();

		public CommonData()
		{
		}

		/// <summary>
		/// Deep copy: every collection is newly allocated. ImportCloudSave needs this, because
		/// ResetCommonValues clears cdata's lists in place and would otherwise also empty the
		/// snapshot.
		/// </summary>
		public CommonData(CommonData cd)
		{
			commonSaveUID = cd.commonSaveUID;
			cloudSaveUserID = cd.cloudSaveUserID;
			startCommonSaveAppVersion = cd.startCommonSaveAppVersion;
			startCommonSaveDate = cd.startCommonSaveDate;
			commonChangesCounter = cd.commonChangesCounter;
			currentCampaignId = cd.currentCampaignId;
			startedCampaignsIds = new List<string>(cd.startedCampaignsIds);
			showAds = cd.showAds;
			autoDocking = cd.autoDocking;
			customization = cd.customization;
			lastUsedFreeBonusItem = cd.lastUsedFreeBonusItem;
			inAppPurchasesLog = new List<string>(cd.inAppPurchasesLog);
			addPromoSku = new List<string>(cd.addPromoSku);
			purchasedPlanes = new List<string>(cd.purchasedPlanes);
			editorCampaignsIds = new List<string>(cd.editorCampaignsIds);
			downloadedCampaignsIds = new List<string>(cd.downloadedCampaignsIds);
			customCampaignRatedDifficulty = new Dictionary<long, int>(cd.customCampaignRatedDifficulty);
			customCampaignRatedRating = new Dictionary<long, int>(cd.customCampaignRatedRating);
			customCampaignFinished = new List<long>(cd.customCampaignFinished);
			customCampaignResultsForSend = new Dictionary<long, int>(cd.customCampaignResultsForSend);
			deletedEditorCampaignsIds = new List<string>(cd.deletedEditorCampaignsIds);
			deletedCampaignsSavesUIDs = new List<ValStringUInt>(cd.deletedCampaignsSavesUIDs);
			customizedShipColors = new List<Color>(cd.customizedShipColors);
		}
	}

	/// <summary>
	/// Must match the first ';' field of the common save, or LoadCommon and GetCommonSaveInfo
	/// ignore the stored data.
	/// </summary>
	private static int commonSaveVer = 6;

	/// <summary>
	/// Must match the first field of a campaign save; on a mismatch GetSaveInfo returns defaults
	/// and LoadSave and LoadTestingSave return false.
	/// </summary>
	private static int campaignSaveVer = 6;

	/// <summary>
	/// Same text as the literal used by GetSaveKey and by the "SaveLogic_" key checks in
	/// GetSavePreview and CompareSave.
	/// </summary>
	public const string prefixSaveKey = "SaveLogic_";

	/// <summary>
	/// Downloaded social campaign ids are this prefix plus the cloud guid, for example guid 123
	/// gives "Social__123".
	/// </summary>
	public const string prefixSocialCampaign = "Social__";

	/// <summary>
	/// Set to true at the end of ResetValues and of a successful LoadSave.
	/// </summary>
	private static bool initialized = false;

	/// <summary>
	/// Identifies one run of a campaign. It stays 0 until GetSaveInfo draws a random nonzero value,
	/// is kept across saves, and is compared by the cloud merge and CompareSave.
	/// </summary>
	private static uint campaignSaveUID;

	private static string startCampaignSaveAppVersion;

	private static string startCampaignSaveDate;

	/// <summary>
	/// Raised by Save only when the save content, ignoring its timestamp, differs from the stored
	/// one; CompareSave does not read it, but ImportCloudSave uses it to keep a newer local
	/// campaign save.
	/// </summary>
	private static int campaignChangesCounter;

	/// <summary>
	/// Index into planes chosen by SetDefaultPlane; -1 or any out-of-range value makes
	/// GetDefaultPlaneIndex pick a fallback.
	/// </summary>
	private static int defaultPlane = -1;

	public static int score = 0;

	/// <summary>
	/// A value of 0..100 overrides the time-based estimate in GetProgress; -1 means unset.
	/// </summary>
	public static int progress = -1;

	public static bool finished = false;

	public static int FinishedChapter { get; private set; } = 0;


	public static int CurrentChapter { get; private set; } = 0;


	/// <summary>
	/// Null until a ship is added or loaded; LoadSave leaves it null when the save holds zero
	/// ships.
	/// </summary>
	public static List<PlayerShip> planes;

	public static Vector3 spacePosition;

	/// <summary>
	/// Empty string means the player is not docked; ships compare their own dockFleetID against it
	/// to decide whether they are "in the current base".
	/// </summary>
	public static string dockFleetID = "";

	public static string currentStarSystemID = "";

	/// <summary>
	/// Ship parts waiting for a station shop; Update moves them into the shop once, and otherwise
	/// they stay here and go into the save.
	/// </summary>
	private static int tempStorageShipParts = 0;

	/// <summary>
	/// Game time in the units passed to PassTime; GetProgress and MapText.GetDayTimeText read it.
	/// </summary>
	private static int time = 0;

	/// <summary>
	/// Guards LoadCommon so the common save is parsed only once until something clears this flag
	/// (ImportGameplayCloudSave does).
	/// </summary>
	private static bool commonDataInitialized = false;

	/// <summary>
	/// While true, GetEditorCampaignsIds and GetDownloadedSocialCampaignsIds return fresh empty
	/// lists instead of touching cdata.
	/// </summary>
	private static bool isInitializingCommon = false;

	private static CommonData cdata = new CommonData();

	/// <summary>
	/// Set in OnApplicationQuit; Save and SaveCommon then refuse to write and log an error instead.
	/// </summary>
	private static bool quitting = false;

	public static TimePassed timePassed;

	public static Player instance;

	/// <summary>
	/// Request started by StepSendResults or SetFinished; while non-null, StepSendResults starts no
	/// new upload.
	/// </summary>
	private ServerWWW sendResult;

	private float lastSendCheckTime;

	private float checkTempStorageShipPartsTime;

	/// <summary>
	/// Guid of the score being uploaded; 0 means no upload is in flight, and both callbacks reset
	/// it to 0.
	/// </summary>
	private long sendingCampaignResultGuid;

	/// <summary>
	/// Runs Init, so the campaign state is reset and loaded as soon as the component wakes up.
	/// </summary>
	private void Awake()
	{
		instance = this;
		PauseManager.SetTimeScale(1f);
		Init();
		// With the one-second gate in StepSendResults, the first upload check happens about three
		// seconds after Awake, the same moment as the ship parts check.
		lastSendCheckTime = Time.time + 2f;
		checkTempStorageShipPartsTime = Time.time + 3f;
	}

	private void Start()
	{
	}

	private void OnApplicationQuit()
	{
		quitting = true;
	}

	/// <summary>
	/// StepSendResults runs every frame but throttles itself; the ship parts transfer below runs at
	/// most once per Awake.
	/// </summary>
	private void Update()
	{
		StepSendResults();
		if (checkTempStorageShipPartsTime > 0f && Time.time > checkTempStorageShipPartsTime)
		{
			// Zeroing the timer makes the check one-shot: the time > 0 test fails from then on,
			// even if the transfer below did not happen.
			checkTempStorageShipPartsTime = 0f;
			// Parts move only when the player sits in a hangar at a station with buildable
			// modules; in any other case they stay in tempStorageShipParts.
			if (tempStorageShipParts > 0 && IsInBase() && DeleteOnNonPlayerStation.IsCurrentPlayerStationWithBuildableModules())
			{
				Shop shop = ShopManager.AddShop(GetDockFleetID());
				if (shop != null)
				{
					shop.Add(eWare.ship_parts, tempStorageShipParts);
					tempStorageShipParts = 0;
				}
			}
		}
	}

	public static bool IsInBase()
	{
		return IsDocked.InHangar();
	}

	/// <summary>
	/// Returns a fraction in 0..1. A finished campaign gives 1, an explicit progress of 0..100 is
	/// scaled (50 gives 0.5), and otherwise time is mapped by 1 - 1/(1 + time/24).
	/// </summary>
	public static float GetProgress(int time)
	{
		if (Player.finished)
		{
			return 1f;
		}
		if (Player.progress > -1)
		{
			return Mathf.Clamp(progress * 0.01f, 0f, 1f);
		}
		// The curve rises quickly and never reaches 1: time 24 gives 1 - 1/2 = 0.5, time 72 gives
		// 1 - 1/4 = 0.75, and time 0 or less falls through to 0.
		if (time >= 1)
		{
			float num2 = 1f + time * 1f / 24f;
			return 1f - 1f / num2;
		}
		return 0f;
	}

	public static int GetScore()
	{
		return Player.score;
	}

	/// <summary>
	/// Ignored after the campaign is finished; the total never goes below 0, so a score of 10 plus
	/// -25 becomes 0.
	/// </summary>
	public static void AddScore(int i)
	{
		if (!Player.finished)
		{
			Player.score = Mathf.Max(0, Player.score + i);
		}
	}

	/// <summary>
	/// Runs only on the first call per campaign run. It saves the campaign, then, for campaigns
	/// that map to a cloud guid, records the finish and queues the score for upload.
	/// </summary>
	public static void SetFinished()
	{
		if (Player.finished)
		{
			return;
		}
		Player.finished = true;
		Save();
		if (Campaign.Current != null && GetCurrentCampaignCloudGuid(out var guid))
		{
			if (DevLog.active)
			{
				DevLog.Log("Player SetFinished guid=" + guid + " score=" + Player.score);
			}
			AddFinishedCustomCampaign(guid);
			if (Campaign.Current.useLeaderboard)
			{
				// Keeps the best result still waiting for upload: a pending 300 and a new score of
				// 250 leave 300.
				if (cdata.customCampaignResultsForSend.ContainsKey(guid))
				{
					cdata.customCampaignResultsForSend[guid] = Mathf.Max(cdata.customCampaignResultsForSend[guid], Player.score);
				}
				else
				{
					cdata.customCampaignResultsForSend.Add(guid, Player.score);
				}
			}
			// Only downloaded social campaigns also report completion to the server here; the
			// request is stored so StepSendResults waits for it.
			if (instance != null && IsTypeDownloadedSocialCampaignId(Campaign.Current.saveID))
			{
				instance.sendResult = ServerWWW.SetLevelParams(guid, -1, -1, -1, -1, true, true, null, null);
			}
			SaveCommon();
		}
	}

	/// <summary>
	/// Chapter counters only move forward: finishing chapter 2 after chapter 3 leaves
	/// FinishedChapter at 3.
	/// </summary>
	public static void FinishChapter(int chapterNumber)
	{
		Player.FinishedChapter = Mathf.Max(Player.FinishedChapter, chapterNumber);
	}
	public static void StartChapter(int chapterNumber)
	{
		Player.CurrentChapter = Mathf.Max(Player.CurrentChapter, chapterNumber);
	}

	/// <summary>
	/// Uploads at most one pending score per call, at most once a second, and only while the user
	/// is logged in and no other request or upload is active.
	/// </summary>
	private void StepSendResults()
	{
		if (Time.time - lastSendCheckTime < 1f)
		{
			return;
		}
		lastSendCheckTime = Time.time;
		if (sendResult != null || sendingCampaignResultGuid != 0L || cdata.customCampaignResultsForSend.Count == 0 || !CloudSave_UserSession.IsLoggedIn())
		{
			return;
		}
		// Takes the first dictionary entry and breaks at once, so results are sent one at a time.
		foreach (KeyValuePair<long, int> item in cdata.customCampaignResultsForSend)
		{
			sendingCampaignResultGuid = item.Key;
			if (DevLog.active)
			{
				DevLog.Log("Player Sending score guid=" + item.Key + " score=" + item.Value);
			}
			sendResult = ServerWWW.SendCampaignScore(item.Key, item.Value, SendResultCallbakack, SendResultErrorCallback);
			break;
		}
	}

	/// <summary>
	/// On success the entry is removed and the common save written, so a restart does not send it
	/// again. On failure the entry stays and checks pause.
	/// </summary>
	private void SendResultCallbakack(bool ret)
	{
		if (ret)
		{
			if (DevLog.active)
			{
				DevLog.Log("Player Send score OK guid=" + sendingCampaignResultGuid);
			}
			if (cdata.customCampaignResultsForSend.ContainsKey(sendingCampaignResultGuid))
			{
				cdata.customCampaignResultsForSend.Remove(sendingCampaignResultGuid);
				SaveCommon();
			}
		}
		else
		{
			if (DevLog.active)
			{
				DevLog.Log("Player Send score failed guid=" + sendingCampaignResultGuid);
			}
			// Setting the check time 120 seconds ahead means Time.time - lastSendCheckTime stays
			// below 1 for about 121 seconds.
			lastSendCheckTime = Time.time + 120f;
		}
		sendingCampaignResultGuid = 0L;
	}

	/// <summary>
	/// Same backoff as a failed send; the result stays queued in customCampaignResultsForSend.
	/// </summary>
	private void SendResultErrorCallback(ServerWWWErrorCode e)
	{
		if (DevLog.active)
		{
			DevLog.Log("Player Send score error " + e.ToString() + " guid=" + sendingCampaignResultGuid);
		}
		sendingCampaignResultGuid = 0L;
		lastSendCheckTime = Time.time + 120f;
	}

	/// <summary>
	/// Throws if id is null; callers pass campaign save ids.
	/// </summary>
	public static bool IsTypeDownloadedSocialCampaignId(string id)
	{
		return id.StartsWith("Social__");
	}

	/// <summary>
	/// Social campaigns need the "Social__" prefix and yield the positive number after it
	/// ("Social__123" gives 123). Other ids must parse as a whole number and are negated ("45"
	/// gives -45), so the two kinds cannot collide. Returns false when parsing fails.
	/// </summary>
	public static bool GetCampaignCloudGuid(string id, out long guid)
	{
		guid = 0L;
		if (Campaign.GetType(id) == Campaign.Type.Social)
		{
			if (!id.StartsWith("Social__") || !long.TryParse(id.Substring("Social__".Length), out guid))
			{
				return false;
			}
		}
		else
		{
			if (!long.TryParse(id, out guid))
			{
				return false;
			}
			guid = -guid;
		}
		return true;
	}

	public static bool GetCurrentCampaignCloudGuid(out long guid)
	{
		guid = 0L;
		if (Campaign.Current == null)
		{
			return false;
		}
		return GetCampaignCloudGuid(Campaign.Current.saveID, out guid);
	}

	/// <summary>
	/// Finishes repair on every damaged ship and reports whether any needed it.
	/// </summary>
	public static bool FixAll()
	{
		bool result = false;
		foreach (PlayerShip plane in planes)
		{
			if (plane != null && plane.IsDamaged())
			{
				plane.FinishRepair();
				result = true;
			}
		}
		return result;
	}

	public static void AddPlayerPlane(PlayerShip pp)
	{
		if (planes == null)
		{
			planes = new List<PlayerShip>();
		}
		planes.Add(pp);
	}

	/// <summary>
	/// Wraps the index with %, so 5 with three ships returns index 2. A negative i yields a
	/// negative remainder in C#, so callers must pass i of 0 or more.
	/// </summary>
	public static PlayerShip GetPlayerPlane(int i)
	{
		if (planes != null)
		{
			return planes[i % planes.Count];
		}
		return null;
	}

	/// <summary>
	/// Compares by reference and returns -1 for a null list, a null ship or a ship not in the list.
	/// </summary>
	public static int GetPlaneIndex(PlayerShip pp)
	{
		if (planes == null)
		{
			return -1;
		}
		if (pp == null)
		{
			return -1;
		}
		for (int i = 0; i < planes.Count; i++)
		{
			if (planes[i] == pp)
			{
				return i;
			}
		}
		return -1;
	}

	public static PlayerShip GetPlayerPlane(GameObject prefab)
	{
		if (planes == null)
		{
			return null;
		}
		foreach (PlayerShip plane in planes)
		{
			if (plane != null && plane.GetPrefab() == prefab)
			{
				return plane;
			}
		}
		return null;
	}

	public static PlayerShip GetPlayerPlane(string prefabID)
	{
		if (planes == null)
		{
			return null;
		}
		foreach (PlayerShip plane in planes)
		{
			if (plane != null && plane.GetPrefabID() == prefabID)
			{
				return plane;
			}
		}
		return null;
	}

	public static int GetPlanesCount()
	{
		if (planes == null)
		{
			return 0;
		}
		return planes.Count;
	}

	/// <summary>
	/// Stops counting at the second transporter; true only when exactly one ship qualifies.
	/// </summary>
	public static bool HasOnlyOneTransporter()
	{
		if (planes == null)
		{
			return false;
		}
		int transporterCount = 0;
		foreach (PlayerShip plane in planes)
		{
			if (plane != null && ShipsManager.IsPlayerTransporter(plane.shipID))
			{
				transporterCount++;
				if (transporterCount > 1)
				{
					return false;
				}
			}
		}
		return transporterCount == 1;
	}

	public static bool IsInitialized()
	{
		return initialized;
	}

	/// <summary>
	/// ResetValues must run before Load so that subsystems start empty when no save exists; Load
	/// then fills them from the current campaign's key.
	/// </summary>
	public static void Init()
	{
		ResetValues();
		Load();
	}

	public static void SetPlayerPosition(string fleetID)
	{
		Fleet fleetByID = FleetManager.GetFleetByID(fleetID);
		spacePosition = fleetByID.GetPosition();
	}

	/// <summary>
	/// Adds the ship and, when the base ship view exists, loads it there so it shows without a
	/// reload.
	/// </summary>
	public static void AddInAppShip(string prefabID)
	{
		PlayerShip playerShip = AddShip(ShipsManager.GetShipID(prefabID));
		if (playerShip != null && PlayerShipsInBase.instance != null)
		{
			PlayerShipsInBase.LoadPlane(playerShip);
		}
	}

	/// <summary>
	/// New ships join the flying group (state 1) and take the current dock fleet when the player is
	/// in a hangar, or no fleet otherwise.
	/// </summary>
	public static PlayerShip AddShip(eShip shipID)
	{
		PlayerShip playerShip = CreatePlayerPlane(shipID, "");
		AddPlayerPlane(playerShip);
		if (IsInBase())
		{
			playerShip.dockFleetID = GetDockFleetID();
		}
		else
		{
			playerShip.dockFleetID = "";
		}
		playerShip.state = 1;
		return playerShip;
	}

	/// <summary>
	/// Ships added to a station get state 0, so they stay there and do not follow JumpTo or
	/// DockToFleetID.
	/// </summary>
	public static PlayerShip AddShipToStation(eShip shipID, string fleetID)
	{
		PlayerShip playerShip = CreatePlayerPlane(shipID, fleetID);
		AddPlayerPlane(playerShip);
		playerShip.state = 0;
		return playerShip;
	}

	/// <summary>
	/// Throws if planes is null; otherwise removing a ship not in the list does nothing.
	/// </summary>
	public static void RemoveShip(PlayerShip pp)
	{
		planes.Remove(pp);
	}

	/// <summary>
	/// shipID is set before InitUpgrades and InitHP run. The ship leaves with state 1, and callers
	/// overwrite the state as needed.
	/// </summary>
	public static PlayerShip CreatePlayerPlane(eShip shipID, string fleetID)
	{
		PlayerShip playerShip = new PlayerShip();
		playerShip.shipID = shipID;
		playerShip.InitUpgrades();
		playerShip.InitHP();
		playerShip.DockToFleet(fleetID);
		playerShip.state = 1;
		return playerShip;
	}

	/// <summary>
	/// Puts every runtime field and every subsystem back to a fresh campaign. LoadSave and
	/// DeleteSave call it, so a failed load still leaves a consistent empty state.
	/// </summary>
	private static void ResetValues()
	{
		campaignSaveUID = 0u;
		startCampaignSaveAppVersion = "";
		startCampaignSaveDate = "";
		campaignChangesCounter = 0;
		score = 0;
		finished = false;
		FinishedChapter = 0;
		CurrentChapter = 0;
		time = 0;
		spacePosition = new Vector3(2900f, -1600f, 0f);
		planes = null;
		dockFleetID = "";
		tempStorageShipParts = 0;
		Tutorial.Reset();
		GoldManager.Reset();
		// While the logic editor is valid, the current star system and the space map are kept, so
		// editor sessions are not wiped.
		if (!LogicEditorManager.IsValid())
		{
			currentStarSystemID = "";
			SpaceMap.Reset();
		}
		LogicManager.Reset();
		ShopManager.Reset();
		FactoryManager.Reset();
		Nations.Reset();
		TransportLines.Reset();

		FleetColor.Init();
		ProtectFleet.Init();
		FleetMapSelection.Init();
		ExpanseModule.Init();
		QuestLog.Reset();
		Relations.Init();
		Reputation.Init();
		Quest.Init();
		CorporateStory.Reset();
		JumpGates.Init();
		JumpedWormholes.Reset();
		Skills.Init();
		StationsForSell.Init();
		War.Reset();
		initialized = true;
	}

	/// <summary>
	/// Clears cdata in place, keeping the same list objects, so lists returned earlier by the
	/// getters stay valid but now empty.
	/// </summary>
	private static void ResetCommonValues()
	{
		// Raised for the duration of the reset so the campaign reload below does not receive the
		// list getters' real data.
		isInitializingCommon = true;
		commonDataInitialized = false;
		cdata.commonSaveUID = 0u;
		cdata.cloudSaveUserID = 0u;
		cdata.startCommonSaveAppVersion = "";
		cdata.startCommonSaveDate = "";
		cdata.commonChangesCounter = 0;
		// Default
		cdata.currentCampaignId = "2";
		cdata.startedCampaignsIds.Clear();
		cdata.showAds = true;
		cdata.autoDocking = false;
		cdata.customization = false;
		cdata.lastUsedFreeBonusItem = 0;
		cdata.inAppPurchasesLog.Clear();
		cdata.addPromoSku.Clear();
		cdata.purchasedPlanes.Clear();
		cdata.editorCampaignsIds.Clear();
		cdata.downloadedCampaignsIds.Clear();
		cdata.customCampaignRatedDifficulty.Clear();
		cdata.customCampaignRatedRating.Clear();
		cdata.customCampaignFinished.Clear();
		cdata.customCampaignResultsForSend.Clear();
		cdata.deletedEditorCampaignsIds.Clear();
		cdata.deletedCampaignsSavesUIDs.Clear();
		cdata.customizedShipColors.Clear();
		// Campaign data is reloaded after the ids are cleared, and the current campaign is then
		// set from the default id.
		Campaign.ReloadSocial();
		Campaign.SetCurrent(cdata.currentCampaignId);
		isInitializingCommon = false;
	}

	/// <summary>
	/// The key depends on both the current campaign and whether the level editor is testing, so a
	/// test session never overwrites the real save.
	/// </summary>
	public static string GetSaveKey()
	{
		return GetSaveKey(Campaign.CurrentId);
	}

	public static string GetSaveKey(string s)
	{
		return GetSaveKey(s, LevelEditor.Project.IsTesting);
	}

	/// <summary>
	/// Example: id "7" gives "SaveLogic_7", or "SaveLogic_7_testing" in editor testing.
	/// </summary>
	public static string GetSaveKey(string s, bool editorTesting)
	{
		return "SaveLogic_" + s + (editorTesting ? "_testing" : "");
	}

	/// <summary>
	/// The testing suffix is used when either the editor is testing or the caller asks for it.
	/// </summary>
	public static void DeleteSave(bool editorTesting = false)
	{
		DeleteSave(Campaign.CurrentId, LevelEditor.Project.IsTesting || editorTesting);
	}

	/// <summary>
	/// Loads common data first because the deletion records and the started list live there. After
	/// writing both stores it resets the runtime state and asks the cloud controller to upload the
	/// changed local save.
	/// </summary>
	public static void DeleteSave(string id, bool editorTesting = false)
	{
		if (DevLog.active)
		{
			DevLog.Log("Player: DeleteSave " + id);
		}
		LoadCommon();
		string saveKey = GetSaveKey(id, editorTesting);
		if (SaveWrapper.HasKey(saveKey))
		{
			// Only the save UID is needed; a mismatched version leaves it 0.
			GetSaveInfo(SaveWrapper.GetString(saveKey), out var _saveUID, out var _, out var _, out var _, out var _, out var _, out var _, out var _, out var _, out var _, out var _, out var _);
			// Test saves are not recorded, since they never go to the cloud and the merge never
			// compares them.
			if (!editorTesting)
			{
				cdata.deletedCampaignsSavesUIDs.Add(new ValStringUInt(id, _saveUID));
				RaiseCommonChangesCounter();
			}
			SaveWrapper.DeleteKey(saveKey);
		}
		// Removes only the first matching entry.
		for (int i = 0; i < cdata.startedCampaignsIds.Count; i++)
		{
			if (cdata.startedCampaignsIds[i] == id)
			{
				cdata.startedCampaignsIds.RemoveAt(i);
				RaiseCommonChangesCounter();
				break;
			}
		}
		SaveCommon();
		SaveWrapper.Save();
		ResetValues();
		CloudSave_Controller.Instance.TrySendChangedLocalSave();
	}

	/// <summary>
	/// Returns 0, 0 and false when the campaign has no save or its version does not match.
	/// </summary>
	public static void GetCampaignSaveInfo(string id, out int _time, out int _score, out bool _finished)
	{
		_time = 0;
		_score = 0;
		_finished = false;
		if (SaveWrapper.HasKey(GetSaveKey(id)))
		{
			GetSaveInfo(SaveWrapper.GetString(GetSaveKey(id)), out var _, out var _, out var _, out var _, out var _, out var _, out var _, out var _, out _time, out _score, out var _, out _finished);
		}
	}

	/// <summary>
	/// Reads the campaign name, save date and time from a campaign save for the cloud preview.
	/// </summary>
	private static void GetSaveInfo(string save, out string _name, out string _saveDate, out int _time)
	{
		GetSaveInfo(save, out var _, out var _, out var _, out var _, out _saveDate, out var _ , out _name, out var _, out _time, out var _, out var _, out var _);
	}

	/// <summary>
	/// Reads only the save UID and change counter, the values the cloud merge and CompareSave
	/// compare.
	/// </summary>
	private static void GetSaveInfo(string save, out uint _saveUID, out int _changesCounter)
	{
		GetSaveInfo(save, out _saveUID, out var _, out var _, out var _, out var _, out _changesCounter, out var _, out var _, out var _, out var _, out var _, out var _);
	}

	/// <summary>
	/// Splits the campaign save on ';', checks the version in field 0 and parses field 1, the
	/// '|'-separated info block. Throws if field 0 is not a number.
	/// </summary>
	private static void GetSaveInfo(string save, out uint _saveUID, out string _startAppVer, out string _startDate, out string _saveVer, out string _saveDate, out int _changesCounter, out string _name, out int _planes, out int _time, out int _score, out int _gold, out bool _finished)
	{
		_saveUID = 0u;
		_startAppVer = "";
		_startDate = "";
		_saveVer = "";
		_saveDate = "";
		_changesCounter = 0;
		_name = "";
		_planes = 0;
		_time = 0;
		_score = 0;
		_gold = 0;
		_finished = false;
		string[] parts = save.Split(';');
		int index = 0;
		if (campaignSaveVer != int.Parse(parts[index++]))
		{
			return;
		}
		GetSaveInfo2(parts[index++], out _saveUID, out _startAppVer, out _startDate, out _saveVer, out _saveDate, out _changesCounter, out _name, out _planes, out _time, out _score, out _gold, out _finished);
	}

	/// <summary>
	/// Field order inside the info block: UID, start app version, start date, app version, start
	/// marker, save date, end marker, change counter, name, ship count, time, score, gold, finished
	/// flag. Both markers are skipped.
	/// </summary>
	private static void GetSaveInfo2(string saveInfo, out uint _saveUID, out string _startAppVer, out string _startDate, out string _saveVer, out string _saveDate, out int _changesCounter, out string _name, out int _planes, out int _time, out int _score, out int _gold, out bool _finished)
	{
		_saveUID = 0u;
		_startAppVer = "";
		_startDate = "";
		_saveVer = "";
		_saveDate = "";
		_changesCounter = 0;
		_name = "";
		_planes = 0;
		_time = 0;
		_score = 0;
		_gold = 0;
		_finished = false;
		// A block with fewer than 6 parts returns the defaults set above.
		string[] parts = saveInfo.Split('|');
		if (parts.Length < 6)
		{
			return;
		}
		int index = 0;
		_saveUID = uint.Parse(parts[index++]);
		_startAppVer = parts[index++];
		_startDate = parts[index++];
		_saveVer = parts[index++];
		index++;
		_saveDate = parts[index++];
		index++;
		_changesCounter = int.Parse(parts[index++]);
		_name = parts[index++];
		_planes = int.Parse(parts[index++]);
		_time = int.Parse(parts[index++]);
		_score = int.Parse(parts[index++]);
		_gold = int.Parse(parts[index++]);
		_finished = int.Parse(parts[index++]) > 0;
	}

	/// <summary>
	/// Builds the '|'-separated info block. It fills the UID, start version and start date on first
	/// use, so they stay fixed for the whole campaign run.
	/// </summary>
	private static string GetSaveInfo()
	{
		// The UID is 1 plus (random 0..1 + second/60 + millisecond/1000) times 1e8, so it is at
		// least 1 and stays below about 3e8. Example: random 0.25, second 30 and millisecond 500
		// give 1 + 1.25e8 = 125000001.
		if (campaignSaveUID == 0)
		{
			campaignSaveUID = (uint)(1f + (UnityEngine.Random.Range(0f, 1f) + DateTime.Now.Second / 60f
					+ DateTime.Now.Millisecond / 1000f) * 1e+08f);
		}
		if (startCampaignSaveAppVersion == "")
		{
			startCampaignSaveAppVersion = GameConfig.GetApplicationVersion();
		}
		if (startCampaignSaveDate == "")
		{
			startCampaignSaveDate = DateTime.Now.ToString("s");
		}
		// The save date sits between the <!SAVE_DATE and SAVE_DATE!> markers so Save can cut it
		// out when comparing. Any '|' or ';' in the name becomes a space so the splits stay
		// aligned.
		return campaignSaveUID + "|" + startCampaignSaveAppVersion + "|" + startCampaignSaveDate + "|" + GameConfig.GetApplicationVersion() + "|<!SAVE_DATE|" + DateTime.Now.ToString("s") + "|SAVE_DATE!>|" + campaignChangesCounter + "|" + CampaignLocalization.GetName(Campaign.CurrentId).Replace("|", " ").Replace(";", " ") + "|" + ((planes != null) ? planes.Count : 0) + "|" + time + "|" + score + "|" + GoldManager.Get() + "|"
			+ (finished ? "1" : "0");
	}

	/// <summary>
	/// Field order: version, info block, score, finished, current chapter, finished chapter, x, y,
	/// time, star system, dock fleet, ship parts, tutorial step, wormhole flag, four zero fields,
	/// ship count, one field per ship, then the subsystem strings. LoadSave and LoadTestingSave
	/// must read the same order.
	/// </summary>
	public static string GetSaveString()
	{
		string saveString = campaignSaveVer + ";";
		string saveInfo = GetSaveInfo();
		saveString += saveInfo + ";";
		saveString = saveString + score + ";";
		saveString += (finished ? "1;" : "0;");
		saveString = saveString + CurrentChapter + ";";
		saveString = saveString + FinishedChapter + ";";
		// Position is stored truncated to whole numbers, so 12.7 reloads as 12.
		saveString = saveString + (int)spacePosition.x + ";";
		saveString = saveString + (int)spacePosition.y + ";";
		saveString = saveString + time + ";";
		saveString = saveString + currentStarSystemID + ";";
		saveString = saveString + dockFleetID + ";";
		saveString = saveString + tempStorageShipParts + ";";
		saveString = saveString + Tutorial.GetStep()+ ";";
		saveString = saveString + (SpaceMap.CanShowWormholes() ? "1;" : "0;");
		// Four fixed zero fields keep later positions stable; both loaders skip them.
		saveString = saveString + "0;";
		saveString = saveString + "0;";
		saveString = saveString + "0;";
		saveString = saveString + "0;";
		// The ship count comes before the ship strings so loaders know how many fields to consume
		// or skip.
		int planeIndex = 0;
		if (planes == null)
		{
			saveString += "0;";
		}
		else
		{
			saveString = saveString + planes.Count + ";";
			for (planeIndex = 0; planeIndex < planes.Count; planeIndex++)
			{
				saveString = saveString + planes[planeIndex].GetSaveString() + ";";
			}
		}
		// Each subsystem string takes exactly one field, so subsystem strings must not contain
		// ';'.
		saveString = saveString + FleetManager.GetSaveString() + ";";
		saveString = saveString + LogicManager.GetSaveString() + ";";
		saveString = saveString + DockingPermission.GetSaveString() + ";";
		saveString = saveString + ShopManager.GetSaveString() + ";";
		saveString = saveString + FactoryManager.GetSaveString() + ";";
		saveString = saveString + GoldManager.GetSaveString() + ";";
		saveString = saveString + Relations.GetSaveString() + ";";
		saveString = saveString + Reputation.GetSaveString() + ";";
		saveString = saveString + QuestLog.GetSaveString() + ";";
		saveString = saveString + Quest.GetSaveString() + ";";
		saveString = saveString + CorporateStory.GetSaveString() + ";";
		saveString = saveString + Nations.GetSaveString() + ";";
		saveString = saveString + TransportLines.GetSaveString() + ";";
		saveString = saveString + FleetColor.GetSaveString() + ";";
		saveString = saveString + FleetMapSelection.GetSaveString() + ";";
		saveString = saveString + ExpanseModule.GetSaveString() + ";";
		saveString = saveString + JumpedWormholes.GetSaveString() + ";";
		saveString = saveString + JumpGates.GetSaveString() + ";";
		saveString = saveString + Skills.GetSaveString() + ";";
		saveString = saveString + ProtectFleet.GetSaveString() + ";";
		saveString = saveString + StationsForSell.GetSaveString() + ";";
		// No trailing ';' after the last field, so a save always splits into a known number of
		// fields.
		saveString += War.GetSaveString();
		return saveString;
	}

	public void SaveGame()
	{
		Save();
	}

	/// <summary>
	/// Writes the current campaign save and raises the change counters only when content other than
	/// the save date changed, then records the campaign as started and writes the common save.
	/// </summary>
	public static void Save()
	{
		if (quitting)
		{
			UnityEngine.Debug.LogError("Player.Save wywolany z OnDisable? nie mozna tego robic bo to moze byc wywolane przy quit gdy czesc obiektow juz jest skasowana");
			return;
		}
		// The previous save is read before building the new one; with no stored save it is "" and
		// any new content counts as a change.
		string previousSave = "";
		if (SaveWrapper.HasKey(GetSaveKey()))
		{
			previousSave = SaveWrapper.GetString(GetSaveKey());
		}
		// Cuts the marker and date up to the end marker from both strings, so a save differing
		// only in its timestamp is not counted as a change.
		int start = previousSave.IndexOf("<!SAVE_DATE");
		int end = previousSave.IndexOf("SAVE_DATE!>");
		if (start >= 0 && end >= 0)
		{
			previousSave = previousSave.Substring(0, start) + previousSave.Substring(end);
		}
		string saveString = GetSaveString();
		start = saveString.IndexOf("<!SAVE_DATE");
		end = saveString.IndexOf("SAVE_DATE!>");
		string currentSave;
		if (start >= 0 && end >= 0)
		{
			currentSave = saveString.Substring(0, start) + saveString.Substring(end);
		}
		else
		{
			currentSave = saveString;
		}
		// The counter is bumped after building the string, so its value inside saveString is
		// patched in place below.
		if (currentSave != previousSave)
		{
			campaignChangesCounter++;
			// Skips past "SAVE_DATE!>|" to the change counter field and replaces the text up to
			// the next '|' with the new counter: "|SAVE_DATE!>|4|" becomes "|SAVE_DATE!>|5|".
			start = end + "SAVE_DATE!>|".Length;
			end = saveString.IndexOf('|', start);
			if (end >= 0)
			{
				currentSave = saveString;
				saveString = saveString.Substring(0, start) + campaignChangesCounter + saveString.Substring(end);
			}
			RaiseCommonChangesCounter();
		}
		SaveWrapper.SetString(GetSaveKey(), saveString);
		if (DevLog.active)
		{
			DevLog.Log("Player: Save id=" + Campaign.CurrentId + " " + MapText.GetDayTimeText(time) + " save=" + saveString.Replace("\n", " "));
		}
		// Test saves are kept out of the started list, so export, import and DeleteAllSaves never
		// see them.
		if (!LevelEditor.Project.IsTesting)
		{
			int campaignIndex = 0;
			while (campaignIndex < cdata.startedCampaignsIds.Count)
			{
				if (cdata.startedCampaignsIds[campaignIndex] == Campaign.CurrentId)
				{
					break;
				}
				campaignIndex++;
			}
			if (campaignIndex >= cdata.startedCampaignsIds.Count)
			{
				cdata.startedCampaignsIds.Add(Campaign.CurrentId);
			}
		}
		SaveCommon();
		SaveWrapper.Save();
	}

	/// <summary>
	/// Common data must be loaded first because it selects the current campaign, which fixes the
	/// save key.
	/// </summary>
	private static bool Load()
	{
		LoadCommon();
		return LoadSave();
	}

	public static bool HasSave()
	{
		return SaveWrapper.HasKey(GetSaveKey());
	}

	public static bool HasSave(string id)
	{
		return SaveWrapper.HasKey(GetSaveKey(id));
	}

	/// <summary>
	/// Loads only score, finished flag, finished chapter and the LogicManager field from a given
	/// save string, skipping every other field by the shared layout.
	/// </summary>
	public static bool LoadTestingSave(string s)
	{
		string[] parts = s.Split(';');
		int index = 0;
		if (campaignSaveVer != int.Parse(parts[index++]))
		{
			return false;
		}
		// Skips the info block.
		index++;
		score = int.Parse(parts[index++]);
		finished = parts[index++] != "0";
		index++;
		FinishedChapter = int.Parse(parts[index++]);
		// These twelve skips pass position, time, ids, parts, tutorial step, wormhole flag and the
		// four zero fields, landing on the ship count.
		index++;
		index++;
		index++;
		index++;
		index++;
		index++;
		index++;
		index++;
		index++;
		index++;
		index++;
		index++;
		// Skips one field per ship, then FleetManager's field, to reach LogicManager's field.
		int planeCount = int.Parse(parts[index++]);
		index += planeCount;
		index++;
		LogicManager.LoadFromString(parts[index++], true);
		return true;
	}

	/// <summary>
	/// Reset happens first, so a missing save or a wrong version returns false with a fresh
	/// campaign in place. The world is built before any subsystem parses its field.
	/// </summary>
	private static bool LoadSave()
	{
		ResetValues();
		if (!SaveWrapper.HasKey(GetSaveKey()))
		{
			return false;
		}
		SpaceMap.BuildWorld();
		string[] parts = SaveWrapper.GetString(GetSaveKey()).Split(';');
		int index = 0;
		if (campaignSaveVer != int.Parse(parts[index++]))
		{
			return false;
		}
		string _name;
		string _saveVer;
		string _saveDate;
		// Restores the UID, start version, start date and change counter, so the next Save
		// continues the same campaign run.
		GetSaveInfo2(parts[index++], out campaignSaveUID, out startCampaignSaveAppVersion, out startCampaignSaveDate, out _saveVer, out _saveDate, out campaignChangesCounter, out _name, out var _, out var _, out var _, out var _, out var _);
		score = int.Parse(parts[index++]);
		finished = parts[index++] != "0";
		CurrentChapter = int.Parse(parts[index++]);
		FinishedChapter = int.Parse(parts[index++]);
		spacePosition.x = int.Parse(parts[index++]);
		spacePosition.y = int.Parse(parts[index++]);
		time = int.Parse(parts[index++]);
		currentStarSystemID = parts[index++];
		dockFleetID = parts[index++];
		tempStorageShipParts = int.Parse(parts[index++]);
		Tutorial.SetStep(int.Parse(parts[index++]));
		// Only the exact "1" shows wormholes; anything else hides them.
		if (parts[index++] == "1")
		{
			SpaceMap.ShowWormholes();
		}
		else
		{
			SpaceMap.HideWormholes();
		}
		// Skips the four zero fields.
		index++;
		index++;
		index++;
		index++;
		// With a count of 0, planes stays null from ResetValues.
		int planeCount = int.Parse(parts[index++]);
		if (planeCount > 0)
		{
			planes = new List<PlayerShip>(planeCount);
			for (int i = 0; i < planeCount; i++)
			{
				PlayerShip playerShip = new PlayerShip();
				playerShip.LoadFromString(parts[index++]);
				planes.Add(playerShip);
			}
		}
		FleetManager.LoadFromString(parts[index++]);
		LogicManager.LoadFromString(parts[index++]);
		DockingPermission.LoadFromString(parts[index++]);
		ShopManager.LoadFromString(parts[index++]);
		FactoryManager.LoadFromString(parts[index++]);
		GoldManager.LoadFromString(parts[index++]);
		Relations.LoadFromString(parts[index++]);
		Reputation.LoadFromString(parts[index++]);
		QuestLog.LoadFromString(parts[index++]);
		Quest.LoadFromString(parts[index++]);
		CorporateStory.LoadFromString(parts[index++]);
		Nations.LoadFromString(parts[index++]);
		TransportLines.LoadFromString(parts[index++]);
		FleetColor.LoadFromString(parts[index++]);
		FleetMapSelection.LoadFromString(parts[index++]);
		ExpanseModule.LoadFromString(parts[index++]);
		JumpedWormholes.LoadFromString(parts[index++]);
		JumpGates.LoadFromString(parts[index++]);
		Skills.LoadFromString(parts[index++]);
		ProtectFleet.LoadFromString(parts[index++]);
		StationsForSell.LoadFromString(parts[index++]);
		// A string that ends after the StationsForSell field loads without the War field.
		if (index == parts.Length)
		{
			initialized = true;
			return true;
		}
		War.LoadFromString(parts[index++]);
		initialized = true;
		return true;
	}

	/// <summary>
	/// Used after changes that should reach the cloud right away rather than on the next scheduled
	/// upload.
	/// </summary>
	public static void SaveImmediatelyAfterImportantChange()
	{
		Save();
		CloudSave_Controller.Instance.TrySendChangedLocalSave();
	}

	public static string GetCommonSaveKey()
	{
		return "Save_Common";
	}

	/// <summary>
	/// Builds a '|'-separated info field for the common save: device model with separators replaced
	/// by spaces, platform id, stored consent status or -1, and the motion check flag.
	/// GetCommonSaveInfo reads only the device model from it.
	/// </summary>
	private static string GetCommonSystemInfo()
	{
		return UnityEngine.SystemInfo.deviceModel.Replace(";", " ").Replace("|", " ")
			+ "|" + Platform.GetPlatformID()
			+ "|" + (PlayerPrefs.HasKey("AdsConsent__iOSATTStatus") ? PlayerPrefs.GetInt("AdsConsent__iOSATTStatus") : -1)
			+ "|" + (MUI_data.Get(eCheck.device_motion) ? "1" : "0");
	}

	/// <summary>
	/// With emptySaveUID, UID 0 is written and cdata's UID is left untouched; CompareSave treats a
	/// UID of 0 as the worse side. Otherwise a missing UID is drawn the same way as the campaign
	/// UID.
	/// </summary>
	private static string GetCommonSaveString(bool emptySaveUID)
	{
		string text = commonSaveVer + ";";
		if (!emptySaveUID && cdata.commonSaveUID == 0)
		{
			cdata.commonSaveUID = (uint)(1f + (UnityEngine.Random.Range(0f, 1f) + DateTime.Now.Second / 60f
					+ DateTime.Now.Millisecond / 1000f) * 1e+08f);
		}
		// The cloud user id is filled from the logged-in account only while it is 0, so once set
		// it stays with the save.
		if (cdata.cloudSaveUserID == 0)
		{
			cdata.cloudSaveUserID = CloudSave_UserSession.logged_account_id;
		}
		if (cdata.startCommonSaveAppVersion == "")
		{
			cdata.startCommonSaveAppVersion = GameConfig.GetApplicationVersion();
		}
		if (cdata.startCommonSaveDate == "")
		{
			cdata.startCommonSaveDate = DateTime.Now.ToString("s");
		}
		// Field order: version, UID, cloud user, start version, start date, app version, save
		// date, system info, change counter, current campaign, then count-prefixed lists.
		// LoadCommon and GetCommonSaveInfo depend on it.
		text = text + (emptySaveUID ? 0 : cdata.commonSaveUID) + ";";
		text = text + cdata.cloudSaveUserID + ";";
		text = text + cdata.startCommonSaveAppVersion + ";";
		text = text + cdata.startCommonSaveDate + ";";
		text = text + GameConfig.GetApplicationVersion() + ";";
		text = text + DateTime.Now.ToString("s") + ";";
		text = text + GetCommonSystemInfo() + ";";
		text = text + cdata.commonChangesCounter + ";";
		text = text + cdata.currentCampaignId + ";";
		text = text + cdata.startedCampaignsIds.Count + ";";
		for (int i = 0; i < cdata.startedCampaignsIds.Count; i++)
		{
			text = text + cdata.startedCampaignsIds[i] + ";";
		}
		text = text + (cdata.showAds ? 1 : 0) + ";";
		text = text + (cdata.autoDocking ? 1 : 0) + ";";
		text = text + (cdata.customization ? 1 : 0) + ";";
		text = text + cdata.lastUsedFreeBonusItem + ";";
		text = text + cdata.inAppPurchasesLog.Count + ";";
		for (int j = 0; j < cdata.inAppPurchasesLog.Count; j++)
		{
			text = text + cdata.inAppPurchasesLog[j] + ";";
		}
		text = text + cdata.addPromoSku.Count + ";";
		for (int k = 0; k < cdata.addPromoSku.Count; k++)
		{
			text = text + cdata.addPromoSku[k] + ";";
		}
		text = text + cdata.purchasedPlanes.Count + ";";
		for (int l = 0; l < cdata.purchasedPlanes.Count; l++)
		{
			text = text + cdata.purchasedPlanes[l] + ";";
		}
		text = text + cdata.editorCampaignsIds.Count + ";";
		for (int m = 0; m < cdata.editorCampaignsIds.Count; m++)
		{
			text = text + cdata.editorCampaignsIds[m] + ";";
		}
		text = text + cdata.downloadedCampaignsIds.Count + ";";
		for (int n = 0; n < cdata.downloadedCampaignsIds.Count; n++)
		{
			text = text + cdata.downloadedCampaignsIds[n] + ";";
		}
		// Dictionaries are written as a count followed by key and value fields.
		text = text + cdata.customCampaignRatedDifficulty.Count + ";";

		foreach (var item in cdata.customCampaignRatedDifficulty)
		{
			text = text + item.Key + ";";
			text = text + item.Value + ";";
		}

		text = text + cdata.customCampaignRatedRating.Count + ";";

		foreach (var item in cdata.customCampaignRatedRating)
		{
			text = text + item.Key + ";";
			text = text + item.Value + ";";
		}

		text = text + cdata.customCampaignFinished.Count + ";";
		for (int num = 0; num < cdata.customCampaignFinished.Count; num++)
		{
			text = text + cdata.customCampaignFinished[num] + ";";
		}

		text = text + cdata.customCampaignResultsForSend.Count + ";";
		foreach (var item in cdata.customCampaignResultsForSend)
		{
			text = text + item.Key + ";";
			text = text + item.Value + ";";
		}

		text = text + cdata.deletedEditorCampaignsIds.Count + ";";
		for (int n = 0; n < cdata.deletedEditorCampaignsIds.Count; n++)
		{
			text = text + cdata.deletedEditorCampaignsIds[n] + ";";
		}
		text = text + cdata.deletedCampaignsSavesUIDs.Count + ";";
		for (int n = 0; n < cdata.deletedCampaignsSavesUIDs.Count; n++)
		{
			text = text + cdata.deletedCampaignsSavesUIDs[n].sval + ";";
			text = text + cdata.deletedCampaignsSavesUIDs[n].uval + ";";
		}

		text = text + cdata.customizedShipColors.Count + ";";
		for (int n = 0; n < cdata.customizedShipColors.Count; n++)
		{
			// Color channels use three decimals and the invariant culture, so a comma decimal
			// separator never ends up in the ';'-separated text; 0.12345 is stored as "0.123".
			text = text + cdata.customizedShipColors[n].r.ToString("0.000", CultureInfo.InvariantCulture) + ";";
			text = text + cdata.customizedShipColors[n].g.ToString("0.000", CultureInfo.InvariantCulture) + ";";
			text = text + cdata.customizedShipColors[n].b.ToString("0.000", CultureInfo.InvariantCulture) + ";";
			text = text + cdata.customizedShipColors[n].a.ToString("0.000", CultureInfo.InvariantCulture) + ";";
		}
		return text;
	}

	public static bool HasCommonSave()
	{
		return SaveWrapper.HasKey(GetCommonSaveKey());
	}
	
	/// <summary>
	/// Writes the common save and flushes storage. The change counter is not raised here; callers
	/// raise it first when the change should count for the cloud.
	/// </summary>
	private static void SaveCommon()
	{
		if (quitting)
		{
			UnityEngine.Debug.LogError("Player.Save wywolany z OnDisable? nie mozna tego robic bo to moze byc wywolane przy quit gdy czesc obiektow juz jest skasowana");
			return;
		}
		string commonSaveString = GetCommonSaveString(emptySaveUID: false);
		SaveWrapper.SetString(GetCommonSaveKey(), commonSaveString);
		SaveWrapper.Save();
		if (DevLog.active)
		{
			DevLog.Log("Player: SaveCommon commonChangesCounter=" + cdata.commonChangesCounter + " save=" + commonSaveString);
		}
	}

	/// <summary>
	/// Reads only the fields the cloud code needs: UID, cloud user id, change counter and device
	/// model. Fewer than 10 fields or a version mismatch leave all outputs at their defaults.
	/// </summary>
	private static void GetCommonSaveInfo(string commonSave, out uint _commonSaveUID, out uint _cloudSaveUserID, out int _changesCounter, out string _deviceModel)
	{
		_commonSaveUID = 0u;
		_cloudSaveUserID = 0u;
		_changesCounter = 0;
		_deviceModel = "";
		string[] parts = commonSave.Split(';');
		if (parts.Length < 10)
		{
			return;
		}
		int index = 0;
		if (commonSaveVer != int.Parse(parts[index++]))
		{
			return;
		}
		_commonSaveUID = uint.Parse(parts[index++]);
		_cloudSaveUserID = uint.Parse(parts[index++]);
		// Skips the start version, start date, app version and save date.
		index++;
		index++;
		index++;
		index++;
		// Device model is the first '|' part of the system info field.
		string[] systemInfo = parts[index++].Split('|');
		if (systemInfo.Length != 0)
		{
			_deviceModel = systemInfo[0];
		}
		_changesCounter = int.Parse(parts[index++]);
	}

	/// <summary>
	/// Resets cdata, then fills it from storage. The initialized flag is set before parsing, so any
	/// nested call during the campaign reload below returns at once.
	/// </summary>
	private static void LoadCommon()
	{
		if (commonDataInitialized)
		{
			return;
		}
		ResetCommonValues();
		// Without a stored common save, or with a short or wrong-version one, cdata keeps the
		// reset defaults.
		commonDataInitialized = true;
		if (!SaveWrapper.HasKey(GetCommonSaveKey()))
		{
			return;
		}
		string[] array = SaveWrapper.GetString(GetCommonSaveKey()).Split(';');
		if (array.Length < 10)
		{
			return;
		}
		int num = 0;
		if (commonSaveVer != int.Parse(array[num++]))
		{
			return;
		}
		// The loading flag makes the list getters return empty lists while cdata is only partly
		// filled.
		isInitializingCommon = true;
		cdata.commonSaveUID = uint.Parse(array[num++]);
		cdata.cloudSaveUserID = uint.Parse(array[num++]);
		cdata.startCommonSaveAppVersion = array[num++];
		cdata.startCommonSaveDate = array[num++];
		// Skips app version, save date and system info.
		num++;
		num++;
		num++;
		cdata.commonChangesCounter = int.Parse(array[num++]);
		cdata.currentCampaignId = array[num++];
		int num2 = int.Parse(array[num++]);
		for (int i = 0; i < num2; i++)
		{
			cdata.startedCampaignsIds.Add(array[num++]);
		}
		cdata.showAds = int.Parse(array[num++]) > 0;
		cdata.autoDocking = int.Parse(array[num++]) > 0;
		cdata.customization = int.Parse(array[num++]) > 0;
		cdata.lastUsedFreeBonusItem = int.Parse(array[num++]);
		num2 = int.Parse(array[num++]);
		for (int i = 0; i < num2; i++)
		{
			cdata.inAppPurchasesLog.Add(array[num++]);
		}
		num2 = int.Parse(array[num++]);
		for (int j = 0; j < num2; j++)
		{
			cdata.addPromoSku.Add(array[num++]);
		}
		num2 = int.Parse(array[num++]);
		for (int k = 0; k < num2; k++)
		{
			cdata.purchasedPlanes.Add(array[num++]);
		}
		num2 = int.Parse(array[num++]);
		for (int l = 0; l < num2; l++)
		{
			cdata.editorCampaignsIds.Add(array[num++]);
		}
		num2 = int.Parse(array[num++]);
		for (int m = 0; m < num2; m++)
		{
			cdata.downloadedCampaignsIds.Add(array[num++]);
		}
		num2 = int.Parse(array[num++]);
		for (int n = 0; n < num2; n++)
		{
			long key = long.Parse(array[num++]);
			int value = int.Parse(array[num++]);
			cdata.customCampaignRatedDifficulty.Add(key, value);
		}
		num2 = int.Parse(array[num++]);
		for (int n = 0; n < num2; n++)
		{
			long key = long.Parse(array[num++]);
			int value = int.Parse(array[num++]);
			cdata.customCampaignRatedRating.Add(key, value);
		}

		num2 = int.Parse(array[num++]);
		for (int i4 = 0; i4 < num2; i4++)
		{
			long item = long.Parse(array[num++]);
			cdata.customCampaignFinished.Add(item);
		}

		num2 = int.Parse(array[num++]);
		for (int i4 = 0; i4 < num2; i4++)
		{
			long key = long.Parse(array[num++]);
			int value = int.Parse(array[num++]);
			cdata.customCampaignResultsForSend.Add(key, value);
		}
		num2 = int.Parse(array[num++]);
		for (int n = 0; n < num2; n++)
		{
			cdata.deletedEditorCampaignsIds.Add(array[num++]);
		}
		num2 = int.Parse(array[num++]);
		for (int n = 0; n < num2; n++)
		{
			string sval = array[num++];
			uint uval = uint.Parse(array[num++]);
			cdata.deletedCampaignsSavesUIDs.Add(new ValStringUInt(sval, uval));
		}

		num2 = int.Parse(array[num++]);
		for (int n = 0; n < num2; n++)
		{
			Color item;
			item.r = float.Parse(array[num++], NumberStyles.Any, CultureInfo.InvariantCulture);
			item.g = float.Parse(array[num++], NumberStyles.Any, CultureInfo.InvariantCulture);
			item.b = float.Parse(array[num++], NumberStyles.Any, CultureInfo.InvariantCulture);
			item.a = float.Parse(array[num++], NumberStyles.Any, CultureInfo.InvariantCulture);
			cdata.customizedShipColors.Add(item);
		}

		// A social campaign whose project key "LEP"+id is missing falls back to the default id
		// before it is made current.
		isInitializingCommon = false;
		if (Campaign.GetType(cdata.currentCampaignId) == Campaign.Type.Social && !SaveWrapper.HasKey("LEP" + cdata.currentCampaignId))
		{
			cdata.currentCampaignId = "2";
		}
		Campaign.ReloadSocial();
		Campaign.SetCurrent(cdata.currentCampaignId);
	}

	/// <summary>
	/// Deletes the editor and downloaded projects, the common save and every started campaign save,
	/// then resets both runtime and common data. The cloud is told about the deletion only when
	/// asked.
	/// </summary>
	public static void DeleteAllSaves(bool deleteOnCloud)
	{
		LoadCommon();
		for (int i = 0; i < cdata.editorCampaignsIds.Count; i++)
		{
			string projectKey = "LEP" + cdata.editorCampaignsIds[i];
			if (SaveWrapper.HasKey(projectKey))
			{
				SaveWrapper.DeleteKey(projectKey);
			}
			projectKey += "_CHANGES";
			if (SaveWrapper.HasKey(projectKey))
			{
				SaveWrapper.DeleteKey(projectKey);
			}
		}
		for (int j = 0; j < cdata.downloadedCampaignsIds.Count; j++)
		{
			string projectKey = "LEP" + cdata.downloadedCampaignsIds[j];
			if (SaveWrapper.HasKey(projectKey))
			{
				SaveWrapper.DeleteKey(projectKey);
			}
		}
		// The common save key is removed after the loops above, which still read the lists from
		// the in-memory cdata.
		if (SaveWrapper.HasKey(GetCommonSaveKey()))
		{
			SaveWrapper.DeleteKey(GetCommonSaveKey());
		}
		// GetSaveKey includes the testing suffix when the editor is testing, so only saves under
		// the active suffix are removed.
		for (int k = 0; k < cdata.startedCampaignsIds.Count; k++)
		{
			string saveKey = GetSaveKey(cdata.startedCampaignsIds[k]);
			if (SaveWrapper.HasKey(saveKey))
			{
				SaveWrapper.DeleteKey(saveKey);
			}
		}
		SaveWrapper.Save();
		ResetValues();
		ResetCommonValues();
		CloudSave_Controller.ResetLastSendTime();
		if (deleteOnCloud)
		{
			CloudSave_Controller.Instance.TrySendDeletedSave();
		}
	}

	/// <summary>
	/// Only changes memory; the value is stored on the next SaveCommon and applied by
	/// LoadCurrentCampaign.
	/// </summary>
	public static void SetCurrentCampaign(string id)
	{
		cdata.currentCampaignId = id;
	}

	/// <summary>
	/// Makes the chosen campaign current and reloads runtime state from its save.
	/// </summary>
	public static void LoadCurrentCampaign()
	{
		Campaign.SetCurrent(cdata.currentCampaignId);
		Init();
	}

	/// <summary>
	/// The counter is the common save's "newer than" value in CompareSave. Callers raise it for
	/// changes meant to sync and can ask for an immediate save.
	/// </summary>
	public static void RaiseCommonChangesCounter(bool save = false)
	{
		cdata.commonChangesCounter++;
		if (save)
		{
			SaveCommon();
		}
	}

	/// <summary>
	/// These purchase setters raise the counter but do not save; the flag is stored with the next
	/// SaveCommon.
	/// </summary>
	public static void SetPurchasedRemovedAds()
	{
		cdata.showAds = false;
		RaiseCommonChangesCounter();
	}

	/// <summary>
	/// A no-ads platform returns true, and test ad mode returns false before purchases are even
	/// loaded.
	/// </summary>
	public static bool HasRemovedAds()
	{
		if (Platform.noAds)
		{
			return true;
		}
		if (AdsManager.testMode)
		{
			return false;
		}
		LoadCommon();
		return !cdata.showAds;
	}

	public static void SetPurchasedAutoDocking()
	{
		cdata.autoDocking = true;
		RaiseCommonChangesCounter();
	}

	public static bool HasAutoDockingSku()
	{
		LoadCommon();
		return true;
	}

	public static bool HasAutoDockingUnlocked()
	{
		return HasAutoDockingSku();
	}

	public static void SetPurchasedCustomization()
	{
		cdata.customization = true;
		RaiseCommonChangesCounter();
	}

	public static bool HasCustomization()
	{
		LoadCommon();
		return Platform.inappsForGold || cdata.customization;
	}

	/// <summary>
	/// Bonus items are ordered by id: with last used 3, id 2 counts as used and id 4 does not.
	/// </summary>
	public static bool HaveUsedFreeBonusItem(int id)
	{
		return id <= cdata.lastUsedFreeBonusItem;
	}

	/// <summary>
	/// Overwrites without comparing, so a lower id also moves the marker back, and the counter is
	/// not raised.
	/// </summary>
	public static void SetUsedFreeBonusItem(int id)
	{
		cdata.lastUsedFreeBonusItem = id;
	}

	/// <summary>
	/// The log entry is "sku|tag|0|time" in base64; only the sku before the first '|' is compared
	/// later.
	/// </summary>
	public static void AddInAppPurchaseLog(string sku)
	{
		string text = "STEAM_WIN";
		string s = sku + "|" + text + "|" + 0 + "|" + time;
		cdata.inAppPurchasesLog.Add(CloudSave_Utils.EncodeBase64(s));
	}

	public static List<string> GetInAppPurchaseLog()
	{
		return cdata.inAppPurchasesLog;
	}

	/// <summary>
	/// Decodes each log entry and matches the text before the first '|' against sku.
	/// </summary>
	public static bool HaveInAppPurchase(string sku)
	{
		for (int i = 0; i < cdata.inAppPurchasesLog.Count; i++)
		{
			string text = CloudSave_Utils.DecodeBase64(cdata.inAppPurchasesLog[i]);
			int num = text.IndexOf('|');
			if (num >= 0 && sku == text.Substring(0, num))
			{
				return true;
			}
		}
		return false;
	}

	public static bool HaveAnyInAppPurchases()
	{
		LoadCommon();
		if (cdata.inAppPurchasesLog.Count > 0)
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Clears purchase state and writes it without raising the change counter.
	/// </summary>
	public static void DevTestResetInAppPurchases()
	{
		cdata.inAppPurchasesLog.Clear();
		cdata.showAds = true;
		cdata.autoDocking = false;
		cdata.customization = false;
		cdata.purchasedPlanes.Clear();
		SaveCommon();
	}

	/// <summary>
	/// Ignores a sku already present, so the list has no duplicates from this path.
	/// </summary>
	public static void AddPurchasedPlaneSku(string sku)
	{
		LoadCommon();
		if (HavePurchasedPlaneSku(sku))
		{
			return;
		}
		cdata.purchasedPlanes.Add(sku);
		RaiseCommonChangesCounter();
		SaveCommon();
	}

	/// <summary>
	/// When purchases are made with gold, every sku counts as owned.
	/// </summary>
	public static bool HavePurchasedPlaneSku(string sku)
	{
		if (Platform.inappsForGold)
		{
			return true;
		}
		if (cdata.purchasedPlanes == null)
		{
			return false;
		}
		for (int i = 0; i < cdata.purchasedPlanes.Count; i++)
		{
			if (cdata.purchasedPlanes[i] == sku)
			{
				return true;
			}
		}
		return false;
	}

	public static List<string> GetPurchasedPlanes()
	{
		return cdata.purchasedPlanes;
	}

	public static void AddPromoSku(string sku)
	{
		LoadCommon();
		cdata.addPromoSku.Add(sku);
		RaiseCommonChangesCounter();
		SaveCommon();
	}

	public static List<string> GetAddPromoSku()
	{
		return cdata.addPromoSku;
	}

	/// <summary>
	/// Removes only the first matching entry and saves only when something was removed.
	/// </summary>
	public static void RemovePromoSku(string sku)
	{
		for (int i = 0; i < cdata.addPromoSku.Count; i++)
		{
			if (cdata.addPromoSku[i] == sku)
			{
				cdata.addPromoSku.RemoveAt(i);
				RaiseCommonChangesCounter();
				SaveCommon();
				break;
			}
		}
	}

	/// <summary>
	/// Out-of-range indexes do nothing.
	/// </summary>
	public static void RemovePromoSku(int idx)
	{
		if (idx >= 0 && idx < cdata.addPromoSku.Count)
		{
			cdata.addPromoSku.RemoveAt(idx);
			RaiseCommonChangesCounter();
			SaveCommon();
		}
	}

	/// <summary>
	/// Returns 0 when no common save is stored or the stored one cannot be read.
	/// </summary>
	public static uint GetSaveCloudUserId()
	{
		if (!SaveWrapper.HasKey(GetCommonSaveKey()))
		{
			return 0u;
		}
		return GetSaveCloudUserId(SaveWrapper.GetString(GetCommonSaveKey()));
	}

	public static uint GetSaveCloudUserId(string commonSave)
	{
		GetCommonSaveInfo(commonSave, out var _, out var _cloudSaveUserID, out var _, out var _);
		return _cloudSaveUserID;
	}

	/// <summary>
	/// Packages the gameplay JSON plus every editor project and its "_CHANGES" companion as
	/// separate cloud saves with properties from the project utility.
	/// </summary>
	public static CloudSave_Saves ExportCloudSave()
	{
		CloudSave_Saves cloudSave_Saves = new CloudSave_Saves();
		LoadCommon();
		cloudSave_Saves.AddSave(CloudSave_Game.gameplaySaveName, ExportGameplayCloudSave());
		for (int i = 0; i < cdata.editorCampaignsIds.Count; i++)
		{
			string projectKey = "LEP" + cdata.editorCampaignsIds[i];
			if (SaveWrapper.HasKey(projectKey))
			{
				List<KeyValuePair<string, string>> saveCloudProperties = LevelEditor.ProjectUtility.GetSaveCloudProperties(cdata.editorCampaignsIds[i]);
				cloudSave_Saves.AddSave(projectKey, SaveWrapper.GetString(projectKey), saveCloudProperties);
			}
			projectKey += "_CHANGES";
			if (SaveWrapper.HasKey(projectKey))
			{
				List<KeyValuePair<string, string>> saveCloudProperties2 = LevelEditor.ProjectUtility.GetSaveCloudProperties(cdata.editorCampaignsIds[i] + "_CHANGES");
				cloudSave_Saves.AddSave(projectKey, SaveWrapper.GetString(projectKey), saveCloudProperties2);
			}
		}
		return cloudSave_Saves;
	}
	
	/// <summary>
	/// Builds one JSON object: the common save under "common", each started campaign save under its
	/// save key, and each downloaded project under its "LEP" key in base64.
	/// </summary>
	public static string ExportGameplayCloudSave()
	{
		JSON.JSONObject jSONObject = new JSON.JSONObject(JSON.JSONObject.Type.OBJECT);
		LoadCommon();
		string commonSave;
		if (SaveWrapper.HasKey(GetCommonSaveKey()))
		{
			commonSave = SaveWrapper.GetString(GetCommonSaveKey());
			// A common save written before login has cloud user 0. Saving now fills it from the
			// logged-in account, and the string is then read again.
			if (GetSaveCloudUserId(commonSave) == 0 && CloudSave_UserSession.logged_account_id != 0)
			{
				SaveCommon();
			}
			commonSave = SaveWrapper.GetString(GetCommonSaveKey());
		}
		else
		{
			// With no common save stored, the exported one has UID 0, so CompareSave rates it
			// worse than any save with a UID.
			commonSave = GetCommonSaveString(emptySaveUID: true);
		}
		jSONObject.AddField("common", commonSave);
		for (int i = 0; i < cdata.startedCampaignsIds.Count; i++)
		{
			string saveKey = GetSaveKey(cdata.startedCampaignsIds[i]);
			if (SaveWrapper.HasKey(saveKey))
			{
				jSONObject.AddField(saveKey, SaveWrapper.GetString(saveKey));
			}
		}
		for (int i = 0; i < cdata.downloadedCampaignsIds.Count; i++)
		{
			string projectKey = "LEP" + cdata.downloadedCampaignsIds[i];
			if (SaveWrapper.HasKey(projectKey))
			{
				string val = CloudSave_Utils.EncodeBase64(SaveWrapper.GetString(projectKey));
				jSONObject.AddField(projectKey, val);
			}
		}
		return jSONObject.Print();
	}

	/// <summary>
	/// Replaces local data with the cloud copy, then merges back local extras. Local campaign
	/// saves, downloaded projects, editor projects and common data are snapshotted first, since
	/// DeleteAllSaves wipes them.
	/// </summary>
	public static void ImportCloudSave(CloudSave_Saves saves)
	{
		LoadCommon();
		// Copies before DeleteAllSaves, whose ResetCommonValues would otherwise clear the
		// snapshot's shared lists.
		CommonData commonData = new CommonData(cdata);
		Dictionary<string, string> dictionary = new Dictionary<string, string>();
		for (int i = 0; i < cdata.startedCampaignsIds.Count; i++)
		{
			string saveKey = GetSaveKey(cdata.startedCampaignsIds[i]);
			if (SaveWrapper.HasKey(saveKey))
			{
				dictionary.Add(cdata.startedCampaignsIds[i], SaveWrapper.GetString(saveKey));
			}
		}
		Dictionary<string, string> dictionary2 = new Dictionary<string, string>();
		for (int i = 0; i < cdata.downloadedCampaignsIds.Count; i++)
		{
			string projectKey = "LEP" + cdata.downloadedCampaignsIds[i];
			if (SaveWrapper.HasKey(projectKey))
			{
				dictionary2.Add(cdata.downloadedCampaignsIds[i], SaveWrapper.GetString(projectKey));
			}
		}
		Dictionary<string, string> dictionary3 = new Dictionary<string, string>();
		for (int i = 0; i < cdata.editorCampaignsIds.Count; i++)
		{
			string projectKey = "LEP" + cdata.editorCampaignsIds[i];
			if (SaveWrapper.HasKey(projectKey))
			{
				dictionary3.Add(cdata.editorCampaignsIds[i], SaveWrapper.GetString(projectKey));
			}
			projectKey += "_CHANGES";
			if (SaveWrapper.HasKey(projectKey))
			{
				dictionary3.Add(cdata.editorCampaignsIds[i] + "_CHANGES", SaveWrapper.GetString(projectKey));
			}
		}
		
		// The cloud must not hear about this deletion, since the local data is replaced from it at
		// once.
		DeleteAllSaves(deleteOnCloud: false);
		// Writes every non-gameplay cloud save, such as editor projects, straight under its own
		// key.
		for (int i = 0; i < saves.GetSavesCount(); i++)
		{
			string saveName = saves.GetSaveName(i);
			if (saveName != CloudSave_Game.gameplaySaveName)
			{
				SaveWrapper.SetString(saveName, saves.GetSave(saveName));
			}
		}
		SaveWrapper.Save();
		// After this call cdata holds the cloud's common data, including its deletion records and
		// started list.
		ImportGameplayCloudSave(saves.GetSave(CloudSave_Game.gameplaySaveName));
		if (DevLog.active)
		{
			DevLog.Log("Player: ImportCloudSave commonChangesCounter=" + cdata.commonChangesCounter + " " + GetSavePreview(saves, includeDevice: false));
		}
		bool flag = false;

		// Local campaign saves before import: UID and change counter by campaign id.
		Dictionary<string, ValStringUIntInt> dictionary4 = new Dictionary<string, ValStringUIntInt>();
		foreach (KeyValuePair<string, string> item in dictionary)
		{
			GetSaveInfo(item.Value, out var _saveUID, out var _changesCounter);
			dictionary4.Add(item.Key, new ValStringUIntInt(item.Key, _saveUID, _changesCounter));
		}
		// Campaign saves after import, read from the cloud's started list; ids without a save get
		// UID 0 and counter 0.
		Dictionary<string, ValStringUIntInt> dictionary5 = new Dictionary<string, ValStringUIntInt>();
		for (int i = 0; i < cdata.startedCampaignsIds.Count; i++)
		{
			string saveKey2 = GetSaveKey(cdata.startedCampaignsIds[i]);
			uint saveUID = 0u;
			int changesCounter = 0;
			if (SaveWrapper.HasKey(saveKey2))
			{
				GetSaveInfo(SaveWrapper.GetString(saveKey2), out saveUID, out changesCounter);
			}
			dictionary5.Add(cdata.startedCampaignsIds[i], new ValStringUIntInt(cdata.startedCampaignsIds[i], saveUID, changesCounter));
		}
		// If the cloud belongs to another user or another common save UID, nothing local is merged
		// and the cloud copy stands as is.
		if (commonData.cloudSaveUserID != cdata.cloudSaveUserID || commonData.commonSaveUID != cdata.commonSaveUID)
		{
			return;
		}
		foreach (KeyValuePair<string, ValStringUIntInt> item2 in dictionary4)
		{
			// Social campaigns merge only when they are downloaded ones with the "Social__"
			// prefix.
			if (Campaign.GetType(item2.Key) == Campaign.Type.Social && !IsTypeDownloadedSocialCampaignId(item2.Key))
			{
				continue;
			}
			if (dictionary5.ContainsKey(item2.Key))
			{
				// A local save replaces the cloud one only for the same campaign run (equal UID)
				// with a higher change counter. For downloaded social campaigns the local project
				// text must also equal the imported one. Example: local UID 5 and counter 9
				// against cloud UID 5 and counter 7 keeps local.
				if (dictionary5[item2.Key].uval == item2.Value.uval && item2.Value.ival > dictionary5[item2.Key].ival && (!IsTypeDownloadedSocialCampaignId(item2.Key) || (dictionary2.ContainsKey(item2.Key) && cdata.downloadedCampaignsIds.Contains(item2.Key) && dictionary2[item2.Key] == SaveWrapper.GetString("LEP" + item2.Key))))
				{
					SaveWrapper.SetString(GetSaveKey(item2.Key), dictionary[item2.Key]);
					flag = true;
					if (DevLog.active)
					{
						DevLog.Log("Player: ImportCloudSave merged better campaign id=" + item2.Key);
					}
				}
			}
			else
			{
				// The cloud lacks this campaign: search its deletion records for the same id and
				// UID.
				int deletedIndex = 0;
				while (deletedIndex < cdata.deletedCampaignsSavesUIDs.Count && (!(cdata.deletedCampaignsSavesUIDs[deletedIndex].sval == item2.Value.sval) || cdata.deletedCampaignsSavesUIDs[deletedIndex].uval != item2.Value.uval))
				{
					deletedIndex++;
				}
				// Not deleted on the cloud, so the local save is restored. A downloaded social
				// campaign is restored only if its project was snapshotted, and the project is
				// written back as well.
				if (deletedIndex >= cdata.deletedCampaignsSavesUIDs.Count)
				{
					if (IsTypeDownloadedSocialCampaignId(item2.Key))
					{
						if (!dictionary2.ContainsKey(item2.Key))
						{
							continue;
						}
						if (!cdata.downloadedCampaignsIds.Contains(item2.Key))
						{
							cdata.downloadedCampaignsIds.Add(item2.Key);
						}
						SaveWrapper.SetString("LEP" + item2.Key, dictionary2[item2.Key]);
					}
					SaveWrapper.SetString(GetSaveKey(item2.Key), dictionary[item2.Key]);
					cdata.startedCampaignsIds.Add(item2.Key);
					flag = true;
					if (DevLog.active)
					{
						DevLog.Log("Player: ImportCloudSave restored local campaign id=" + item2.Key);
					}
				}
			}
		}
		// Editor projects present locally but missing from the cloud list come back unless the
		// cloud recorded them as deleted and as long as the project text was snapshotted.
		for (int i = 0; i < commonData.editorCampaignsIds.Count; i++)
		{
			int editorIndex = 0;
			while (editorIndex < cdata.editorCampaignsIds.Count && !(commonData.editorCampaignsIds[i] == cdata.editorCampaignsIds[editorIndex]))
			{
				editorIndex++;
			}
			if (editorIndex >= cdata.editorCampaignsIds.Count)
			{
				for (editorIndex = 0; editorIndex < cdata.deletedEditorCampaignsIds.Count && !(commonData.editorCampaignsIds[i] == cdata.deletedEditorCampaignsIds[editorIndex]); editorIndex++)
				{
				}
				if (editorIndex >= cdata.deletedEditorCampaignsIds.Count && dictionary3.ContainsKey(commonData.editorCampaignsIds[i]))
				{
					cdata.editorCampaignsIds.Add(commonData.editorCampaignsIds[i]);
					SaveWrapper.SetString("LEP" + commonData.editorCampaignsIds[i], dictionary3[commonData.editorCampaignsIds[i]]);
					if (dictionary3.ContainsKey(commonData.editorCampaignsIds[i] + "_CHANGES"))
					{
						SaveWrapper.SetString("LEP" + commonData.editorCampaignsIds[i] + "_CHANGES", dictionary3[commonData.editorCampaignsIds[i] + "_CHANGES"]);
					}
					flag = true;
					if (DevLog.active)
					{
						DevLog.Log("Player: ImportCloudSave restored local social campaign id=" + commonData.editorCampaignsIds[i]);
					}
				}
			}
		}

		// Purchase flags combine toward the purchased state: removed ads, auto docking and
		// customization stay on if either side had them.
		if (!commonData.showAds && cdata.showAds)
		{
			cdata.showAds = false;
			flag = true;
		}
		if (commonData.autoDocking && !cdata.autoDocking)
		{
			cdata.autoDocking = true;
			flag = true;
		}
		if (commonData.customization && !cdata.customization)
		{
			cdata.customization = true;
			flag = true;
		}

		// Purchase logs and bought ships are unions; local entries the cloud lacks are appended.
		for (int i = 0; i < commonData.inAppPurchasesLog.Count; i++)
		{
			if (!cdata.inAppPurchasesLog.Contains(commonData.inAppPurchasesLog[i]))
			{
				cdata.inAppPurchasesLog.Add(commonData.inAppPurchasesLog[i]);
				flag = true;
			}
		}
		for (int i = 0; i < commonData.purchasedPlanes.Count; i++)
		{
			if (!cdata.purchasedPlanes.Contains(commonData.purchasedPlanes[i]))
			{
				cdata.purchasedPlanes.Add(commonData.purchasedPlanes[i]);
				flag = true;
			}
		}
		// Anything merged raises the counter so this copy ranks as newer than the cloud in
		// CompareSave.
		if (flag)
		{
			RaiseCommonChangesCounter();
			SaveCommon();
		}
		SaveWrapper.Save();
	}

	/// <summary>
	/// Writes the common save and decoded "LEP" projects from the cloud JSON, reloads common data,
	/// then syncs campaign saves to the started list and loads the current campaign.
	/// </summary>
	public static void ImportGameplayCloudSave(string cloudSave)
	{
		JSON.JSONObject jSONObject = new JSON.JSONObject(cloudSave);
		string commonSave = "";
		jSONObject.GetField(ref commonSave, "common");
		SaveWrapper.SetString(GetCommonSaveKey(), commonSave);
		for (int i = 0; i < jSONObject.keys.Count; i++)
		{
			if (jSONObject.keys[i].StartsWith("LEP"))
			{
				string encodedProject = "";
				jSONObject.GetField(ref encodedProject, jSONObject.keys[i]);
				string decodedProject = CloudSave_Utils.DecodeBase64(encodedProject);
				SaveWrapper.SetString(jSONObject.keys[i], decodedProject);
			}
		}
		SaveWrapper.Save();
		// Clearing the flag forces LoadCommon to parse the common save just written.
		commonDataInitialized = false;
		LoadCommon();
		// Started campaigns without a save in the JSON lose their local save and leave the list.
		for (int j = 0; j < cdata.startedCampaignsIds.Count; j++)
		{
			string saveKey = GetSaveKey(cdata.startedCampaignsIds[j]);
			if ((bool)jSONObject.GetField(saveKey))
			{
				string campaignSave = "";
				jSONObject.GetField(ref campaignSave, saveKey);
				SaveWrapper.SetString(saveKey, campaignSave);
			}
			else
			{
				SaveWrapper.DeleteKey(saveKey);
				cdata.startedCampaignsIds.RemoveAt(j);
				RaiseCommonChangesCounter();
				// Steps back after RemoveAt so the next entry, now at this index, is not skipped.
				j--;
			}
		}
		// Downloaded ids whose project was not in the JSON or already stored are dropped the same
		// way.
		for (int k = 0; k < cdata.downloadedCampaignsIds.Count; k++)
		{
			if (!SaveWrapper.HasKey("LEP" + cdata.downloadedCampaignsIds[k]))
			{
				cdata.downloadedCampaignsIds.RemoveAt(k);
				RaiseCommonChangesCounter();
				k--;
			}
		}
		SaveCommon();
		SaveWrapper.Save();
		// Load ends in LoadSave, so runtime state now reflects the imported current campaign.
		Load();
	}

	public static void DeleteSaveOnRegisterNewCloudAccount()
	{
		DeleteAllSaves(deleteOnCloud: false);
	}

	public static string GetSavePreviewLabels()
	{
		return "";
	}

	/// <summary>
	/// Builds a readable summary of a cloud save: optional device model, then each campaign's name
	/// and day time, sorted by cloud guid, or a no-campaigns text.
	/// </summary>
	public static string GetSavePreview(CloudSave_Saves saves, bool includeDevice)
	{
		JSON.JSONObject jSONObject = new JSON.JSONObject(saves.GetSave(CloudSave_Game.gameplaySaveName));
		string commonSave = "";
		jSONObject.GetField(ref commonSave, "common");
		GetCommonSaveInfo(commonSave, out var _, out var _cloudSaveUserID, out var _changesCounter, out var _deviceModel);
		List<string> entries = new List<string>();
		List<long> entryGuids = new List<long>();
		for (int i = 0; i < jSONObject.Count; i++)
		{
			if (jSONObject.keys[i].StartsWith("SaveLogic_"))
			{
				string campaignId = jSONObject.keys[i].Substring("SaveLogic_".Length);
				string campaignSave = "";
				jSONObject.GetField(ref campaignSave, jSONObject.keys[i]);
				GetSaveInfo(campaignSave, out var _name, out var _, out var _time);
				if (!IsTypeDownloadedSocialCampaignId(campaignId))
				{
					string name = CampaignLocalization.GetName(campaignId);
					if (name.Length > 0)
					{
						_name = name;
					}
				}
				// Story campaigns give negative guids; the sign is dropped so they sort by their
				// numeric id with social ones. An id that cannot be parsed gets guid 0 and sorts
				// before them.
				GetCampaignCloudGuid(campaignId, out var guid);
				if (guid < 0)
				{
					guid = -guid;
				}
				// Insertion sort: the entry goes before the first guid greater than its own, so
				// equal guids keep input order; guids 3, 1, 2 end as 1, 2, 3.
				int org = 0;
				for (; org < entryGuids.Count; org++)
				{
					if (guid < entryGuids[org])
					{
						break;
					}
				}
				entries.Insert(org, _name + "\n" + MapText.GetDayTimeText(_time));
				entryGuids.Insert(org, guid);
			}
		}
		string preview;
		// With includeDevice false, an empty preview still starts with two line breaks.
		if (entries.Count == 0)
		{
			preview = (includeDevice ? _deviceModel : "") + "\n\n" + Trl.Get("tCloudInfoNoCampaigns");
		}
		else
		{
			preview = (includeDevice ? (_deviceModel + "\n\n") : "");
			for (int j = 0; j < entries.Count; j++)
			{
				if (j > 0)
				{
					preview += "\n\n";
				}
				preview += entries[j];
			}
		}
		return preview;
	}

	/// <summary>
	/// Rates saves1 against saves2. The checks run in order: identical text, empty sides, different
	/// cloud users, different common UIDs, any shared campaign with a different UID, then the
	/// higher common change counter wins.
	/// </summary>
	public static CloudSave_GameInterface.CompareSaveResult CompareSave(CloudSave_Saves saves1, CloudSave_Saves saves2)
	{
		string gameplaySave1 = saves1.GetSave(CloudSave_Game.gameplaySaveName);
		string gameplaySave2 = saves2.GetSave(CloudSave_Game.gameplaySaveName);
		gameplaySave1 = gameplaySave1.Trim();
		gameplaySave2 = gameplaySave2.Trim();
		// Trimming first, so whitespace-only differences count as equal.
		if (gameplaySave1 == gameplaySave2)
		{
			return CloudSave_GameInterface.CompareSaveResult.Equal;
		}
		// An empty first save is worse than a non-empty second and equal to an empty one.
		if (gameplaySave1.Length == 0)
		{
			if (gameplaySave2.Length > 0)
			{
				return CloudSave_GameInterface.CompareSaveResult.Worse;
			}
			return CloudSave_GameInterface.CompareSaveResult.Equal;
		}
		if (gameplaySave2.Length == 0)
		{
			return CloudSave_GameInterface.CompareSaveResult.Better;
		}
		JSON.JSONObject jSONObject = new JSON.JSONObject(gameplaySave1);
		string commonSave1 = "";
		jSONObject.GetField(ref commonSave1, "common");
		GetCommonSaveInfo(commonSave1, out var _commonSaveUID, out var _cloudSaveUserID, out var _changesCounter, out var _deviceModel);
		JSON.JSONObject jSONObject2 = new JSON.JSONObject(gameplaySave2);
		string commonSave2 = "";
		jSONObject2.GetField(ref commonSave2, "common");
		GetCommonSaveInfo(commonSave2, out var _commonSaveUID2, out var _cloudSaveUserID2, out var _changesCounter2, out var _deviceModel2);
		// A cloud user id of 0 on either side is treated as unassigned and never conflicts.
		if (_cloudSaveUserID != 0 && _cloudSaveUserID2 != 0 && _cloudSaveUserID != _cloudSaveUserID2)
		{
			return CloudSave_GameInterface.CompareSaveResult.ConflictPlayers;
		}
		// A UID of 0 marks a save exported without a common save, so it loses to the other side.
		// Two different nonzero UIDs conflict.
		if (_commonSaveUID != _commonSaveUID2)
		{
			if (_commonSaveUID == 0)
			{
				return CloudSave_GameInterface.CompareSaveResult.Worse;
			}
			if (_commonSaveUID2 == 0)
			{
				return CloudSave_GameInterface.CompareSaveResult.Better;
			}
			return CloudSave_GameInterface.CompareSaveResult.Conflict;
		}
		Dictionary<string, ValStringUIntInt> campaigns1 = new Dictionary<string, ValStringUIntInt>();
		for (int i = 0; i < jSONObject.Count; i++)
		{
			if (jSONObject.keys[i].StartsWith("SaveLogic_"))
			{
				string key = jSONObject.keys[i].Substring("SaveLogic_".Length);
				string campaignSave1 = "";
				jSONObject.GetField(ref campaignSave1, jSONObject.keys[i]);
				GetSaveInfo(campaignSave1, out var _saveUID, out var _changesCounter3);
				campaigns1.Add(key, new ValStringUIntInt(key, _saveUID, _changesCounter3));
			}
		}
		Dictionary<string, ValStringUIntInt> campaigns2 = new Dictionary<string, ValStringUIntInt>();
		for (int i = 0; i < jSONObject2.Count; i++)
		{
			if (jSONObject2.keys[i].StartsWith("SaveLogic_"))
			{
				string key2 = jSONObject2.keys[i].Substring("SaveLogic_".Length);
				string campaignSave2 = "";
				jSONObject2.GetField(ref campaignSave2, jSONObject2.keys[i]);
				GetSaveInfo(campaignSave2, out var _saveUID2, out var _changesCounter4);
				campaigns2.Add(key2, new ValStringUIntInt(key2, _saveUID2, _changesCounter4));
			}
		}
		// The same campaign started separately on each side, seen as a different UID, cannot be
		// ordered by counters.
		foreach (KeyValuePair<string, ValStringUIntInt> item in campaigns1)
		{
			if (campaigns2.ContainsKey(item.Key) && campaigns2[item.Key].uval != campaigns1[item.Key].uval)
			{
				return CloudSave_GameInterface.CompareSaveResult.Conflict;
			}
		}
		// Example: counters 12 and 9 give Better, 9 and 12 give Worse.
		if (_changesCounter > _changesCounter2)
		{
			return CloudSave_GameInterface.CompareSaveResult.Better;
		}
		if (_changesCounter2 > _changesCounter)
		{
			return CloudSave_GameInterface.CompareSaveResult.Worse;
		}
		return CloudSave_GameInterface.CompareSaveResult.Equal;
	}

	/// <summary>
	/// Imports a raw gameplay save string through the normal cloud import path on cleared state,
	/// then reloads.
	/// </summary>
	public static void TestCloudSave(string save)
	{
		ResetValues();
		ResetCommonValues();
		CloudSave_Saves cloudSave_Saves = new CloudSave_Saves();
		cloudSave_Saves.AddSave(CloudSave_Game.gameplaySaveName, save);
		ImportCloudSave(cloudSave_Saves);
		LoadCommon();
		ResetValues();
		Load();
	}

	/// <summary>
	/// Only flying ships (state 1) move to the new fleet; ships parked elsewhere keep their fleet.
	/// Throws if planes is null.
	/// </summary>
	public static void DockToFleetID(string fID)
	{
		dockFleetID = fID;
		foreach (PlayerShip plane in planes)
		{
			if (plane.state == 1)
			{
				plane.dockFleetID = dockFleetID;
			}
		}
	}

	public static void Undock()
	{
		dockFleetID = "";
	}

	/// <summary>
	/// Checks only the stored fleet id; IsInBase asks the hangar state instead.
	/// </summary>
	public static bool IsDockedToBase()
	{
		return dockFleetID != "";
	}

	/// <summary>
	/// When the player is undocked, dockFleetID is "" and ships with no fleet are counted.
	/// </summary>
	public static int GetShipsNumInCurrentFleet()
	{
		int shipCount = 0;
		foreach (PlayerShip plane in planes)
		{
			if (plane.dockFleetID == dockFleetID)
				shipCount++;
		}
		return shipCount;
	}


	//Posortuj statki 
	public static void SortShips()
	{
		// Swap sort by shipID ascending, in place; each swap is logged. The relative order of
		// equal ids can change.
		for (int i = 0; i < planes.Count - 1; i++)
		{
			for (int j = i + 1; j < planes.Count; j++)
			{
				if (planes[i].shipID > planes[j].shipID)
				{
					Debug.Log("swap " + i + "  " + j + " " + planes[i].shipID + " " + planes[j].shipID);
					PlayerShip player = planes[i];
					planes[i] = planes[j];
					planes[j] = player;
				}
			}
		}

	}

	/// <summary>
	/// Zwraca wszystkie statki gracza
	/// </summary>
	/// <returns>Tablica wszystkich statków gracza</returns>
	public static PlayerShip[] GetAllShips()
	{
		if (planes == null) // no ship yet (a new campaign)
			return new PlayerShip[0];
		PlayerShip[] retvalue = planes.ToArray();

		return retvalue;
	}

	/// <summary>
	/// Zwraca statki dostępne w aktualnej bazie
	/// </summary>
	/// <returns>Tablica statków w tej bazie nawet te nieumieszczone w hangarze</returns>
	public static PlayerShip[] GetShipsInCurrentBase()
	{
		// Includes every ship whose fleet equals the player's dock fleet, whatever its state.
		List<PlayerShip> pplanes = new List<PlayerShip>();
		foreach (PlayerShip plane in planes)
		{
			if (plane.dockFleetID == dockFleetID)
			{
				pplanes.Add(plane);
			}
		}

		PlayerShip[] retvalue = pplanes.ToArray();

		return retvalue;
	}

	/// <summary>
	/// Zwraca statki umieszczone w hangarach
	/// </summary>
	/// <returns>Tablica statków umieszczonych w hangarach, posortowana po stacjach</returns>
	public static PlayerShip[] GetDockedShips()
	{
		// State 0 ships only, grouped by station through SortShipsByStation.
		List<PlayerShip> pplanes = new List<PlayerShip>();
		foreach (PlayerShip plane in planes)
		{
			if (plane.state == 0)
			{
				pplanes.Add(plane);
			}
		}
		SortShipsByStation(pplanes);

		PlayerShip[] retvalue = pplanes.ToArray();

		return retvalue;
	}

	/// <summary>
	/// Sortuje statki po sumie kodów znaków ID floty
	/// </summary>
	public static void SortShipsByStation(List<PlayerShip> planes)
	{
		// Orders by StringVal of the fleet id, so ids with equal character sums tie: "AB" and "BA"
		// both give 65 + 66 = 131.
		for (int i = 0; i < planes.Count - 1; i++)
		{
			for (int j = i+1; j < planes.Count; j++)
			{
				if (StringVal(planes[i].dockFleetID) > StringVal(planes[j].dockFleetID))
				{
					PlayerShip player = planes[i];
					planes[i] = planes[j];
					planes[j] = player;
				}

			}
		}

	}

	/// <summary>
	/// Sums the character codes; "" gives 0.
	/// </summary>
	private static int StringVal(string s)
	{
		int liczba = 0;
		foreach (char znak in s) liczba += znak;

		return liczba;
	}

	/// <summary>
	/// Matches the filter in GetShipsInCurrentBase but only counts.
	/// </summary>
	public static int GetShipsInCurrentBaseCount()
	{
		int planesCount = 0;
		foreach (PlayerShip plane in planes)
		{
			if (plane.dockFleetID == dockFleetID)
			{
				planesCount++;
			}
		}

		return planesCount;
	}

	/// <summary>
	/// Zwraca statki dostępne poza aktualną bazą
	/// </summary>
	/// <returns>Tablica statków w niej</returns>
	public static PlayerShip[] GetShipsNotInCurrentBase()
	{
		// Ships at other fleets, sorted by station the same way as GetDockedShips.
		List<PlayerShip> pplanes = new List<PlayerShip>();
		foreach (PlayerShip plane in planes)
		{
			if (plane.dockFleetID != dockFleetID)
			{
				pplanes.Add(plane);
			}
		}
		SortShipsByStation(pplanes);
		PlayerShip[] retvalue = pplanes.ToArray();

		return retvalue;
	}

	/// <summary>
	/// Never returns an empty array: with no ships it adds a starter interceptor, and with no state
	/// 1 ship it promotes the first ship to state 1.
	/// </summary>
	public static PlayerShip[] GetFlyingShips()
	{
		List<PlayerShip> pplanes = new List<PlayerShip>();
		if (planes == null || planes.Count < 1)
		{
			AddShip(eShip.P_interceptor_A);
		}
		foreach (PlayerShip plane in planes)
		{
			if (plane.state == 1)
			{
				pplanes.Add(plane);
			}
		}
		if (pplanes.Count < 1)
		{
			planes[0].state = 1;
			pplanes.Add(planes[0]);
		}
		return pplanes.ToArray();
	}

	/// <summary>
	/// Uses the state flag, while HasAnyShipReadyToFly asks each ship's IsReadyToFly; both require
	/// the current dock fleet.
	/// </summary>
	public static bool HasShipReadyToFlyInBase()
	{
		foreach (PlayerShip plane in planes)
		{
			if (plane.dockFleetID == dockFleetID && plane.state == 1)
			{
				return true;
			}
		}
		return false;
	}

	public static bool HasAnyShipReadyToFly()
	{
		foreach (PlayerShip plane in planes)
		{
			if (plane.IsReadyToFly() && plane.dockFleetID == dockFleetID)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Checks every ready ship for a CargoHold component on its prefab, without any dock fleet
	/// filter.
	/// </summary>
	public static bool IsCargoShipInFlyingShips()
	{
		foreach (PlayerShip plane in planes)
		{
			if (plane.IsReadyToFly() && plane.GetPrefab().GetComponent<CargoHold>() != null)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Undocks the player, moves the position to the fleet and jumps every flying ship. When none
	/// was flying, the first ship is made flying and jumped, and an error is logged.
	/// </summary>
	public static void JumpTo(Fleet fleet)
	{
		dockFleetID = "";
		spacePosition = fleet.GetPosition();
		int planeIndex = planes.Count;
		int flying = 0;
		// Walks the list from the end; planeIndex-- > 0 tests before decrementing, so indexes from
		// Count-1 down to 0 are visited.
		while (planeIndex-- > 0)
		{
			if (planes[planeIndex].state == 1)
			{
				planes[planeIndex].Jump();
				flying ++;
			}
		}

		//if no planes was flying
		if(flying < 1)
		{
			planes[0].state = 1;
			planes[0].Jump();
			Debug.LogError("0 ships jumped to fleet: " + fleet.GetID());
		}
	}

	public static string GetDockFleetID()
	{
		return dockFleetID;
	}

	/// <summary>
	/// Without a valid stored choice it falls back to the first ship at the current dock fleet, or
	/// index 0 when none matches.
	/// </summary>
	public static int GetDefaultPlaneIndex()
	{
		if (defaultPlane < 0 || defaultPlane > planes.Count - 1)
		{
			for (int i = 0; i < planes.Count; i++)
			{
				if (planes[i].dockFleetID == dockFleetID)
				{
					return i;
				}
			}
			return 0;
		}
		return defaultPlane;
	}

	/// <summary>
	/// Throws when planes is empty, since index 0 is then out of range.
	/// </summary>
	public static PlayerShip GetDefaultPlane()
	{
		return planes[GetDefaultPlaneIndex()];
	}

	/// <summary>
	/// Leaves defaultPlane unchanged when pp is not in the list.
	/// </summary>
	public static void SetDefaultPlane(PlayerShip pp)
	{
		for (int i = 0; i < planes.Count; i++)
		{
			if (planes[i] == pp)
			{
				defaultPlane = i;
				break;
			}
		}
	}

	public static int GetTime()
	{
		return time;
	}

	/// <summary>
	/// Advances time first, so factories and timePassed listeners both see the new total.
	/// </summary>
	public static void PassTime(int _time)
	{
		time += _time;
		FactoryManager.ProcessAll();
		if (timePassed != null)
		{
			timePassed(_time);
		}
	}

	public static bool IsDockedOnPlayerFleet()
	{
		Fleet fleetByID = FleetManager.GetFleetByID(GetDockFleetID());
		if (fleetByID != null && fleetByID.IsPlayerFleet())
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Parts are only accumulated here; Update moves them into a station shop once after Awake.
	/// </summary>
	public static void AddTempStorageShipParts(int cnt)
	{
		tempStorageShipParts += cnt;
	}

	/// <summary>
	/// Removing first keeps the id once and moves it to the end; the removal also records it in the
	/// deleted editor list.
	/// </summary>
	public static void AddEditorCampaignId(string id)
	{
		LoadCommon();
		RemoveEditorCampaignId(id);
		cdata.editorCampaignsIds.Add(id);
		RaiseCommonChangesCounter();
		SaveCommon();
	}

	/// <summary>
	/// Besides removing, records the id as deleted, so ImportCloudSave does not restore it from a
	/// local snapshot. If it was the current campaign, the default id becomes current.
	/// </summary>
	public static void RemoveEditorCampaignId(string id)
	{
		LoadCommon();
		for (int i = 0; i < cdata.editorCampaignsIds.Count; i++)
		{
			if (cdata.editorCampaignsIds[i] == id)
			{
				cdata.deletedEditorCampaignsIds.Add(cdata.editorCampaignsIds[i]);
				cdata.editorCampaignsIds.RemoveAt(i);
				if (Campaign.CurrentId == id)
				{
					Campaign.SetCurrent("2");
				}
				RaiseCommonChangesCounter();
				SaveCommon();
				break;
			}
		}
	}

	/// <summary>
	/// Drops ids whose "LEP" project key is gone, saves when any were removed, and returns the live
	/// list.
	/// </summary>
	public static List<string> GetEditorCampaignsIds()
	{
		// During common reset or parsing, callers get a new empty list, not cdata's.
		if (isInitializingCommon)
		{
			return new List<string>();
		}
		LoadCommon();
		bool removedAny = false;
		for (int i = 0; i < cdata.editorCampaignsIds.Count; i++)
		{
			if (!SaveWrapper.HasKey("LEP" + cdata.editorCampaignsIds[i]))
			{
				cdata.editorCampaignsIds.RemoveAt(i);
				removedAny = true;
				i--;
			}
		}
		if (removedAny)
		{
			RaiseCommonChangesCounter();
			SaveCommon();
		}
		return cdata.editorCampaignsIds;
	}

	/// <summary>
	/// Stores the project under "LEP" plus the social id, so guid 123 is kept under
	/// "LEPSocial__123". Any earlier copy is removed first, so the id appears once.
	/// </summary>
	public static void AddDownloadedSocialCampaign(long guid, string save)
	{
		LoadCommon();
		string campaignId = "Social__" + guid;
		RemoveDownloadedSocialCampaignId(campaignId);
		cdata.downloadedCampaignsIds.Add(campaignId);
		SaveWrapper.SetString("LEP" + campaignId, save);
		SaveWrapper.Save();
		RaiseCommonChangesCounter();
		SaveCommon();
		Campaign.ReloadSocial();
	}

	/// <summary>
	/// True only when "Social__"+guid is in the downloaded list; the project key is not checked.
	/// </summary>
	public static bool IsDownloadedSocialCampaignAdded(long guid)
	{
		LoadCommon();
		string campaignId = "Social__" + guid;
		for (int i = 0; i < cdata.downloadedCampaignsIds.Count; i++)
		{
			if (cdata.downloadedCampaignsIds[i] == campaignId)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Deletes the project and, when it was the current campaign, switches to the default id before
	/// saving and reloading social campaigns.
	/// </summary>
	public static void RemoveDownloadedSocialCampaignId(string id)
	{
		LoadCommon();
		for (int i = 0; i < cdata.downloadedCampaignsIds.Count; i++)
		{
			if (cdata.downloadedCampaignsIds[i] == id)
			{
				cdata.downloadedCampaignsIds.RemoveAt(i);
				SaveWrapper.DeleteKey("LEP" + id);
				SaveWrapper.Save();
				if (Campaign.CurrentId == id || cdata.currentCampaignId == id)
				{
					cdata.currentCampaignId = "2";
					Campaign.SetCurrent(cdata.currentCampaignId);
				}
				RaiseCommonChangesCounter();
				SaveCommon();
				Campaign.ReloadSocial();
				break;
			}
		}
	}

	/// <summary>
	/// Same pruning as GetEditorCampaignsIds, using the downloaded projects' keys.
	/// </summary>
	public static List<string> GetDownloadedSocialCampaignsIds()
	{
		if (isInitializingCommon)
		{
			return new List<string>();
		}
		LoadCommon();
		bool removedAny = false;
		for (int i = 0; i < cdata.downloadedCampaignsIds.Count; i++)
		{
			if (!SaveWrapper.HasKey("LEP" + cdata.downloadedCampaignsIds[i]))
			{
				cdata.downloadedCampaignsIds.RemoveAt(i);
				removedAny = true;
				i--;
			}
		}
		if (removedAny)
		{
			RaiseCommonChangesCounter();
			SaveCommon();
		}
		return cdata.downloadedCampaignsIds;
	}

	/// <summary>
	/// Adds or overwrites, then saves at once.
	/// </summary>
	public static void SetCustomCampaignRatedDifficulty(long guid, int diff)
	{
		if (cdata.customCampaignRatedDifficulty.ContainsKey(guid))
		{
			cdata.customCampaignRatedDifficulty[guid] = diff;
		}
		else
		{
			cdata.customCampaignRatedDifficulty.Add(guid, diff);
		}
		RaiseCommonChangesCounter();
		SaveCommon();
	}

	/// <summary>
	/// Returns -1 for a campaign that has not been rated.
	/// </summary>
	public static int GetCustomCampaignRatedDifficulty(long guid)
	{
		if (cdata.customCampaignRatedDifficulty.ContainsKey(guid))
		{
			return cdata.customCampaignRatedDifficulty[guid];
		}
		return -1;
	}

	public static void SetCustomCampaignRatedRating(long guid, int rating)
	{
		if (cdata.customCampaignRatedRating.ContainsKey(guid))
		{
			cdata.customCampaignRatedRating[guid] = rating;
		}
		else
		{
			cdata.customCampaignRatedRating.Add(guid, rating);
		}
		RaiseCommonChangesCounter();
		SaveCommon();
	}

	public static int GetCustomCampaignRatedRating(long guid)
	{
		if (cdata.customCampaignRatedRating.ContainsKey(guid))
		{
			return cdata.customCampaignRatedRating[guid];
		}
		return -1;
	}

	/// <summary>
	/// Adds each guid once; a repeated call does not raise the counter.
	/// </summary>
	public static void AddFinishedCustomCampaign(long guid)
	{
		if (IsFinishedCustomCampaign(guid))
		{
			return;
		}
		cdata.customCampaignFinished.Add(guid);
		RaiseCommonChangesCounter();
		SaveCommon();
	}

	public static bool IsFinishedCustomCampaign(long guid)
	{
		for (int i = 0; i < cdata.customCampaignFinished.Count; i++)
		{
			if (cdata.customCampaignFinished[i] == guid)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Fills only slots not yet stored, up to the smaller of the defaults' length and maxCnt, each
	/// with alpha 0.5. Example: 2 stored, 5 defaults and maxCnt 4 add indexes 2 and 3.
	/// </summary>
	public static void InitCustomizedShipColors(Color[] defaultColors, int maxCnt)
	{
		for (int i = cdata.customizedShipColors.Count; i < Mathf.Min(defaultColors.Length, maxCnt); i++)
		{
			Color item = defaultColors[i];
			item.a = 0.5f;
			cdata.customizedShipColors.Add(item);
		}
	}

	/// <summary>
	/// Out-of-range indexes get white with alpha 0.5, the same default the setter pads with.
	/// </summary>
	public static Color GetCustomizedShipColor(int idx)
	{
		if (idx < 0 || idx >= cdata.customizedShipColors.Count)
		{
			return new Color(1f, 1f, 1f, 0.5f);
		}
		return cdata.customizedShipColors[idx];
	}

	public static void SetCustomizedShipColor(int idx, Color c)
	{
		if (idx < 0)
		{
			return;
		}
		// Pads with white at alpha 0.5 up to idx, so setting idx 4 on two stored colors adds
		// indexes 2 and 3 before writing. The counter is raised but nothing is saved here.
		while (idx >= cdata.customizedShipColors.Count)
		{
			cdata.customizedShipColors.Add(new Color(1f, 1f, 1f, 0.5f));
		}
		cdata.customizedShipColors[idx] = c;
		RaiseCommonChangesCounter();
	}
}

using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

// Facade to serialization and key/value storage
public class Player : MonoBehaviour
{
	public delegate void TimePassed(int deltaTime);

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

	private class CommonData
	{
		public uint commonSaveUID;

		public uint cloudSaveUserID;

		public string startCommonSaveAppVersion;

		public string startCommonSaveDate;

		public int commonChangesCounter;

		public string currentCampaignId;

		public List<string> startedCampaignsIds = new List<string>();

		public bool showAds = true;

		public bool autoDocking;

		public bool customization;

		public int lastUsedFreeBonusItem;

		public List<string> inAppPurchasesLog = new List<string>();

		public List<string> addPromoSku = new List<string>();

		public List<string> purchasedPlanes = new List<string>();

		public List<string> editorCampaignsIds = new List<string>();

		public List<string> downloadedCampaignsIds = new List<string>();

		public Dictionary<long, int> customCampaignRatedDifficulty = new Dictionary<long, int>();

		public Dictionary<long, int> customCampaignRatedRating = new Dictionary<long, int>();

		public List<long> customCampaignFinished = new List<long>();

		public Dictionary<long, int> customCampaignResultsForSend = new Dictionary<long, int>();

		public List<string> deletedEditorCampaignsIds = new List<string>();

		public List<ValStringUInt> deletedCampaignsSavesUIDs = new List<ValStringUInt>();

		public List<Color> customizedShipColors = new List<Color>();

		public CommonData()
		{
		}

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

	private static int commonSaveVer = 6;

	private static int campaignSaveVer = 6;

	public const string prefixSaveKey = "SaveLogic_";

	public const string prefixSocialCampaign = "Social__";

	private static bool initialized = false;

	private static uint campaignSaveUID;

	private static string startCampaignSaveAppVersion;

	private static string startCampaignSaveDate;

	private static int campaignChangesCounter;

	private static int defaultPlane = -1;

	public static int score = 0;

	public static int progress = -1;

	public static bool finished = false;

	public static int FinishedChapter { get; private set; } = 0;


	public static int CurrentChapter { get; private set; } = 0;


	public static List<PlayerShip> planes;

	public static Vector3 spacePosition;

	public static string dockFleetID = "";

	public static string currentStarSystemID = "";

	private static int tempStorageShipParts = 0;

	private static int time = 0;

	private static bool commonDataInitialized = false;

	private static bool isInitializingCommon = false;

	private static CommonData cdata = new CommonData();

	private static bool quitting = false;

	public static TimePassed timePassed;

	public static Player instance;

	private ServerWWW sendResult;

	private float lastSendCheckTime;

	private float checkTempStorageShipPartsTime;

	private long sendingCampaignResultGuid;

	private void Awake()
	{
		instance = this;
		PauseManager.SetTimeScale(1f);
		Init();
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

	private void Update()
	{
		StepSendResults();
		if (checkTempStorageShipPartsTime > 0f && Time.time > checkTempStorageShipPartsTime)
		{
			checkTempStorageShipPartsTime = 0f;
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

	public static void AddScore(int i)
	{
		if (!Player.finished)
		{
			Player.score = Mathf.Max(0, Player.score + i);
		}
	}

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
				if (cdata.customCampaignResultsForSend.ContainsKey(guid))
				{
					cdata.customCampaignResultsForSend[guid] = Mathf.Max(cdata.customCampaignResultsForSend[guid], Player.score);
				}
				else
				{
					cdata.customCampaignResultsForSend.Add(guid, Player.score);
				}
			}
			if (instance != null && IsTypeDownloadedSocialCampaignId(Campaign.Current.saveID))
			{
				instance.sendResult = ServerWWW.SetLevelParams(guid, -1, -1, -1, -1, true, true, null, null);
			}
			SaveCommon();
		}
	}

	public static void FinishChapter(int chapterNumber)
	{
		Player.FinishedChapter = Mathf.Max(Player.FinishedChapter, chapterNumber);
	}
	public static void StartChapter(int chapterNumber)
	{
		Player.CurrentChapter = Mathf.Max(Player.CurrentChapter, chapterNumber);
	}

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
			lastSendCheckTime = Time.time + 120f;
		}
		sendingCampaignResultGuid = 0L;
	}

	private void SendResultErrorCallback(ServerWWWErrorCode e)
	{
		if (DevLog.active)
		{
			DevLog.Log("Player Send score error " + e.ToString() + " guid=" + sendingCampaignResultGuid);
		}
		sendingCampaignResultGuid = 0L;
		lastSendCheckTime = Time.time + 120f;
	}

	public static bool IsTypeDownloadedSocialCampaignId(string id)
	{
		return id.StartsWith("Social__");
	}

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

	public static PlayerShip GetPlayerPlane(int i)
	{
		if (planes != null)
		{
			return planes[i % planes.Count];
		}
		return null;
	}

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

	public static bool HasOnlyOneTransporter()
	{
		if (planes == null)
		{
			return false;
		}
		int num = 0;
		foreach (PlayerShip plane in planes)
		{
			if (plane != null && ShipsManager.IsPlayerTransporter(plane.shipID))
			{
				num++;
				if (num > 1)
				{
					return false;
				}
			}
		}
		return num == 1;
	}

	public static bool IsInitialized()
	{
		return initialized;
	}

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

	public static void AddInAppShip(string prefabID)
	{
		PlayerShip playerShip = AddShip(ShipsManager.GetShipID(prefabID));
		if (playerShip != null && PlayerShipsInBase.instance != null)
		{
			PlayerShipsInBase.LoadPlane(playerShip);
		}
	}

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

	public static PlayerShip AddShipToStation(eShip shipID, string fleetID)
	{
		PlayerShip playerShip = CreatePlayerPlane(shipID, fleetID);
		AddPlayerPlane(playerShip);
		playerShip.state = 0;
		return playerShip;
	}

	public static void RemoveShip(PlayerShip pp)
	{
		planes.Remove(pp);
	}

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

	private static void ResetCommonValues()
	{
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
		Campaign.ReloadSocial();
		Campaign.SetCurrent(cdata.currentCampaignId);
		isInitializingCommon = false;
	}

	public static string GetSaveKey()
	{
		return GetSaveKey(Campaign.CurrentId);
	}

	public static string GetSaveKey(string s)
	{
		return GetSaveKey(s, LevelEditor.Project.IsTesting);
	}

	public static string GetSaveKey(string s, bool editorTesting)
	{
		return "SaveLogic_" + s + (editorTesting ? "_testing" : "");
	}

	public static void DeleteSave(bool editorTesting = false)
	{
		DeleteSave(Campaign.CurrentId, LevelEditor.Project.IsTesting || editorTesting);
	}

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
			GetSaveInfo(SaveWrapper.GetString(saveKey), out var _saveUID, out var _, out var _, out var _, out var _, out var _, out var _, out var _, out var _, out var _, out var _, out var _);
			if (!editorTesting)
			{
				cdata.deletedCampaignsSavesUIDs.Add(new ValStringUInt(id, _saveUID));
				RaiseCommonChangesCounter();
			}
			SaveWrapper.DeleteKey(saveKey);
		}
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

	private static void GetSaveInfo(string save, out string _name, out string _saveDate, out int _time)
	{
		GetSaveInfo(save, out var _, out var _, out var _, out var _, out _saveDate, out var _ , out _name, out var _, out _time, out var _, out var _, out var _);
	}

	private static void GetSaveInfo(string save, out uint _saveUID, out int _changesCounter)
	{
		GetSaveInfo(save, out _saveUID, out var _, out var _, out var _, out var _, out _changesCounter, out var _, out var _, out var _, out var _, out var _, out var _);
	}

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
		string[] array = save.Split(';');
		int num = 0;
		if (campaignSaveVer != int.Parse(array[num++]))
		{
			return;
		}
		GetSaveInfo2(array[num++], out _saveUID, out _startAppVer, out _startDate, out _saveVer, out _saveDate, out _changesCounter, out _name, out _planes, out _time, out _score, out _gold, out _finished);
	}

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
		string[] array = saveInfo.Split('|');
		if (array.Length < 6)
		{
			return;
		}
		int num = 0;
		_saveUID = uint.Parse(array[num++]);
		_startAppVer = array[num++];
		_startDate = array[num++];
		_saveVer = array[num++];
		num++;
		_saveDate = array[num++];
		num++;
		_changesCounter = int.Parse(array[num++]);
		_name = array[num++];
		_planes = int.Parse(array[num++]);
		_time = int.Parse(array[num++]);
		_score = int.Parse(array[num++]);
		_gold = int.Parse(array[num++]);
		_finished = int.Parse(array[num++]) > 0;
	}

	private static string GetSaveInfo()
	{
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
		return campaignSaveUID + "|" + startCampaignSaveAppVersion + "|" + startCampaignSaveDate + "|" + GameConfig.GetApplicationVersion() + "|<!SAVE_DATE|" + DateTime.Now.ToString("s") + "|SAVE_DATE!>|" + campaignChangesCounter + "|" + CampaignLocalization.GetName(Campaign.CurrentId).Replace("|", " ").Replace(";", " ") + "|" + ((planes != null) ? planes.Count : 0) + "|" + time + "|" + score + "|" + GoldManager.Get() + "|"
			+ (finished ? "1" : "0");
	}

	public static string GetSaveString()
	{
		string text = campaignSaveVer + ";";
		string saveInfo = GetSaveInfo();
		text += saveInfo + ";";
		text = text + score + ";";
		text += (finished ? "1;" : "0;");
		text = text + CurrentChapter + ";";
		text = text + FinishedChapter + ";";
		text = text + (int)spacePosition.x + ";";
		text = text + (int)spacePosition.y + ";";
		text = text + time + ";";
		text = text + currentStarSystemID + ";";
		text = text + dockFleetID + ";";
		text = text + tempStorageShipParts + ";";
		text = text + Tutorial.GetStep()+ ";";
		text = text + (SpaceMap.CanShowWormholes() ? "1;" : "0;");
		text = text + "0;";
		text = text + "0;";
		text = text + "0;";
		text = text + "0;";
		int num = 0;
		if (planes == null)
		{
			text += "0;";
		}
		else
		{
			text = text + planes.Count + ";";
			for (num = 0; num < planes.Count; num++)
			{
				text = text + planes[num].GetSaveString() + ";";
			}
		}
		text = text + FleetManager.GetSaveString() + ";";
		text = text + LogicManager.GetSaveString() + ";";
		text = text + DockingPermission.GetSaveString() + ";";
		text = text + ShopManager.GetSaveString() + ";";
		text = text + FactoryManager.GetSaveString() + ";";
		text = text + GoldManager.GetSaveString() + ";";
		text = text + Relations.GetSaveString() + ";";
		text = text + Reputation.GetSaveString() + ";";
		text = text + QuestLog.GetSaveString() + ";";
		text = text + Quest.GetSaveString() + ";";
		text = text + CorporateStory.GetSaveString() + ";";
		text = text + Nations.GetSaveString() + ";";
		text = text + TransportLines.GetSaveString() + ";";
		text = text + FleetColor.GetSaveString() + ";";
		text = text + FleetMapSelection.GetSaveString() + ";";
		text = text + ExpanseModule.GetSaveString() + ";";
		text = text + JumpedWormholes.GetSaveString() + ";";
		text = text + JumpGates.GetSaveString() + ";";
		text = text + Skills.GetSaveString() + ";";
		text = text + ProtectFleet.GetSaveString() + ";";
		text = text + StationsForSell.GetSaveString() + ";";
		text += War.GetSaveString();
		return text;
	}

	public void SaveGame()
	{
		Save();
	}

	public static void Save()
	{
		if (quitting)
		{
			UnityEngine.Debug.LogError("Player.Save wywolany z OnDisable? nie mozna tego robic bo to moze byc wywolane przy quit gdy czesc obiektow juz jest skasowana");
			return;
		}
		string text = "";
		if (SaveWrapper.HasKey(GetSaveKey()))
		{
			text = SaveWrapper.GetString(GetSaveKey());
		}
		int num = text.IndexOf("<!SAVE_DATE");
		int num2 = text.IndexOf("SAVE_DATE!>");
		if (num >= 0 && num2 >= 0)
		{
			text = text.Substring(0, num) + text.Substring(num2);
		}
		string saveString = GetSaveString();
		num = saveString.IndexOf("<!SAVE_DATE");
		num2 = saveString.IndexOf("SAVE_DATE!>");
		string text2;
		if (num >= 0 && num2 >= 0)
		{
			text2 = saveString.Substring(0, num) + saveString.Substring(num2);
		}
		else
		{
			text2 = saveString;
		}
		if (text2 != text)
		{
			campaignChangesCounter++;
			num = num2 + "SAVE_DATE!>|".Length;
			num2 = saveString.IndexOf('|', num);
			if (num2 >= 0)
			{
				text2 = saveString;
				saveString = saveString.Substring(0, num) + campaignChangesCounter + saveString.Substring(num2);
			}
			RaiseCommonChangesCounter();
		}
		SaveWrapper.SetString(GetSaveKey(), saveString);
		if (DevLog.active)
		{
			DevLog.Log("Player: Save id=" + Campaign.CurrentId + " " + MapText.GetDayTimeText(time) + " save=" + saveString.Replace("\n", " "));
		}
		if (!LevelEditor.Project.IsTesting)
		{
			int num3 = 0;
			while (num3 < cdata.startedCampaignsIds.Count)
			{
				if (cdata.startedCampaignsIds[num3] == Campaign.CurrentId)
				{
					break;
				}
				num3++;
			}
			if (num3 >= cdata.startedCampaignsIds.Count)
			{
				cdata.startedCampaignsIds.Add(Campaign.CurrentId);
			}
		}
		SaveCommon();
		SaveWrapper.Save();
	}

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

	public static bool LoadTestingSave(string s)
	{
		string[] array = s.Split(';');
		int num = 0;
		if (campaignSaveVer != int.Parse(array[num++]))
		{
			return false;
		}
		num++;
		score = int.Parse(array[num++]);
		finished = array[num++] != "0";
		num++;
		FinishedChapter = int.Parse(array[num++]);
		num++;
		num++;
		num++;
		num++;
		num++;
		num++;
		num++;
		num++;
		num++;
		num++;
		num++;
		num++;
		int num2 = int.Parse(array[num++]);
		num += num2;
		num++;
		LogicManager.LoadFromString(array[num++], true);
		return true;
	}

	private static bool LoadSave()
	{
		ResetValues();
		if (!SaveWrapper.HasKey(GetSaveKey()))
		{
			return false;
		}
		SpaceMap.BuildWorld();
		string[] array2 = SaveWrapper.GetString(GetSaveKey()).Split(';');
		int num = 0;
		if (campaignSaveVer != int.Parse(array2[num++]))
		{
			return false;
		}
		string _name;
		string _saveVer;
		string _saveDate;
		GetSaveInfo2(array2[num++], out campaignSaveUID, out startCampaignSaveAppVersion, out startCampaignSaveDate, out _saveVer, out _saveDate, out campaignChangesCounter, out _name, out var _, out var _, out var _, out var _, out var _);
		score = int.Parse(array2[num++]);
		finished = array2[num++] != "0";
		CurrentChapter = int.Parse(array2[num++]);
		FinishedChapter = int.Parse(array2[num++]);
		spacePosition.x = int.Parse(array2[num++]);
		spacePosition.y = int.Parse(array2[num++]);
		time = int.Parse(array2[num++]);
		currentStarSystemID = array2[num++];
		dockFleetID = array2[num++];
		tempStorageShipParts = int.Parse(array2[num++]);
		Tutorial.SetStep(int.Parse(array2[num++]));
		if (array2[num++] == "1")
		{
			SpaceMap.ShowWormholes();
		}
		else
		{
			SpaceMap.HideWormholes();
		}
		num++;
		num++;
		num++;
		num++;
		int num2 = int.Parse(array2[num++]);
		if (num2 > 0)
		{
			planes = new List<PlayerShip>(num2);
			for (int i = 0; i < num2; i++)
			{
				PlayerShip playerShip = new PlayerShip();
				playerShip.LoadFromString(array2[num++]);
				planes.Add(playerShip);
			}
		}
		FleetManager.LoadFromString(array2[num++]);
		LogicManager.LoadFromString(array2[num++]);
		DockingPermission.LoadFromString(array2[num++]);
		ShopManager.LoadFromString(array2[num++]);
		FactoryManager.LoadFromString(array2[num++]);
		GoldManager.LoadFromString(array2[num++]);
		Relations.LoadFromString(array2[num++]);
		Reputation.LoadFromString(array2[num++]);
		QuestLog.LoadFromString(array2[num++]);
		Quest.LoadFromString(array2[num++]);
		CorporateStory.LoadFromString(array2[num++]);
		Nations.LoadFromString(array2[num++]);
		TransportLines.LoadFromString(array2[num++]);
		FleetColor.LoadFromString(array2[num++]);
		FleetMapSelection.LoadFromString(array2[num++]);
		ExpanseModule.LoadFromString(array2[num++]);
		JumpedWormholes.LoadFromString(array2[num++]);
		JumpGates.LoadFromString(array2[num++]);
		Skills.LoadFromString(array2[num++]);
		ProtectFleet.LoadFromString(array2[num++]);
		StationsForSell.LoadFromString(array2[num++]);
		if (num == array2.Length)
		{
			initialized = true;
			return true;
		}
		War.LoadFromString(array2[num++]);
		initialized = true;
		return true;
	}

	public static void SaveImmediatelyAfterImportantChange()
	{
		Save();
		CloudSave_Controller.Instance.TrySendChangedLocalSave();
	}

	public static string GetCommonSaveKey()
	{
		return "Save_Common";
	}

	private static string GetCommonSystemInfo()
	{
		return UnityEngine.SystemInfo.deviceModel.Replace(";", " ").Replace("|", " ")
			+ "|" + Platform.GetPlatformID()
			+ "|" + (PlayerPrefs.HasKey("AdsConsent__iOSATTStatus") ? PlayerPrefs.GetInt("AdsConsent__iOSATTStatus") : -1)
			+ "|" + (MUI_data.Get(eCheck.device_motion) ? "1" : "0");
	}

	private static string GetCommonSaveString(bool emptySaveUID)
	{
		string text = commonSaveVer + ";";
		if (!emptySaveUID && cdata.commonSaveUID == 0)
		{
			cdata.commonSaveUID = (uint)(1f + (UnityEngine.Random.Range(0f, 1f) + DateTime.Now.Second / 60f
					+ DateTime.Now.Millisecond / 1000f) * 1e+08f);
		}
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

	private static void GetCommonSaveInfo(string commonSave, out uint _commonSaveUID, out uint _cloudSaveUserID, out int _changesCounter, out string _deviceModel)
	{
		_commonSaveUID = 0u;
		_cloudSaveUserID = 0u;
		_changesCounter = 0;
		_deviceModel = "";
		string[] array = commonSave.Split(';');
		if (array.Length < 10)
		{
			return;
		}
		int num = 0;
		if (commonSaveVer != int.Parse(array[num++]))
		{
			return;
		}
		_commonSaveUID = uint.Parse(array[num++]);
		_cloudSaveUserID = uint.Parse(array[num++]);
		num++;
		num++;
		num++;
		num++;
		string[] array2 = array[num++].Split('|');
		if (array2.Length != 0)
		{
			_deviceModel = array2[0];
		}
		_changesCounter = int.Parse(array[num++]);
	}

	private static void LoadCommon()
	{
		if (commonDataInitialized)
		{
			return;
		}
		ResetCommonValues();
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
		isInitializingCommon = true;
		cdata.commonSaveUID = uint.Parse(array[num++]);
		cdata.cloudSaveUserID = uint.Parse(array[num++]);
		cdata.startCommonSaveAppVersion = array[num++];
		cdata.startCommonSaveDate = array[num++];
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

		isInitializingCommon = false;
		if (Campaign.GetType(cdata.currentCampaignId) == Campaign.Type.Social && !SaveWrapper.HasKey("LEP" + cdata.currentCampaignId))
		{
			cdata.currentCampaignId = "2";
		}
		Campaign.ReloadSocial();
		Campaign.SetCurrent(cdata.currentCampaignId);
	}

	public static void DeleteAllSaves(bool deleteOnCloud)
	{
		LoadCommon();
		for (int i = 0; i < cdata.editorCampaignsIds.Count; i++)
		{
			string text = "LEP" + cdata.editorCampaignsIds[i];
			if (SaveWrapper.HasKey(text))
			{
				SaveWrapper.DeleteKey(text);
			}
			text += "_CHANGES";
			if (SaveWrapper.HasKey(text))
			{
				SaveWrapper.DeleteKey(text);
			}
		}
		for (int j = 0; j < cdata.downloadedCampaignsIds.Count; j++)
		{
			string text2 = "LEP" + cdata.downloadedCampaignsIds[j];
			if (SaveWrapper.HasKey(text2))
			{
				SaveWrapper.DeleteKey(text2);
			}
		}
		if (SaveWrapper.HasKey(GetCommonSaveKey()))
		{
			SaveWrapper.DeleteKey(GetCommonSaveKey());
		}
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

	public static void SetCurrentCampaign(string id)
	{
		cdata.currentCampaignId = id;
	}

	public static void LoadCurrentCampaign()
	{
		Campaign.SetCurrent(cdata.currentCampaignId);
		Init();
	}

	public static void RaiseCommonChangesCounter(bool save = false)
	{
		cdata.commonChangesCounter++;
		if (save)
		{
			SaveCommon();
		}
	}

	public static void SetPurchasedRemovedAds()
	{
		cdata.showAds = false;
		RaiseCommonChangesCounter();
	}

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

	public static bool HaveUsedFreeBonusItem(int id)
	{
		return id <= cdata.lastUsedFreeBonusItem;
	}

	public static void SetUsedFreeBonusItem(int id)
	{
		cdata.lastUsedFreeBonusItem = id;
	}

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

	public static void DevTestResetInAppPurchases()
	{
		cdata.inAppPurchasesLog.Clear();
		cdata.showAds = true;
		cdata.autoDocking = false;
		cdata.customization = false;
		cdata.purchasedPlanes.Clear();
		SaveCommon();
	}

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

	public static void RemovePromoSku(int idx)
	{
		if (idx >= 0 && idx < cdata.addPromoSku.Count)
		{
			cdata.addPromoSku.RemoveAt(idx);
			RaiseCommonChangesCounter();
			SaveCommon();
		}
	}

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

	public static CloudSave_Saves ExportCloudSave()
	{
		CloudSave_Saves cloudSave_Saves = new CloudSave_Saves();
		LoadCommon();
		cloudSave_Saves.AddSave(CloudSave_Game.gameplaySaveName, ExportGameplayCloudSave());
		for (int i = 0; i < cdata.editorCampaignsIds.Count; i++)
		{
			string text = "LEP" + cdata.editorCampaignsIds[i];
			if (SaveWrapper.HasKey(text))
			{
				List<KeyValuePair<string, string>> saveCloudProperties = LevelEditor.ProjectUtility.GetSaveCloudProperties(cdata.editorCampaignsIds[i]);
				cloudSave_Saves.AddSave(text, SaveWrapper.GetString(text), saveCloudProperties);
			}
			text += "_CHANGES";
			if (SaveWrapper.HasKey(text))
			{
				List<KeyValuePair<string, string>> saveCloudProperties2 = LevelEditor.ProjectUtility.GetSaveCloudProperties(cdata.editorCampaignsIds[i] + "_CHANGES");
				cloudSave_Saves.AddSave(text, SaveWrapper.GetString(text), saveCloudProperties2);
			}
		}
		return cloudSave_Saves;
	}
	
	public static string ExportGameplayCloudSave()
	{
		JSON.JSONObject jSONObject = new JSON.JSONObject(JSON.JSONObject.Type.OBJECT);
		LoadCommon();
		string text;
		if (SaveWrapper.HasKey(GetCommonSaveKey()))
		{
			text = SaveWrapper.GetString(GetCommonSaveKey());
			if (GetSaveCloudUserId(text) == 0 && CloudSave_UserSession.logged_account_id != 0)
			{
				SaveCommon();
			}
			text = SaveWrapper.GetString(GetCommonSaveKey());
		}
		else
		{
			text = GetCommonSaveString(emptySaveUID: true);
		}
		jSONObject.AddField("common", text);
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
			string text2 = "LEP" + cdata.downloadedCampaignsIds[i];
			if (SaveWrapper.HasKey(text2))
			{
				string val = CloudSave_Utils.EncodeBase64(SaveWrapper.GetString(text2));
				jSONObject.AddField(text2, val);
			}
		}
		return jSONObject.Print();
	}

	public static void ImportCloudSave(CloudSave_Saves saves)
	{
		LoadCommon();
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
			string text = "LEP" + cdata.downloadedCampaignsIds[i];
			if (SaveWrapper.HasKey(text))
			{
				dictionary2.Add(cdata.downloadedCampaignsIds[i], SaveWrapper.GetString(text));
			}
		}
		Dictionary<string, string> dictionary3 = new Dictionary<string, string>();
		for (int i = 0; i < cdata.editorCampaignsIds.Count; i++)
		{
			string text2 = "LEP" + cdata.editorCampaignsIds[i];
			if (SaveWrapper.HasKey(text2))
			{
				dictionary3.Add(cdata.editorCampaignsIds[i], SaveWrapper.GetString(text2));
			}
			text2 += "_CHANGES";
			if (SaveWrapper.HasKey(text2))
			{
				dictionary3.Add(cdata.editorCampaignsIds[i] + "_CHANGES", SaveWrapper.GetString(text2));
			}
		}
		
		DeleteAllSaves(deleteOnCloud: false);
		for (int i = 0; i < saves.GetSavesCount(); i++)
		{
			string saveName = saves.GetSaveName(i);
			if (saveName != CloudSave_Game.gameplaySaveName)
			{
				SaveWrapper.SetString(saveName, saves.GetSave(saveName));
			}
		}
		SaveWrapper.Save();
		ImportGameplayCloudSave(saves.GetSave(CloudSave_Game.gameplaySaveName));
		if (DevLog.active)
		{
			DevLog.Log("Player: ImportCloudSave commonChangesCounter=" + cdata.commonChangesCounter + " " + GetSavePreview(saves, includeDevice: false));
		}
		bool flag = false;

		Dictionary<string, ValStringUIntInt> dictionary4 = new Dictionary<string, ValStringUIntInt>();
		foreach (KeyValuePair<string, string> item in dictionary)
		{
			GetSaveInfo(item.Value, out var _saveUID, out var _changesCounter);
			dictionary4.Add(item.Key, new ValStringUIntInt(item.Key, _saveUID, _changesCounter));
		}
		Dictionary<string, ValStringUIntInt> dictionary5 = new Dictionary<string, ValStringUIntInt>();
		for (int i = 0; i < cdata.startedCampaignsIds.Count; i++)
		{
			string saveKey2 = GetSaveKey(cdata.startedCampaignsIds[i]);
			uint num = 0u;
			int num2 = 0;
			if (SaveWrapper.HasKey(saveKey2))
			{
				GetSaveInfo(SaveWrapper.GetString(saveKey2), out num, out num2);
			}
			dictionary5.Add(cdata.startedCampaignsIds[i], new ValStringUIntInt(cdata.startedCampaignsIds[i], num, num2));
		}
		if (commonData.cloudSaveUserID != cdata.cloudSaveUserID || commonData.commonSaveUID != cdata.commonSaveUID)
		{
			return;
		}
		foreach (KeyValuePair<string, ValStringUIntInt> item2 in dictionary4)
		{
			if (Campaign.GetType(item2.Key) == Campaign.Type.Social && !IsTypeDownloadedSocialCampaignId(item2.Key))
			{
				continue;
			}
			if (dictionary5.ContainsKey(item2.Key))
			{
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
				int num3 = 0;
				while (num3 < cdata.deletedCampaignsSavesUIDs.Count && (!(cdata.deletedCampaignsSavesUIDs[num3].sval == item2.Value.sval) || cdata.deletedCampaignsSavesUIDs[num3].uval != item2.Value.uval))
				{
					num3++;
				}
				if (num3 >= cdata.deletedCampaignsSavesUIDs.Count)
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
		for (int i = 0; i < commonData.editorCampaignsIds.Count; i++)
		{
			int num4 = 0;
			while (num4 < cdata.editorCampaignsIds.Count && !(commonData.editorCampaignsIds[i] == cdata.editorCampaignsIds[num4]))
			{
				num4++;
			}
			if (num4 >= cdata.editorCampaignsIds.Count)
			{
				for (num4 = 0; num4 < cdata.deletedEditorCampaignsIds.Count && !(commonData.editorCampaignsIds[i] == cdata.deletedEditorCampaignsIds[num4]); num4++)
				{
				}
				if (num4 >= cdata.deletedEditorCampaignsIds.Count && dictionary3.ContainsKey(commonData.editorCampaignsIds[i]))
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
		if (flag)
		{
			RaiseCommonChangesCounter();
			SaveCommon();
		}
		SaveWrapper.Save();
	}

	public static void ImportGameplayCloudSave(string cloudSave)
	{
		JSON.JSONObject jSONObject = new JSON.JSONObject(cloudSave);
		string value = "";
		jSONObject.GetField(ref value, "common");
		SaveWrapper.SetString(GetCommonSaveKey(), value);
		for (int i = 0; i < jSONObject.keys.Count; i++)
		{
			if (jSONObject.keys[i].StartsWith("LEP"))
			{
				string value2 = "";
				jSONObject.GetField(ref value2, jSONObject.keys[i]);
				string value3 = CloudSave_Utils.DecodeBase64(value2);
				SaveWrapper.SetString(jSONObject.keys[i], value3);
			}
		}
		SaveWrapper.Save();
		commonDataInitialized = false;
		LoadCommon();
		for (int j = 0; j < cdata.startedCampaignsIds.Count; j++)
		{
			string saveKey = GetSaveKey(cdata.startedCampaignsIds[j]);
			if ((bool)jSONObject.GetField(saveKey))
			{
				string value4 = "";
				jSONObject.GetField(ref value4, saveKey);
				SaveWrapper.SetString(saveKey, value4);
			}
			else
			{
				SaveWrapper.DeleteKey(saveKey);
				cdata.startedCampaignsIds.RemoveAt(j);
				RaiseCommonChangesCounter();
				j--;
			}
		}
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

	public static string GetSavePreview(CloudSave_Saves saves, bool includeDevice)
	{
		JSON.JSONObject jSONObject = new JSON.JSONObject(saves.GetSave(CloudSave_Game.gameplaySaveName));
		string value = "";
		jSONObject.GetField(ref value, "common");
		GetCommonSaveInfo(value, out var _, out var _cloudSaveUserID, out var _changesCounter, out var _deviceModel);
		List<string> list = new List<string>();
		List<long> list2 = new List<long>();
		for (int i = 0; i < jSONObject.Count; i++)
		{
			if (jSONObject.keys[i].StartsWith("SaveLogic_"))
			{
				string text = jSONObject.keys[i].Substring("SaveLogic_".Length);
				string value2 = "";
				jSONObject.GetField(ref value2, jSONObject.keys[i]);
				GetSaveInfo(value2, out var _name, out var _, out var _time);
				if (!IsTypeDownloadedSocialCampaignId(text))
				{
					string name = CampaignLocalization.GetName(text);
					if (name.Length > 0)
					{
						_name = name;
					}
				}
				GetCampaignCloudGuid(text, out var guid);
				if (guid < 0)
				{
					guid = -guid;
				}
				int org = 0;
				for (; org < list2.Count; org++)
				{
					if (guid < list2[org])
					{
						break;
					}
				}
				list.Insert(org, _name + "\n" + MapText.GetDayTimeText(_time));
				list2.Insert(org, guid);
			}
		}
		string text2;
		if (list.Count == 0)
		{
			text2 = (includeDevice ? _deviceModel : "") + "\n\n" + Trl.Get("tCloudInfoNoCampaigns");
		}
		else
		{
			text2 = (includeDevice ? (_deviceModel + "\n\n") : "");
			for (int j = 0; j < list.Count; j++)
			{
				if (j > 0)
				{
					text2 += "\n\n";
				}
				text2 += list[j];
			}
		}
		return text2;
	}

	public static CloudSave_GameInterface.CompareSaveResult CompareSave(CloudSave_Saves saves1, CloudSave_Saves saves2)
	{
		string text = saves1.GetSave(CloudSave_Game.gameplaySaveName);
		string text2 = saves2.GetSave(CloudSave_Game.gameplaySaveName);
		text = text.Trim();
		text2 = text2.Trim();
		if (text == text2)
		{
			return CloudSave_GameInterface.CompareSaveResult.Equal;
		}
		if (text.Length == 0)
		{
			if (text2.Length > 0)
			{
				return CloudSave_GameInterface.CompareSaveResult.Worse;
			}
			return CloudSave_GameInterface.CompareSaveResult.Equal;
		}
		if (text2.Length == 0)
		{
			return CloudSave_GameInterface.CompareSaveResult.Better;
		}
		JSON.JSONObject jSONObject = new JSON.JSONObject(text);
		string value = "";
		jSONObject.GetField(ref value, "common");
		GetCommonSaveInfo(value, out var _commonSaveUID, out var _cloudSaveUserID, out var _changesCounter, out var _deviceModel);
		JSON.JSONObject jSONObject2 = new JSON.JSONObject(text2);
		string value2 = "";
		jSONObject2.GetField(ref value2, "common");
		GetCommonSaveInfo(value2, out var _commonSaveUID2, out var _cloudSaveUserID2, out var _changesCounter2, out var _deviceModel2);
		if (_cloudSaveUserID != 0 && _cloudSaveUserID2 != 0 && _cloudSaveUserID != _cloudSaveUserID2)
		{
			return CloudSave_GameInterface.CompareSaveResult.ConflictPlayers;
		}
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
		Dictionary<string, ValStringUIntInt> dictionary = new Dictionary<string, ValStringUIntInt>();
		for (int i = 0; i < jSONObject.Count; i++)
		{
			if (jSONObject.keys[i].StartsWith("SaveLogic_"))
			{
				string key = jSONObject.keys[i].Substring("SaveLogic_".Length);
				string value3 = "";
				jSONObject.GetField(ref value3, jSONObject.keys[i]);
				GetSaveInfo(value3, out var _saveUID, out var _changesCounter3);
				dictionary.Add(key, new ValStringUIntInt(key, _saveUID, _changesCounter3));
			}
		}
		Dictionary<string, ValStringUIntInt> dictionary2 = new Dictionary<string, ValStringUIntInt>();
		for (int i = 0; i < jSONObject2.Count; i++)
		{
			if (jSONObject2.keys[i].StartsWith("SaveLogic_"))
			{
				string key2 = jSONObject2.keys[i].Substring("SaveLogic_".Length);
				string value4 = "";
				jSONObject2.GetField(ref value4, jSONObject2.keys[i]);
				GetSaveInfo(value4, out var _saveUID2, out var _changesCounter4);
				dictionary2.Add(key2, new ValStringUIntInt(key2, _saveUID2, _changesCounter4));
			}
		}
		foreach (KeyValuePair<string, ValStringUIntInt> item in dictionary)
		{
			if (dictionary2.ContainsKey(item.Key) && dictionary2[item.Key].uval != dictionary[item.Key].uval)
			{
				return CloudSave_GameInterface.CompareSaveResult.Conflict;
			}
		}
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

	public static bool IsDockedToBase()
	{
		return dockFleetID != "";
	}

	public static int GetShipsNumInCurrentFleet()
	{
		int num = 0;
		foreach (PlayerShip plane in planes)
		{
			if (plane.dockFleetID == dockFleetID)
				num++;
		}
		return num;
	}


	//Posortuj statki 
	public static void SortShips()
	{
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

	private static int StringVal(string s)
	{
		int liczba = 0;
		foreach (char znak in s) liczba += znak;

		return liczba;
	}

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

	public static void JumpTo(Fleet fleet)
	{
		dockFleetID = "";
		spacePosition = fleet.GetPosition();
		int num = planes.Count;
		int flying = 0;
		while (num-- > 0)
		{
			if (planes[num].state == 1)
			{
				planes[num].Jump();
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

	public static PlayerShip GetDefaultPlane()
	{
		return planes[GetDefaultPlaneIndex()];
	}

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

	public static void AddTempStorageShipParts(int cnt)
	{
		tempStorageShipParts += cnt;
	}

	public static void AddEditorCampaignId(string id)
	{
		LoadCommon();
		RemoveEditorCampaignId(id);
		cdata.editorCampaignsIds.Add(id);
		RaiseCommonChangesCounter();
		SaveCommon();
	}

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

	public static List<string> GetEditorCampaignsIds()
	{
		if (isInitializingCommon)
		{
			return new List<string>();
		}
		LoadCommon();
		bool flag = false;
		for (int i = 0; i < cdata.editorCampaignsIds.Count; i++)
		{
			if (!SaveWrapper.HasKey("LEP" + cdata.editorCampaignsIds[i]))
			{
				cdata.editorCampaignsIds.RemoveAt(i);
				flag = true;
				i--;
			}
		}
		if (flag)
		{
			RaiseCommonChangesCounter();
			SaveCommon();
		}
		return cdata.editorCampaignsIds;
	}

	public static void AddDownloadedSocialCampaign(long guid, string save)
	{
		LoadCommon();
		string text = "Social__" + guid;
		RemoveDownloadedSocialCampaignId(text);
		cdata.downloadedCampaignsIds.Add(text);
		SaveWrapper.SetString("LEP" + text, save);
		SaveWrapper.Save();
		RaiseCommonChangesCounter();
		SaveCommon();
		Campaign.ReloadSocial();
	}

	public static bool IsDownloadedSocialCampaignAdded(long guid)
	{
		LoadCommon();
		string item = "Social__" + guid;
		for (int i = 0; i < cdata.downloadedCampaignsIds.Count; i++)
		{
			if (cdata.downloadedCampaignsIds[i] == item)
			{
				return true;
			}
		}
		return false;
	}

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

	public static List<string> GetDownloadedSocialCampaignsIds()
	{
		if (isInitializingCommon)
		{
			return new List<string>();
		}
		LoadCommon();
		bool flag = false;
		for (int i = 0; i < cdata.downloadedCampaignsIds.Count; i++)
		{
			if (!SaveWrapper.HasKey("LEP" + cdata.downloadedCampaignsIds[i]))
			{
				cdata.downloadedCampaignsIds.RemoveAt(i);
				flag = true;
				i--;
			}
		}
		if (flag)
		{
			RaiseCommonChangesCounter();
			SaveCommon();
		}
		return cdata.downloadedCampaignsIds;
	}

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

	public static void InitCustomizedShipColors(Color[] defaultColors, int maxCnt)
	{
		for (int i = cdata.customizedShipColors.Count; i < Mathf.Min(defaultColors.Length, maxCnt); i++)
		{
			Color item = defaultColors[i];
			item.a = 0.5f;
			cdata.customizedShipColors.Add(item);
		}
	}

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
		while (idx >= cdata.customizedShipColors.Count)
		{
			cdata.customizedShipColors.Add(new Color(1f, 1f, 1f, 0.5f));
		}
		cdata.customizedShipColors[idx] = c;
		RaiseCommonChangesCounter();
	}
}

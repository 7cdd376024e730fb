// Stand-in for the game's servers: the cloud-save and community actions (the "Action" field of each POST), answered
// from what the server was sent and keeps in memory: accounts, saves, published campaigns, ratings, scores, codes.
// Replies use the tags the client parses (CloudSave_ServerCoroutine_*, ServerWWW); errors are <ERROR=key>, key a text id.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace SpaceCommander.GameServer
{
	public class CloudStore
	{
		public const string ErrorWrongGame = "tCloudErrorWrongGame";
		public const string ErrorSession = "tCloudErrorSession";
		public const string ErrorAccountNotFound = "tCloudErrorAccountNotFound";
		public const string ErrorWrongPassword = "tCloudErrorWrongPassword";
		public const string ErrorAccountExists = "tCloudErrorAccountExists";
		public const string ErrorInvalidMail = "tCloudErrorInvalidMail";
		public const string ErrorSaveChecksum = "tCloudErrorSaveChecksum";
		public const string ErrorInvalidCode = "tCloudErrorInvalidCode";
		public const string ErrorCodeUsed = "tCloudErrorCodeUsed";
		public const string ErrorPlayerNameEmpty = "tCloudErrorPlayerNameEmpty";
		public const string ErrorPlayerNameTaken = "tCloudErrorPlayerNameTaken";
		public const string ErrorCampaignNotFound = "tCloudErrorCampaignNotFound";
		public const string ErrorScoreChecksum = "tCloudErrorScoreChecksum";
		public const string ErrorUnknownAction = "tCloudErrorUnknownAction";

		const int leaderboardRows = 100;

		readonly object gate = new object();
		readonly Dictionary<string, string> sessions = new Dictionary<string, string>(); // SID -> AES keys ("" until sent)
		readonly List<CloudAccount> accounts = new List<CloudAccount>();
		readonly List<CommunityCampaign> campaigns = new List<CommunityCampaign>();
		readonly Dictionary<long, List<CampaignScore>> scores = new Dictionary<long, List<CampaignScore>>();
		readonly Dictionary<string, RedeemCode> codes = new Dictionary<string, RedeemCode>(StringComparer.OrdinalIgnoreCase);
		uint nextAccountId = 1;
		long nextCampaignGuid = 1;

		// games accepted: "<GameName>|<GameVersion>"; the client sends Hash = MD5 of that text
		public readonly HashSet<string> Games = new HashSet<string> { "SpaceCommander|1.0.0.0" };
		// salt of the save and score checksums, shared with the client (CloudSave_Config.md5salt)
		public string Md5Salt = "SpaceCommander_CloudSave";
		public int MinSaveDelayMinutes = 1;
		// gifts announced to every player at login (ADD_PLAYER_GIFTS)
		public string PlayerGifts = "";

		public void AddCode(string code, string sku, int uses = 0)
		{
			lock (gate) codes[code] = new RedeemCode { Code = code, Sku = sku, Uses = uses };
		}

		public CloudAccount FindAccount(string mail)
		{
			lock (gate) return accounts.Find(a => string.Equals(a.Mail, mail.Trim(), StringComparison.OrdinalIgnoreCase));
		}

		public List<CommunityCampaign> GetCampaigns()
		{
			lock (gate) return new List<CommunityCampaign>(campaigns);
		}

		// the scores of a campaign's leaderboard, best first
		public List<CampaignScore> GetScores(long guid)
		{
			lock (gate) return Ranked(guid);
		}

		public string Handle(Dictionary<string, string> form)
		{
			lock (gate)
			{
				string action = Field(form, "Action");
				if (!Games.Select(Md5).Contains(Field(form, "Hash")) || !Games.Contains(Field(form, "GameName") + "|" + Field(form, "GameVersion")))
					return Error(ErrorWrongGame);
				string sid = Field(form, "SID");
				if (action != "OpenSSLconnexion" && sid.Length > 0 && !sessions.ContainsKey(sid))
					return Error(ErrorSession);

				switch (action)
				{
					case "OpenSSLconnexion": return OpenSession();
					case "EstablishAESSecurity": return SetSessionKeys(sid, Field(form, "AES_KEYS"));
					case "RegisterV2": return Register(form);
					case "LoginV2": return Login(form);
					case "SendResetPassword": return SendResetPassword(form);
					case "SetGameSaveParamsV2": return SetCampaignParams(form);
					case "GetGameSavesListV2": return GetCampaignList(form);
				}

				// the rest need the account (GetGameSaveV2 and Multi_GetScoreLeaderboard only when the mail is sent)
				CloudAccount account = null;
				bool optional = action == "GetGameSaveV2" || action == "Multi_GetScoreLeaderboard";
				if (!optional || form.ContainsKey("Mail"))
				{
					string error = Authenticate(form, out account);
					if (error != null)
						return Error(error);
				}

				switch (action)
				{
					case "LoadGameSaveV2": return SavesReply(account, null);
					case "StoreGameSaveV2": return StoreSaves(account, form);
					case "ChangePassword":
						account.PasswordMd5 = Field(form, "NewPassword");
						return "<CHANGE_OK>";
					case "DeleteAccount":
						accounts.Remove(account);
						foreach (CommunityCampaign c in campaigns.Where(c => c.AuthorId == account.Id))
							c.Listed = false;
						foreach (List<CampaignScore> list in scores.Values)
							list.RemoveAll(s => s.AccountId == account.Id);
						return "<OK>";
					case "SetNewsletter":
						account.Newsletter = Field(form, "Newsletter") == "1";
						return "<OK>";
					case "ResetAddSkuItems":
						account.AddSkuItems = "";
						return "<OK>";
					case "RedeemCode": return Redeem(account, Field(form, "Code").Trim());
					case "Multi_ChangePlayerName": return ChangePlayerName(account, Field(form, "PlayerName").Trim());
					case "GetGameSaveV2": return GetCampaign(account, form);
					case "Multi_SetTopScore": return SetTopScore(account, form);
					case "Multi_GetScoreLeaderboard": return GetLeaderboard(account, form);
				}
				return Error(ErrorUnknownAction + "#" + action);
			}
		}

		static string Field(Dictionary<string, string> form, string key)
		{
			return form.TryGetValue(key, out string v) && v != null ? v : "";
		}

		static int IntField(Dictionary<string, string> form, string key, int def)
		{
			return int.TryParse(Field(form, key), NumberStyles.Integer, CultureInfo.InvariantCulture, out int v) ? v : def;
		}

		static string Error(string code) => "<ERROR=" + code + ">";

		public static string Md5(string text)
		{
			byte[] hash = MD5.HashData(Encoding.UTF8.GetBytes(text));
			return Convert.ToHexString(hash).ToLowerInvariant();
		}

		static string B64(string text) => Convert.ToBase64String(Encoding.UTF8.GetBytes(text ?? ""));

		static string FromB64(string text)
		{
			try { return Encoding.UTF8.GetString(Convert.FromBase64String(text)); }
			catch (FormatException) { return ""; }
		}

		static bool ValidMail(string mail)
		{
			string[] parts = mail.Split('@');
			return parts.Length == 2 && parts[0].Length > 0 && parts[1].Contains('.') && !parts[1].EndsWith(".");
		}

		string OpenSession()
		{
			string sid = Guid.NewGuid().ToString("N");
			sessions[sid] = "";
			using RSA rsa = RSA.Create(1024);
			RSAParameters p = rsa.ExportParameters(false);
			return sid + "<SSL_CONNEXION_SEPARATOR>" + Convert.ToBase64String(p.Modulus) + "<SSL_CONNEXION_SEPARATOR>" + Convert.ToBase64String(p.Exponent);
		}

		string SetSessionKeys(string sid, string keys)
		{
			if (sid.Length == 0)
				return Error(ErrorSession);
			if (!keys.Contains("<AES_KEYS_SEPARATOR>"))
				return "MALFORMED KEYS";
			sessions[sid] = keys;
			return "<AES_KEYS_OK>";
		}

		string Authenticate(Dictionary<string, string> form, out CloudAccount account)
		{
			account = FindAccountLocked(Field(form, "Mail"));
			if (account == null)
				return ErrorAccountNotFound;
			if (account.PasswordMd5 != Field(form, "Password"))
			{
				account = null;
				return ErrorWrongPassword;
			}
			return null;
		}

		CloudAccount FindAccountLocked(string mail)
		{
			mail = mail.Trim();
			return mail.Length == 0 ? null : accounts.Find(a => string.Equals(a.Mail, mail, StringComparison.OrdinalIgnoreCase));
		}

		string Register(Dictionary<string, string> form)
		{
			string mail = Field(form, "Mail").Trim();
			if (!ValidMail(mail))
				return Error(ErrorInvalidMail);
			if (FindAccountLocked(mail) != null)
				return Error(ErrorAccountExists);
			CloudAccount account = new CloudAccount
			{
				Id = nextAccountId++,
				Mail = mail,
				PasswordMd5 = Field(form, "Password"),
				Newsletter = Field(form, "Newsletter") == "1",
			};
			accounts.Add(account);
			return LoginReply(account, form);
		}

		string Login(Dictionary<string, string> form)
		{
			string error = Authenticate(form, out CloudAccount account);
			return error != null ? Error(error) : LoginReply(account, form);
		}

		string LoginReply(CloudAccount account, Dictionary<string, string> form)
		{
			string device = Field(form, "DeviceId");
			if (device.Length > 0 && !account.DeviceIds.Contains(device))
				account.DeviceIds.Add(device);

			StringBuilder sb = new StringBuilder("<LOGIN_OK>");
			sb.Append("<ACCOUNT_ID=").Append(account.Id).Append('>');
			sb.Append("<PLAYER_NAME=").Append(B64(account.PlayerName)).Append('>');
			sb.Append("<NEWSLETTER=").Append(account.Newsletter ? 1 : 0).Append('>');
			sb.Append("<CLAN_ID=0><CLAN_TAG=>");
			sb.Append("<BAN_INFO=").Append(account.BanInfo).Append('>');
			sb.Append("<MIN_SAVE_DELAY=").Append(MinSaveDelayMinutes).Append('>');
			sb.Append("<EVERY_ENTER_LOGINS=0>");
			if (account.AddSkuItems.Length > 0)
				sb.Append("<ADD_SKU_ITEMS>").Append(account.AddSkuItems).Append("</ADD_SKU_ITEMS>");
			if (PlayerGifts.Length > 0)
				sb.Append("<ADD_PLAYER_GIFTS>").Append(PlayerGifts).Append("</ADD_PLAYER_GIFTS>");
			sb.Append(SavesReply(account, form));
			return sb.ToString();
		}

		// <##SAVE_name=md5 props>data</##SAVE> for each save; the data is left out where the client sent the same MD5
		static string SavesReply(CloudAccount account, Dictionary<string, string> localMd5)
		{
			if (account.Saves.Count == 0)
				return "<NO_SAVE>";
			StringBuilder sb = new StringBuilder();
			foreach (StoredSave s in account.Saves)
			{
				bool same = localMd5 != null && Field(localMd5, "DataMD5_" + s.Name) == s.Md5;
				sb.Append("<##SAVE_").Append(s.Name).Append('=').Append(s.Md5);
				if (s.Properties.Length > 0)
					sb.Append(' ').Append(s.Properties);
				sb.Append('>').Append(same ? "" : s.Data).Append("</##SAVE>");
			}
			return sb.ToString();
		}

		string StoreSaves(CloudAccount account, Dictionary<string, string> form)
		{
			List<StoredSave> sent = new List<StoredSave>();
			int count = IntField(form, "SavesCount", 0);
			for (int i = 0; i < count; i++)
			{
				string name = Field(form, "SaveName_" + i);
				StoredSave save = new StoredSave
				{
					Name = name,
					Data = Field(form, "Data_" + name),
					Md5 = Field(form, "DataMD5_" + name),
					Properties = Field(form, "DataProps_" + name).Trim(),
				};
				if (name.Length == 0 || save.Md5 != Md5(save.Data + Md5Salt))
					return Error(ErrorSaveChecksum + "#" + name);
				sent.Add(save);
			}
			account.Saves.Clear();
			account.Saves.AddRange(sent);
			PublishProjects(account);
			return "<SAVE_OK>";
		}

		// a level-editor project save ("LEP<id>", not its "_CHANGES" working copy) sent with ready=1 is a published
		// campaign; one no longer sent or sent with ready=0 leaves the list
		void PublishProjects(CloudAccount account)
		{
			foreach (CommunityCampaign c in campaigns.Where(c => c.AuthorId == account.Id))
				c.Listed = false;
			foreach (StoredSave s in account.Saves)
			{
				if (!s.Name.StartsWith("LEP") || s.Name.EndsWith("_CHANGES") || s.GetProperty("ready") != "1")
					continue;
				CommunityCampaign c = campaigns.Find(x => x.AuthorId == account.Id && x.SaveName == s.Name);
				if (c == null)
				{
					c = new CommunityCampaign { Guid = nextCampaignGuid++, AuthorId = account.Id, SaveName = s.Name };
					campaigns.Add(c);
				}
				c.Data = s.Data;
				c.TitleBase64 = s.GetProperty("title");
				c.Leaderboard = s.GetProperty("leaderboard") == "1";
				c.Listed = true;
			}
		}

		string SendResetPassword(Dictionary<string, string> form)
		{
			CloudAccount account = FindAccountLocked(Field(form, "Mail"));
			if (account == null)
				return Error(ErrorAccountNotFound);
			// no mail goes out: the request is kept with the language the mail would be written in
			account.PasswordResetRequests.Add(Field(form, "lang"));
			return "<SEND_RESETPASSWORD_OK>";
		}

		string Redeem(CloudAccount account, string code)
		{
			if (!codes.TryGetValue(code, out RedeemCode c) || (c.Uses > 0 && c.Used >= c.Uses))
				return Error(ErrorInvalidCode);
			if (!account.RedeemedCodes.Add(c.Code))
				return Error(ErrorCodeUsed);
			c.Used++;
			return "<OK><SKU=" + c.Sku + ">";
		}

		string ChangePlayerName(CloudAccount account, string name)
		{
			if (name.Length == 0)
				return Error(ErrorPlayerNameEmpty);
			if (accounts.Any(a => a != account && string.Equals(a.PlayerName, name, StringComparison.OrdinalIgnoreCase)))
				return Error(ErrorPlayerNameTaken);
			account.PlayerName = name;
			return "<CHANGENAME_OK>";
		}

		CommunityCampaign FindCampaign(Dictionary<string, string> form, string key)
		{
			return long.TryParse(Field(form, key), out long guid) ? campaigns.Find(c => c.Guid == guid) : null;
		}

		string SetCampaignParams(Dictionary<string, string> form)
		{
			CommunityCampaign c = FindCampaign(form, "SaveId");
			if (c == null)
				return Error(ErrorCampaignNotFound);
			int rating = IntField(form, "Rating", -1);
			if (rating >= 1 && rating <= 5)
			{
				int prev = IntField(form, "PrevRating", -1);
				if (prev >= 1 && c.RatingCount > 0) c.RatingSum -= prev; // the player changes his rating
				else c.RatingCount++;
				c.RatingSum += rating;
			}
			int difficulty = IntField(form, "Difficulty", -1);
			if (difficulty >= 1 && difficulty <= 3)
			{
				int prev = IntField(form, "PrevDifficulty", -1);
				if (prev >= 1 && c.DifficultyCount > 0) c.DifficultySum -= prev;
				else c.DifficultyCount++;
				c.DifficultySum += difficulty;
			}
			if (Field(form, "IncreaseGamesCount") == "1") c.GamesCount++;
			if (Field(form, "IncreaseGames2Count") == "1") c.Games2Count++;
			return "<SETPARAMS_OK>";
		}

		string CampaignParams(CommunityCampaign c)
		{
			CloudAccount author = accounts.Find(a => a.Id == c.AuthorId);
			CultureInfo inv = CultureInfo.InvariantCulture;
			return "id=" + c.Guid
				+ ",title=" + c.TitleBase64
				+ ",account_id=" + c.AuthorId
				+ ",player_name=" + B64(author == null ? "" : author.PlayerName)
				+ ",author_difficulty=0"
				+ ",missions=" + (c.Leaderboard ? 1 : 0)
				+ ",nation=" + c.Nation
				+ ",rating_cnt=" + c.RatingCount
				+ ",rating_avrg=" + c.RatingAverage.ToString("0.###", inv)
				+ ",rating_weight=" + c.RatingWeight.ToString("0.###", inv)
				+ ",difficulty_cnt=" + c.DifficultyCount
				+ ",difficulty_avrg=" + c.DifficultyAverage.ToString("0.###", inv)
				+ ",difficulty_lvl=" + DifficultyLevel(c)
				+ ",totalgames_cnt=" + c.GamesCount
				+ ",totalgames2_cnt=" + c.Games2Count;
		}

		static int DifficultyLevel(CommunityCampaign c) => (int)Math.Round(c.DifficultyAverage, MidpointRounding.AwayFromZero);

		string GetCampaign(CloudAccount account, Dictionary<string, string> form)
		{
			CommunityCampaign c = FindCampaign(form, "SaveId");
			if (c == null)
				return Error(ErrorCampaignNotFound);
			string reply = "<PARAMS>" + CampaignParams(c) + "</PARAMS>";
			if (Field(form, "RetSave") == "1")
				reply += "<##SAVE>" + c.Data + "</##SAVE>";
			if (account != null && Field(form, "IncludePlayerScore") == "2")
				reply += PlayerScoreRow(c.Guid, account.Id);
			return reply;
		}

		string GetCampaignList(Dictionary<string, string> form)
		{
			IEnumerable<CommunityCampaign> list = campaigns.Where(c => c.Listed);

			string author = FromB64(Field(form, "Author")).Trim();
			if (author.Length > 0)
			{
				HashSet<uint> ids = new HashSet<uint>(accounts.Where(a => string.Equals(a.PlayerName, author, StringComparison.OrdinalIgnoreCase)).Select(a => a.Id));
				if (ids.Count == 0)
					return "<AUTHOR_NOT_FOUND>";
				list = list.Where(c => ids.Contains(c.AuthorId));
			}
			int nation = IntField(form, "Nation", -1);
			if (nation >= 0)
				list = list.Where(c => c.Nation == nation);
			int difficulty = IntField(form, "Difficulty", 0);
			if (difficulty > 0)
				list = list.Where(c => DifficultyLevel(c) == difficulty);
			string only = Field(form, "OnlyId");
			if (only.Length > 0)
			{
				HashSet<string> ids = new HashSet<string>(only.Split(';'));
				list = list.Where(c => ids.Contains(c.Guid.ToString()));
			}

			switch (IntField(form, "SortByType", 0))
			{
				case 0: list = list.OrderByDescending(c => c.GamesCount).ThenByDescending(c => c.Guid); break; // CompletedMissions
				case 1: list = list.OrderByDescending(c => c.RatingWeight).ThenByDescending(c => c.Guid); break; // Rating
				case 2: list = list.OrderByDescending(c => c.Guid); break; // New
				case 3: list = list.OrderBy(c => Random.Shared.Next()); break; // Random
				default: list = list.OrderByDescending(c => c.Games2Count).ThenByDescending(c => c.Guid); break; // CompletedCampaigns
			}
			List<CommunityCampaign> sorted = list.ToList();
			if (long.TryParse(Field(form, "TopId"), out long top) && top != 0)
			{
				int i = sorted.FindIndex(c => c.Guid == top);
				if (i > 0)
				{
					CommunityCampaign c = sorted[i];
					sorted.RemoveAt(i);
					sorted.Insert(0, c);
				}
			}

			int start = Math.Max(0, IntField(form, "StartIndex", 0));
			int max = Math.Max(0, IntField(form, "MaxCount", 10));
			StringBuilder sb = new StringBuilder("<TOTAL_COUNT=" + sorted.Count + ">");
			foreach (CommunityCampaign c in sorted.Skip(start).Take(max))
				sb.Append("<SAVE>").Append(CampaignParams(c)).Append("</SAVE>");
			return sb.ToString();
		}

		string SetTopScore(CloudAccount account, Dictionary<string, string> form)
		{
			string guidText = Field(form, "CampaignGuid"), scoreText = Field(form, "Score");
			string hash = Md5(guidText + scoreText + Field(form, "SessionID") + Field(form, "SessionKey") + Md5Salt);
			if (!long.TryParse(guidText, out long guid) || !int.TryParse(scoreText, out int points) || hash != Field(form, "SessionHash"))
				return Error(ErrorScoreChecksum);
			if (!scores.TryGetValue(guid, out List<CampaignScore> list))
				scores[guid] = list = new List<CampaignScore>();
			CampaignScore s = list.Find(x => x.AccountId == account.Id);
			if (s == null)
				list.Add(s = new CampaignScore { AccountId = account.Id, Points = points });
			s.Points = Math.Max(s.Points, points);
			s.Games++;
			return "<SETSCORE_OK>";
		}

		List<CampaignScore> Ranked(long guid)
		{
			return scores.TryGetValue(guid, out List<CampaignScore> list)
				? list.OrderByDescending(s => s.Points).ThenBy(s => s.AccountId).ToList()
				: new List<CampaignScore>();
		}

		string ScoreRow(CampaignScore s, int position)
		{
			CloudAccount a = accounts.Find(x => x.Id == s.AccountId);
			return "<SCORE_PLAYER>account_id=" + s.AccountId + ",name=" + B64(a == null ? "" : a.PlayerName)
				+ ",games=" + s.Games + ",points=" + s.Points + ",position=" + position + "</SCORE_PLAYER>";
		}

		string PlayerScoreRow(long guid, uint accountId)
		{
			List<CampaignScore> ranked = Ranked(guid);
			int i = ranked.FindIndex(s => s.AccountId == accountId);
			return i < 0 ? "" : ScoreRow(ranked[i], i + 1);
		}

		string GetLeaderboard(CloudAccount account, Dictionary<string, string> form)
		{
			if (!long.TryParse(Field(form, "CampaignGuid"), out long guid))
				return Error(ErrorCampaignNotFound);
			List<CampaignScore> ranked = Ranked(guid);
			StringBuilder sb = new StringBuilder();
			for (int i = 0; i < ranked.Count && i < leaderboardRows; i++)
				sb.Append(ScoreRow(ranked[i], i + 1));
			if (account != null && Field(form, "IncludePlayerScore") == "2")
			{
				int mine = ranked.FindIndex(s => s.AccountId == account.Id);
				if (mine >= leaderboardRows)
					sb.Append(ScoreRow(ranked[mine], mine + 1));
			}
			return sb.Length == 0 ? "<NO_SCORES>" : sb.ToString();
		}
	}
}

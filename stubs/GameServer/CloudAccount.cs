// Stand-in for the game's servers: one cloud account as the server keeps it.
using System.Collections.Generic;

namespace SpaceCommander.GameServer
{
	public class CloudAccount
	{
		public uint Id;
		public string Mail = "";
		// MD5 of the password, as the client sends it
		public string PasswordMd5 = "";
		public string PlayerName = "";
		public bool Newsletter;
		public string BanInfo = "";
		// SKUs the server grants at the next login (ADD_SKU_ITEMS), until the client resets them
		public string AddSkuItems = "";
		public readonly List<string> DeviceIds = new List<string>();
		// saves by name, in the order they were sent
		public readonly List<StoredSave> Saves = new List<StoredSave>();
		public readonly HashSet<string> RedeemedCodes = new HashSet<string>();
		public readonly List<string> PasswordResetRequests = new List<string>();
	}
}

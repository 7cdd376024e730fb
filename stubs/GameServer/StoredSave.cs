// Stand-in for the game's servers: one save of an account (its data, salted MD5 and "key=value" properties).
namespace SpaceCommander.GameServer
{
	public class StoredSave
	{
		public string Name = "";
		public string Data = "";
		public string Md5 = "";
		public string Properties = "";

		public string GetProperty(string key)
		{
			foreach (string pair in Properties.Split(' '))
			{
				int eq = pair.IndexOf('=');
				if (eq > 0 && pair.Substring(0, eq) == key)
					return pair.Substring(eq + 1);
			}
			return "";
		}
	}
}

// Values below 1 get no radar icon; the value indexes the radar colours (0 is the player).
public enum eParty
{
	/// <summary>
	/// none must stay below 1 to keep entities without a radar icon.
	/// </summary>
	none = 0,
	friend = 1,
	enemy = 2
}

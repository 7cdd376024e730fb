// Values below 1 get no radar icon; the value indexes the radar colours (0 is the player).
public enum eParty
{
	none = 0,
	enemy = 1,
	friend = 2
}

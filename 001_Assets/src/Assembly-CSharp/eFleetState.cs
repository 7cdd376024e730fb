// The editor cycles hidden..known.
public enum eFleetState
{
	/// <summary>
	/// The values are explicit, so reordering the names does not change them.
	/// </summary>
	hidden = 0,
	unknown = 1,
	known = 2
}

// Names are part of the planet material paths (Planets/planet_<name>, Planets/planet_space_<name>).
public enum eSpaceLocationIcon
{
	/// <summary>
	/// none is value 0, so a default-initialized field means no icon.
	/// </summary>
	none,
	asteroids,
	wormhole,
	mercury,
	venus,
	earth,
	moon,
	mars,
	jupiter,
	io,
	europa,
	ganymede,
	callisto,
	saturn,
	titan,
	uran,
	neptune,
	giant_red,
	giant_orange,
	giant_green,
	giant_cyan,
	giant_blue,
	giant_violet
}

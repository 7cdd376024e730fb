// Locations on a planet; each value is the eLocation of the same name.
public enum eLocationOn
{
	/// <summary>
	/// Each member takes its value from eLocation, so casting a member to eLocation gives the
	/// location of the same name; casting an eLocation that is not listed here gives an unnamed
	/// eLocationOn value.
	/// </summary>
	surface_io = eLocation.surface_io,
	surface_calisto = eLocation.surface_calisto,
	surface_ganymede = eLocation.surface_ganymede,
	surface_titan = eLocation.surface_titan,
	surface_mars = eLocation.surface_mars,
	surface_mercury = eLocation.surface_mercury,
	/// <summary>
	/// Earth has four regions here rather than a single surface entry.
	/// </summary>
	earth_pacific = eLocation.earth_pacific,
	earth_europe = eLocation.earth_europe,
	earth_desert = eLocation.earth_desert,
	earth_winter = eLocation.earth_winter,
	/// <summary>
	/// Cloud layers of the gas planets, followed by those of the coloured giants.
	/// </summary>
	jupiter_clouds = eLocation.jupiter_clouds,
	saturn_clouds = eLocation.saturn_clouds,
	uran_clouds = eLocation.uran_clouds,
	neptune_clouds = eLocation.neptune_clouds,
	red_giant_clouds = eLocation.red_giant_clouds,
	orange_giant_clouds = eLocation.orange_giant_clouds,
	green_giant_clouds = eLocation.green_giant_clouds,
	cyan_giant_clouds = eLocation.cyan_giant_clouds,
	blue_giant_clouds = eLocation.blue_giant_clouds,
	violet_giant_clouds = eLocation.violet_giant_clouds
}

// Below 20: space; from surface_aqua: atmosphere; from cloud_red: clouds. Each eLocationOn value is also a value here;
// value % 10 (0..4) picks the spot around the parent planet (A_AddLocation).
public enum eLocation
{
	none = 0,
	space = 1,
	space_close = 2,
	orbit = 3,
	lo_orbit = 4,
	hi_orbit = 5,
	asteroidsField = 6,
	asteroidsBelt = 7,
	planet = none,	// the planet body itself: SpaceMap orbits and finds planets as "none" locations with an orbit, not a jump target

	surface_aqua = 20,
	surface_mercury = 21,
	surface_io = 22,
	surface_calisto = 23,
	surface_ganymede = 24,
	surface_titan = 30,
	surface_mars = 31,
	earth_pacific = 40,
	earth_europe = 41,
	earth_desert = 42,
	earth_winter = 43,
	station_earth = 50,
	terraform_desert = 51,

	cloud_red = 60,
	jupiter_clouds = 61,
	saturn_clouds = 62,
	uran_clouds = 63,
	neptune_clouds = 64,
	red_giant_clouds = 70,
	orange_giant_clouds = 71,
	green_giant_clouds = 72,
	cyan_giant_clouds = 73,
	blue_giant_clouds = 74,
	violet_giant_clouds = 80
}

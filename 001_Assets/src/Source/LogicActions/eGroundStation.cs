// Ground-station parts: same numbers as the matching eShip values.
public enum eGroundStation
{
	/// <summary>
	/// Because each value copies its eShip number, a plain cast converts a part between
	/// eGroundStation and eShip directly; an eShip value with no match here still casts, giving an
	/// unnamed eGroundStation.
	/// </summary>
	station_G_farm = eShip.station_G_farm,
	station_G_habitat = eShip.station_G_habitat,
	station_G_mine_oxygen = eShip.station_G_mine_oxygen,
	station_G_mine_water = eShip.station_G_mine_water,
	station_G_mine_metal = eShip.station_G_mine_metal,
	station_G_mine_minerals = eShip.station_G_mine_minerals,
	station_G_mine_uranium = eShip.station_G_mine_uranium,
	station_G_forge = eShip.station_G_forge,
	station_G_chemical_plants = eShip.station_G_chemical_plants,
	station_G_fuel_refinery = eShip.station_G_fuel_refinery,
	station_G_landing_hangar = eShip.station_G_landing_hangar
}

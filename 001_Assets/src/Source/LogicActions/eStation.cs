// Space-station parts: same numbers as the matching eShip values.
public enum eStation
{
	/// <summary>
	/// Each value copies its eShip number, so a plain cast converts between eStation and eShip;
	/// casting any other eShip value gives an unnamed eStation rather than an error.
	/// </summary>
	station_A_farm = eShip.station_A_farm,
	station_A_lab = eShip.station_A_lab,
	station_A_military = eShip.station_A_military,
	station_A_toolshop = eShip.station_A_toolshop,
	station_A_shipyard = eShip.station_A_shipyard,
	station_A_electronic = eShip.station_A_electronic,
	station_A_clothes_factory = eShip.station_A_clothes_factory,
	station_A_habitat = eShip.station_A_habitat,
	station_A_landing_hangar = eShip.station_A_landing_hangar,
	/// <summary>
	/// The B parts list the same nine kinds as the A parts, in the same order.
	/// </summary>
	station_B_farm = eShip.station_B_farm,
	station_B_lab = eShip.station_B_lab,
	station_B_military = eShip.station_B_military,
	station_B_toolshop = eShip.station_B_toolshop,
	station_B_shipyard = eShip.station_B_shipyard,
	station_B_electronic = eShip.station_B_electronic,
	station_B_clothes_factory = eShip.station_B_clothes_factory,
	station_B_habitat = eShip.station_B_habitat,
	station_B_landing_hangar = eShip.station_B_landing_hangar
}

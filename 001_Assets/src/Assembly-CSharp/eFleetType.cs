// FleetIcon indexes its materials by this value; types below smallStation show their ship count.
public enum eFleetType
{
	jumpGate,
	station_A,
	station_B,
	station_G,
	outpost,
	depot,
	carrier,
	/// <summary>
	/// Types are compared by order, so inserting a type above this line changes which types show
	/// counts.
	/// </summary>
	smallStation,
	civilShip,
	unknown
}

// 0 = no icon; RadarSymbol shows min(3, type - 1) and treats 5 apart.
public enum eRadarType
{
	/// <summary>
	/// Explicit values feed arithmetic in RadarSymbol; changing a number changes the icon shown.
	/// </summary>
	no_radar = 0,
	fighter = 1,
	bigShip = 2,
	capitalShip = 3,
	station = 4,
	jumpGate = 5
}

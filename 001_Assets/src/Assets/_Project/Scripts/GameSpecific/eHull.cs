/// <summary>
/// Hull kinds; smallShip is 0, the value an unset field holds.
/// </summary>
public enum eHull
{
	smallShip,
	capital_ship,
	ship_system
}

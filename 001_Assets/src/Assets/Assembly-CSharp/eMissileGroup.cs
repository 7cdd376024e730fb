/// <summary>
/// Missile groups: none, small and medium rockets, torpedoes.
/// </summary>
public enum eMissileGroup
{
	none = 0,
	rocket_sm = 1,
	rocket_med = 2,
	torpedo = 3
}

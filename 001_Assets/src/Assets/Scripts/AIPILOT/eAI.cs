/// <summary>
/// AI kinds by ship class; fighter is 0, the enum's default value.
/// </summary>
public enum eAI
{
	fighter,
	corvette,
	capitalShip
}

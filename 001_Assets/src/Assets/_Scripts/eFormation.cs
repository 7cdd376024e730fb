// Index into Squadron.aFormation.
public enum eFormation
{
	/// <summary>
	/// Values are positions in Squadron.aFormation; keep this order in step with it.
	/// </summary>
	lineAbreast,
	column,
	diagonal,
	vanguard
}

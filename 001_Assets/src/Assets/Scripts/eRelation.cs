/// <summary>
/// Relation state with two values; neutral is the default, being zero.
/// </summary>
public enum eRelation
{
	neutral,
	war
}

// Index into PlaneColorSetup.decals.
public enum eDecal
{
	/// <summary>
	/// Positions must match PlaneColorSetup.decals; a member without an entry there indexes past
	/// it.
	/// </summary>
	decal1,
	decal2,
	decal3,
	decal4
}

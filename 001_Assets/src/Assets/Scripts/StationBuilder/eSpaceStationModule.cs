/// <summary>
/// Station module kinds; core is 0, which any unset field holds.
/// </summary>
public enum eSpaceStationModule
{
	core,
	module,
	hangar
}

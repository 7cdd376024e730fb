// none is lowest (SpaceLocation.HasRing: ring > none).
public enum eRing
{
	none,
	random,
	saturn
}

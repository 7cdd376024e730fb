/// <summary>
/// Two crosshair types; forward is 0 and back is 1, the default.
/// </summary>
public enum eCrosshairType
{
	forward,
	back
}

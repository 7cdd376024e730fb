/// <summary>
/// Sound effects; fxnone is 0, the default of an unassigned eSoundFX field.
/// </summary>
public enum eSoundFX
{
	fxnone,
	boost_loop,
	boost_start,
	trusters_loop,
	shoot_plasma,
	target_lock_on,
	gun_hit
}

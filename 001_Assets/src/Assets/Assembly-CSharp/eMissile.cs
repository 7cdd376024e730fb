// Index into MissileManager.prefab (92 slots); values <= 12 are energy shots.
public enum eMissile
{
	none = 0,
	plasma = 1,
	small_missile_auto_aim = 20
}

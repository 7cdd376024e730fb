// Energy weapons first: (int)type <= plasmaGun means no ammo. Exactly 9 values (Weapons keeps back cannons at index + 9).
public enum eCannonType
{
	laserGun,
	ionCannon,
	plasmaGun,
	gun,
	railgun,
	machinegun,
	rocket_sm,
	rocket_med,
	torpedo
}

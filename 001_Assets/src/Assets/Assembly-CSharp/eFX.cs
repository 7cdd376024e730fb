// Pooled effects of FX_Effect; PlaneSmoke asks 20 + (0..1) and 23 + (0..1).
public enum eFX
{
	nothing = 0,
	planeExplosion = 1,
	planeGroundExplosion = 2,
	waterBigExplosion = 3,
	smoke_BlackFire = 4,
	capitalShipBreakExplosion = 5,
	smoke_1 = 20,
	smoke_2 = 21,
	smoke_bomber_1 = 23,
	smoke_bomber_2 = 24
}

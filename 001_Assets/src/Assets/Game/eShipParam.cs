// Upgradable ship parameters 0..8 (PlayerShip.upgrades[9]); HP..shootTime contiguous.
public enum eShipParam
{
	HP,
	shield,
	cargo,
	speed_battle,
	speed_turn,
	boost,
	shootTime,
	fuel,
	ion
}

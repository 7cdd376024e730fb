// Values of PlayerShip.state: 0 docked here, 1 ready to fly (PlayerShip, Player), 2 in another base or in transit.
public enum eBaseHangarState
{
	docked = 0,
	other = 2
}

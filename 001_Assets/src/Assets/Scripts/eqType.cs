// Army equipment kinds (EquipmentList, ArmyManager, Task.GetEqType).
public enum eqType
{
	none,
	fighter,
	capitalShip,
	station
}

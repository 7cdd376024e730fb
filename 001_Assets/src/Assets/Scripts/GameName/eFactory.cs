// Order of FactoryManager.buildPrice and chain: mines, refineries, factories, habitat, landing hangar.
public enum eFactory
{
	mine_oxygen,
	mine_water,
	mine_metal,
	mine_minerals,
	mine_uranium,
	farm,
	forge,
	chemical_refinery,
	fuel_refinery,
	clothes_factory,
	lab,
	toolshop,
	electronic,
	military,
	shipyard,
	habitat,
	landing_hangar,
	num
}

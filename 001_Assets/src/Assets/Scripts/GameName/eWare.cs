// The 15 wares in this order (Ware.warePrice, FactoryManager.chain amounts, CargoHold); num ends them.
// exots and cigar bound the super goods (none exist), unknown is no ware.
public enum eWare
{
	oxygen,
	water,
	metal_ores,
	minerals,
	uranium,
	nutrients,
	metal_parts,
	chemicals,
	nuclear_fuel,
	synthetic_fibers,
	medicines,
	electronic_parts,
	hardware,
	weapons,
	ship_parts,
	num,
	exots,
	cigar,
	unknown
}

// Stand-in for the game's servers: a promo code that grants a SKU (each account may redeem it once; Uses 0 = no limit).
namespace SpaceCommander.GameServer
{
	public class RedeemCode
	{
		public string Code = "";
		public string Sku = "";
		public int Uses;
		public int Used;
	}
}

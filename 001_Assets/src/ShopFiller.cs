/*
 * Sets every ware's shop stock from the docked fleet's supply and demand. Demandless wares between
 * exots and cigar get 0, wares with no need get 0 one time in three, and all others get a random
 * base adjusted by need.
 */
using UnityEngine;

public class ShopFiller : MonoBehaviour
{
	public static void Fill(Shop shop)
	{
		int[] needSupply = new int[(int)eWare.num];
		int[] needDemand = new int[(int)eWare.num];
		FactoryManager.FillDemandArray(Player.GetDockFleetID(), ref needDemand, ref needSupply);
		
		for (int i=0; i<needSupply.Length; i++) {
			if (needDemand[i] < 1 && (i > (int)eWare.exots)
			                      && i < (int)eWare.cigar) {
				// ignore lack of demand, don't add super goods
				shop.Set((eWare)i, 0);
			} else if (needSupply[i] + needDemand[i] < 1 && Random.Range(0, 3) == 0) {
				shop.Set((eWare)i, 0);
			} else {
				// Random.Range(8, 13) yields 8 to 12; for example, supply 1 and demand 0 gives 0
				// to 4.
				shop.Set((eWare)i, Random.Range(8, 13) - needSupply[i]*8 + needDemand[i]*8);
			}
		}
	}
}

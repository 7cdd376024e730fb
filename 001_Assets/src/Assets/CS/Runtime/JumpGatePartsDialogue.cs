/*
 * One second after the scene starts, if the player is docked and the current jump gate is
 * unfinished, explains the need for ship parts. If the player carries any, it offers to sell all
 * of them at a computed price.
 */
using System.Collections;
using UnityEngine;

public class JumpGatePartsDialogue : MonoBehaviour 
{
	IEnumerator Start() 
	{
		yield return new WaitForSeconds(1);

		if(!Player.IsDockedToBase())
			yield break;

		JumpGate jg = JumpGates.GetCurrent();
		if (jg == null)
		{
			yield break;
		}

		if(jg.IsCompleted)
		{
			yield break;
		}

		// The coroutine waits for any open dialogue to close, so this one does not overlap it.
		while(Dialogue.IsVisible())
			yield return null;

		int count = PlayerCargoHelper.GetWareCount(eWare.ship_parts);

		// The price argument grows with the cargo count. For example, 5 parts give 6 + 2 = 8.
		int price = Ware.GetPrice(eWare.ship_parts, 6 + count/2);

		string q = Trl.GetFormat("tD_ShipPartsNeeded",  "<color=white>"+Ware.GetWareName(eWare.ship_parts)+"</color>",
											   			"<color=#FFD33B>"+price.ToString()+Trl.credits_letter2+"</color>");

		if(count < 1)
		{
			Dialogue.Show(q, null);
		}
		else
		{
			// The question shows the count and the total, price times count.
			Dialogue.ShowYesNo(q + "\n" + Trl.GetFormat("tD_ShipPartsNeededQuestion",  "<color=white>"+count.ToString()+"</color>",
											   											"<color=#FFD33B>"+(price*count).ToString()+Trl.credits_letter2+"</color>"));
		}

		while(Dialogue.IsVisible())
			yield return null;

		// On yes, every ship part carried is removed and count * price credits are added.
		if(Dialogue.result)
		{
			PlayerCargoHelper.RemoveWare(eWare.ship_parts, count);
			GoldManager.Add(count*price);
		}
	}
}

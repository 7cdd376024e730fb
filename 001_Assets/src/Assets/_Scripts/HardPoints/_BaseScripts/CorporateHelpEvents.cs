/*
 * Waits three seconds after the object starts, then, if no dialogue is open and syndicate
 * reputation exceeds 5, picks one aid case from the player time. The aid is offered only when the
 * need passes a threshold, and is given after its dialogue closes.
 */
using System.Collections;
using UnityEngine;

public class CorporateHelpEvents : MonoBehaviour
{
	private IEnumerator Start()
	{
		yield return new WaitForSeconds(3f);
		if (Dialogue.IsVisible())
		{
			yield break;
		}
		if (Reputation.Get(eNation.syndicate) > 5)
		{
			// Example: time 6 gives 6 % 4 = 2, the repair case.
			switch (Player.GetTime() % 4)
			{
			case 0:
				if (RefuelAll.GetMissingFuelInAllships() > 30)
				{
					Dialogue.Show("tD_C_CRM_A_Low_Fuel_R1");
					while (Dialogue.IsVisible())
					{
						yield return null;
					}
					RefuelAll.RefuelAllForFree();
				}
				break;
			case 1:
				if (ReloadAmmo.MissingAllAmmoCost() > 100)
				{
					Dialogue.Show("tD_C_CRM_A_Low_Ammo_R1");
					while (Dialogue.IsVisible())
					{
						yield return null;
					}
					ReloadAmmo.ReloadAllForFree();
				}
				break;
			case 2:
				if (RepairAll.GetRepairCost() > 100)
				{
					// The integer Range excludes its maximum, so only suffix 1 or 2 is shown.
					Dialogue.Show("tD_C_CRM_A_Ship_Damaged_R" + Random.Range(1, 3));
					while (Dialogue.IsVisible())
					{
						yield return null;
					}
					RepairAll.RepairAllForFree();
				}
				break;
			case 3:
				if (GoldManager.Get() < 20)
				{
					// Range yields 12 to 21, so the premium is 120 to 210 in steps of 10.
					int premium = Random.Range(12, 22) * 10;
					Dialogue.Show(Trl.GetFormat("tD_C_CRM_A_Low_Credits_R1", premium.ToString()));
					while (Dialogue.IsVisible())
					{
						yield return null;
					}
					GoldManager.Add(premium);
				}
				break;
			}
		}
	}
}

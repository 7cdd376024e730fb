/*
 * On start, shows an arrival dialogue only after a wormhole exit, naming the current star system
 * and, when an exploration premium was paid, also its amount.
 */
using UnityEngine;

public class NewSystemDialogue : MonoBehaviour
{
	void Start ()
    {
        if (!JumpGateTrigger.ExitedWormhole())
            return;

        if (JumpGateTrigger.explorationPremiumPayed > 0)
        {
            Dialogue.Show(Trl.GetFormat("tD_ArrivedAtNewSystem", SpaceMap.GetCurrentStarSystem().GetMyName(), "<color=#FFD33B>" + JumpGateTrigger.explorationPremiumPayed.ToString() + "</color>"));
            // Reset to zero so later starts show the plain arrival text until another premium is
            // paid.
            JumpGateTrigger.explorationPremiumPayed = 0;
        }
        else
            Dialogue.Show(Trl.GetFormat("tD_ArrivedAtSystem", SpaceMap.GetCurrentStarSystem().GetMyName()));
    }
}

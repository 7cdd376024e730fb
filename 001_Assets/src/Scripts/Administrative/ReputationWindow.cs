/*
 * On enable, rebuilds three parallel text columns: nation name, reputation out of 100, and trade
 * spread percent. Nations at war with the player show in red with an enemy label and an empty
 * value line, which keeps the rows of all three columns aligned.
 */
using UnityEngine;

public class ReputationWindow : MonoBehaviour {

    public TextMesh nations;
    public TextMesh values;
    public TextMesh spread;

    void OnEnable()
    {
        nations.text = "";
        values.text = "";
        spread.text = "";

        // Walks nation values from 1 up to but not including abandoned, skipping any nation that
        // has no reputation or doesn't exist.
        for (int i = 1; i < (int)eNation.abandoned; ++i)
        {
            if (Nations.HasReputation((eNation)i) && Nations.Exist((eNation)i))
            {
                if (Relations.GetRelationVal(eNation.player, (eNation)i) == eRelation.war)
                {
                    nations.text += "<color=red>" + Nations.GetName((eNation)i) + "</color>\n";
                    values.text += "\n";
                    spread.text += "<color=red>" + Trl.Get("tEnemy") + "</color>\n";
                }
                else
                {
                    int rep = Reputation.Get((eNation)i);
                    nations.text += Nations.GetName((eNation)i) + "\n";
                    values.text += "" + rep.ToString() + "/100\n";
                    spread.text += "" + TransactionWindow.GetSpread((eNation)i).ToString() + "%\n";
                }
            }
        }
    }
}

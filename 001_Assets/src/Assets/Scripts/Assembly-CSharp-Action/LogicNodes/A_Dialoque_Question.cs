/*
 * Shows a yes/no question as a logic action, then activates the logic node chosen by the answer.
 * LogicAction_Execute starts the Show coroutine through ShowDialog. Show waits for the dialogue to
 * close, activates the yes or no node, saves the player and steps the logic. The two target node
 * ids can be set from the editor string in Identifying, from the saved string in Load, or from the
 * node's outgoing connections. In those connections, the first one is the yes branch and the
 * second one is the no branch.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LevelEditor;
using System.Linq;

[System.Serializable]
public class A_Dialoque_Question : A_Dialoque
{
    /// <summary>
    /// Id of the logic node to activate on a yes answer. A value of 0 means no node is activated;
    /// activateNodeNo follows the same rule.
    /// </summary>
    public int activateNodeYes;
    public int activateNodeNo;

    public override string Identifying
    { 
        get
        {
            // Gives "yes:no", for example "5:9" for yes node 5 and no node 9.
            return activateNodeYes + ":" + activateNodeNo;
        }
        set
        {
            if (value.Contains(":"))
            {
                var arr = value.Split(':');
                activateNodeYes = int.Parse(arr[0]);
                activateNodeNo = int.Parse(arr[1]);
            }
            else
            {
                // With no colon, only the yes id is set and the no id keeps its old value.
                activateNodeYes = int.Parse(value);
            }
        }
    }

    public override void LogicAction_Execute()
    {
        ShowDialog();
    }
    protected override IEnumerator Show()
    {
        // Waits for any dialogue already on screen to close first, so this question does not
        // replace it.
        while (Dialogue.IsVisible())
        {
            yield return null;
        }
        if (useNotification)
        {
            // A queued question may not appear at once. Waiting for it to become visible first
            // stops the close-wait below from ending before it has shown.
            DialogueHolder.AddYesNo(Campaign.GetDialogueText(textID));
            while (!Dialogue.IsVisible())
            {
                yield return null;
            }
            while (Dialogue.IsVisible())
            {
                yield return null;
            }
        }
        else
        {
            Dialogue.ShowYesNo(Campaign.GetDialogueText(textID));
            while (Dialogue.IsVisible())
            {
                yield return null;
            }
        }
        {
            // Dialogue.result is read only after the dialogue has closed; true means the player
            // answered yes.
            if (Dialogue.result)
            {
                if (activateNodeYes != 0)
                {
                    LogicManager.GetNode(activateNodeYes).isActive = true;
                }
            }
            else
            {
                if (activateNodeNo != 0)
                {
                    LogicManager.GetNode(activateNodeNo).isActive = true;
                }
            }
            // Saves the chosen activation before the logic is stepped.
            DevLog.Log("Game: after dialogue2->Save");
            Player.Save();
            LogicManager.StepLogic();
        }
    }

    public override string ValidateData()
    {
        return base.ValidateData();
    }

    public override string Save()
    {
        // Appends ";yes;no" to the base string. Load splits on ';' and passes only the first part
        // to the base, so the base save string must not contain ';'.
        return base.Save() + ";" + activateNodeYes + ";" + activateNodeNo;
    }

    public override void Load(string save)
    {
        var arr = save.Split(';');
        base.Load(arr[0]);
        activateNodeYes = int.Parse(arr[1]);
        activateNodeNo = int.Parse(arr[2]);
    }

    /// <summary>
    /// Reorders the outgoing connections to match the stored ids. The list is reversed when the
    /// first connection is not the yes node, and checked again against the no node when there are
    /// at least two connections.
    /// </summary>
    public void FixQuestionConnectionOrder()
    {
        if (Node.node.next.Count <= 0)
            return;

        if (Node.node.next[0].logicNode.id != activateNodeYes)
        {
            Node.node.next.Reverse();
        }

        if (Node.node.next.Count <= 1)
            return;

        if (Node.node.next[1].logicNode.id != activateNodeNo)
        {
            Node.node.next.Reverse();
        }
    }

    public void LinkDataViaConnections()
    {
        var node = Node.node;
        // With exactly two connections, the ids are taken in order: first is yes, second is no.
        if (node.next.Count == 2)
        {
            activateNodeYes = node.next[0].logicNode.id;
            activateNodeNo = node.next[1].logicNode.id;
            return;
        }

        if (node.next.Count > 0)
        {
            var linkedId = node.next[0].logicNode.id;
            // With one connection, the yes id is overwritten when it is already set; otherwise the
            // no id receives the link. For example, yes=0 with a link to node 7 gives no=7.
            if (activateNodeYes != 0)
            {
                activateNodeYes = linkedId;
            }
            else
            {
                activateNodeNo = linkedId;
            }
        }
    }
}

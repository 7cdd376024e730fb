/*
 * Edits a relation between two nations, with one embedded list for each side. Each list shows
 * nation items whose ids are "Nation" followed by the nation's number. Its filter hides the nation
 * chosen on the other side and nations whose relation can't be changed. A pick on either side
 * stores the nation and rebuilds both lists, because each filter depends on the other side. It
 * then updates the node's identifier and repaints.
 */
using UnityEngine;
using LevelEditor;
using Unity.Mathematics;
using System;

namespace LevelEditor
{
    class LE_LI_NationRelation : LogicEditorInspector
    {
        [SerializeField]
        TextMesh tmA;
        [SerializeField]
        TextMesh tmB;
        [SerializeField]
        TextMesh title;
        [SerializeField]
        LE_LI_LogicList listFrom;
        [SerializeField]
        LE_LI_LogicList listTo;

        A_Set_Relation relation;

        protected override Type InspectingType
        {
            get
            {
                return typeof(A_Set_Relation);
            }
        }

        public override void Show(object obj)
        {
            Show();

            relation = (A_Set_Relation)obj;

            title.text = LogicEditorNodeHelper.GetNodeTitle(relation);

            BuildFrom();
            BuildTo();

            Repaint();
        }

        private void Repaint()
        {
            // eNation.num marks a side with no nation chosen yet.
            if(relation.nationA == eNation.num)
            {
                tmA.text = Trl.Get("tSelectListitem");
            }
            else
            {
                tmA.text = Nations.GetName(relation.nationA);
                listFrom.SetActiveItem(relation);
            }

            if(relation.nationB == eNation.num)
            {
                tmB.text = Trl.Get("tSelectListitem");
            }
            else
            {
                tmB.text = Nations.GetName(relation.nationB);
                // Index 1 matches the relation's second identifier, the nationB side.
                listTo.SetActiveItem(relation, 1);
            }

            listFrom.Show();
            listTo.Show();
        }

        private void BuildFrom()
        {
            listFrom.Show(typeof(LogicNationName), string.Empty, FilterFromItems);
            listFrom.onSelect = SelectFrom;
        }

        private void BuildTo()
        {
            listTo.Show(typeof(LogicNationName), string.Empty, FilterToItems);
            listTo.onSelect = SelectTo;
        }

        bool FilterFromItems(ILogicIdentifiable itemId)
        {
            // Hides the nation already chosen for B: nationB 3 removes "Nation3".
            return itemId.GetID() != ("Nation" + (int)relation.nationB)
                && ExcludeNonChangeable(itemId);
        }

        bool FilterToItems(ILogicIdentifiable itemId)
        {
            return itemId.GetID() != ("Nation" + (int)relation.nationA)
                && ExcludeNonChangeable(itemId);
        }

        private bool ExcludeNonChangeable(ILogicIdentifiable id)
        {
            // The number after the "Nation" prefix is the nation. An id of any other shape makes
            // int.Parse throw.
            eNation nation = (eNation)int.Parse(id.GetID().Substring("Nation".Length));

            // Pirates are never offered.
            if (nation == eNation.pirates)
                return false;

            // While either side is unset, any nation whose relation can change is offered.
            if(relation.nationA == eNation.num || relation.nationB == eNation.num) {
                return Nations.CanChangeRelation(nation);
            }

            // An item for eNation.num itself is offered only when both chosen nations allow
            // relation changes.
            if(nation == eNation.num)
            {
                return Nations.CanChangeRelation(relation.nationA) && Nations.CanChangeRelation(relation.nationB);
            }

            // With both sides set, other nations are offered only if they can create a fleet.
            return Nations.CanCreateFleet(nation);
        }

        private void SelectCommon()
        {
            // Refreshes the node's stored identifiers for the new nations before repainting.
            LogicEditorManager.UpdateIdentifiable(relation.Node, false);
            Repaint();
        }

        private void SelectFrom(string id)
        {
            relation.nationA = (eNation)int.Parse(id.Substring("Nation".Length));

            // Both lists are rebuilt because the other side's filter now excludes the new choice.
            BuildTo();
            BuildFrom();

            SelectCommon();
            SetDirty();
        }

        private void SelectTo(string id)
        {
            relation.nationB = (eNation)int.Parse(id.Substring("Nation".Length));

            BuildTo();
            BuildFrom();

            SelectCommon();
            SetDirty();
        }
    }
}

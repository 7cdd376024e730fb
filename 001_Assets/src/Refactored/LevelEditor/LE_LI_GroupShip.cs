/*
 * Edits a list of ships held by a logic action of type T in a scrollable inspector. A ship drawer
 * adds, changes and removes entries, and a filtered logic list chooses the action's target. Show
 * casts the inspected object into action, and Repaint rebuilds the target label and one row per
 * entry of action.Items. Clicking a row calls Select, which records currentIdx and opens the
 * drawer; the drawer callbacks then edit that entry, reopen this inspector and mark it dirty.
 * Subclasses supply the premium-ship flag and the pick setup, and they do the actual list writes
 * in AddShip and ChangeShip before calling the base.
 */
using System;
using UnityEngine;
using Rewired;
using LevelEditor;

namespace LevelEditor
{
    abstract class LE_LI_GroupShip<T> : LogicEditorInspector
        where T : IAddGroupShop, ILogicAction, ILogicNodeSerializable, ILogicNodeIdentifying
    {
        [SerializeField]
        private TextMesh shopNameTm;
        [SerializeField]
        private TextMesh title;
        [SerializeField]
        private UI.Button btnPickLocation;
        [SerializeField]
        private MUI_ClippedScroll scroll;
        [SerializeField]
        private WindowItem prefab;
        [SerializeField]
        protected LevelEditorFleetShipDrawer drawer;

        /// <summary>
        /// Index of the row last passed to Select, and -1 until a row is selected. RemoveShip,
        /// ChangeShip and SetCount all act on this entry.
        /// </summary>
        protected int currentIdx = -1;

        protected T action;
        /// <summary>
        /// The ePlayerShip values read as eShip, so FilterShip can test drawer ships by their
        /// numeric value.
        /// </summary>
        private eShip[] playerShipValues;

        protected abstract bool HidePremiumShips { get; }

        protected abstract void SelectStationPick(LE_LI_FilteredLogicList list);

        protected override Type InspectingType
        {
            get
            {
                return typeof(T);
            }
        }

        protected override void Awake()
        {
            base.Awake();

            prefab.gameObject.SetActive(false);

            this.playerShipValues = (eShip[])Enum.GetValues(typeof(ePlayerShip));
        }

        public override void Show(object obj)
        {
            this.action = (T)obj;
            this.title.text = LogicEditorNodeHelper.GetNodeTitle(this.action);

            Show();
            Repaint();
        }

        private void BuildWareList()
        {
            Window.EmptyHolder(scroll.container.transform, 0);
            // The row count comes from action.Items, and ItemBuilt runs for each row built to tag
            // it with its index.
            Window.BuildListGrid(action.Items.Count, 1, 0f, 1.25f, Window.GridAlignment.Side, scroll.container.transform, prefab.transform, prefab, null, ItemBuilt, 0, 1);
            scroll.ContentsChanged();
        }

        protected virtual void ItemBuilt(int idx, Component c)
        {
            c.GetComponent<MUI_click_CallFunction_Int>().param = idx;
        }

        protected virtual void Repaint()
        {
            UpdateShopName();

            BuildWareList();
        }

        private void UpdateShopName()
        {
            if (shopNameTm == null)
                return;

            // An empty Identifying means no target is chosen yet, so the label asks for one and
            // the button shows a plus. Otherwise the label shows the target's name and the button
            // a find icon.
            if (string.IsNullOrEmpty(action.Identifying))
            {
                shopNameTm.text = Trl.Get("tSelectListitem");
                btnPickLocation.SetIcon(LogicIcons.EditorMain.Plus);
            }
            else
            {
                shopNameTm.text = LogicEditorManager.GetItem(action).Name;
                btnPickLocation.SetIcon(LogicIcons.EditorMain.Find);
            }
        }

        internal void SelectStation()
        {
            Hide();

            LE_LI_FilteredLogicList list = LevelEditorInspector.Find<LE_LI_FilteredLogicList>();

            // The subclass configures the list first. onSelect is assigned after it, so any
            // handler set there is replaced.
            SelectStationPick(list);

            // On a pick, store the id, refresh only the label, return to this inspector and mark
            // it dirty.
            list.onSelect = (id) =>
            {
                action.Identifying = id;
                UpdateShopName();
                Show();
                SetDirty();
            };
        }

        protected virtual void Select(int idx)
        {
            currentIdx = idx;

            // ShowAdd wires drawer.onSelect to AddShip, and it is reassigned to ChangeShip right
            // after. Picking a ship in this path therefore replaces the selected entry instead of
            // appending one.
            ShowAdd();

            drawer.onSelect = ChangeShip;
            drawer.onDelete = RemoveShip;
        }

        protected virtual void ShowAdd()
        {
            Hide();

            drawer.Show();

            drawer.onSelect = AddShip;
            drawer.onClose = Show;
            drawer.ShowOnlyPlayerShips(HidePremiumShips);
            drawer.SetFilter(FilterShip);
        }

        private bool FilterShip(eShip ship)
        {
            // Linear scan: a ship passes only if its value also appears among the ePlayerShip
            // values.
            for (int i = playerShipValues.Length - 1; i >= 0 ; --i)
            {
                if (playerShipValues[i] == ship)
                    return true;
            }

            return false;
        }

        protected virtual void RemoveShip(eShip ship)
        {
            // Removes the entry at currentIdx. Repaint then rebuilds all rows, so later entries
            // shift down one index.
            action.Items.RemoveAt(currentIdx);
            Repaint();
            SetDirty();
        }

        /// <summary>
        /// The base does not touch the list. Overrides append the entry first, so the Repaint here
        /// already shows it.
        /// </summary>
        protected virtual void AddShip(eShip id)
        {
            drawer.Hide();
            Show();

            Repaint();
            SetDirty();
        }

        protected virtual void ChangeShip(eShip id)
        {
            drawer.Hide();
            Show();

            Repaint();
            SetDirty();
        }

        protected virtual void SetCount(int count)
        {
            // The row is found as the container's child at currentIdx, and only its second text
            // mesh is rewritten; the rows are not rebuilt.
            WindowItem item = scroll.container.transform.GetChild(currentIdx).GetComponent<WindowItem>();

            if (item.textMeshes.Length > 1)
            {
                TextMesh tm = item.textMeshes[1];

                if (tm != null)
                {
                    tm.text = count.ToString();
                }
            }
            SetDirty();
        }
    }
}

/*
 * Inspector for an A_CreateJumpgate action that edits its wormhole location, nation, price and
 * percent. Show casts the given object, clears the step mode and radio selection, and Repaint
 * rebuilds every text and button state from action. SetMode picks which number Add steps: price is
 * floored at 0 and percent is clamped to 10..100. ChooseNation and ChangeLocation hide this
 * inspector and open a picker. Their callbacks write the picked value back into action, then
 * reopen this inspector.
 */
using UI;
using UnityEngine;

namespace LevelEditor
{
    internal class LE_LI_CreateJumpgate : LogicEditorInspector
    {
        /// <summary>
        /// Picks which number Add and the sub/add buttons act on; values follow declaration order,
        /// so 0 is None, 1 is Price and 2 is Percent.
        /// </summary>
        private enum AddMode
        {
            None,
            Price,
            Percent
        }

        [SerializeField]
        private TextMesh tmTitle;

        [SerializeField]
        private TextMesh tmLocation;

        [SerializeField]
        private TextMesh tmNation;

        [SerializeField]
        private TextMesh tmPrice;

        [SerializeField]
        private TextMesh tmPercent;

        [SerializeField]
        private Button btnNation;

        [SerializeField]
        private Button btnLocation;

        [SerializeField]
        private RadioGroup group;

        [SerializeField]
        private Button[] btnSubs;

        [SerializeField]
        private Button[] btnAdds;

        /// <summary>
        /// Set on each Show and read by every other method, so Show must run before anything else.
        /// </summary>
        private A_CreateJumpgate action;

        private AddMode mode;

        protected override System.Type InspectingType
        {
            get
            {
                return typeof(A_CreateJumpgate);
            }
        }

        public override void Show(object e)
        {
            base.Show();
            // Mode and radio selection are cleared so a reopened inspector starts with no value
            // chosen for stepping.
            mode = AddMode.None;
            group.RemoveSelection();
            // Throws InvalidCastException if e is not an A_CreateJumpgate.
            action = (A_CreateJumpgate)e;
            tmTitle.text = LogicEditorNodeHelper.GetNodeTitle(action);
            Repaint();
        }

        private void Repaint()
        {
            if (string.IsNullOrEmpty(action.createAtLocation))
            {
                tmLocation.text = string.Empty;
                btnLocation.SetIcon(LogicIcons.EditorMain.Plus);
            }
            else
            {
                string[] jumpgateName = GetJumpgateName();
                // With fewer than two names the wormhole was not found and the text is blanked;
                // names A and B show as "A - B".
                tmLocation.text = (jumpgateName.Length >= 2) ? (jumpgateName[0] + " - " + jumpgateName[1]) : string.Empty;
                tmLocation.gameObject.GetComponent<MUI_setup_TextArea>().Calculate();
                btnLocation.SetIcon(LogicIcons.EditorMain.Find);
            }
            // eNation.num is treated as no nation chosen, so the prompt text and Plus icon are
            // shown.
            if (action.nation == eNation.num)
            {
                tmNation.text = Trl.Get("tChooseNation");
                btnNation.SetIcon(LogicIcons.EditorMain.Plus);
            }
            else
            {
                tmNation.text = Nations.GetName(action.nation);
                btnNation.SetIcon(LogicIcons.EditorMain.Find);
            }
            tmPrice.text = action.price.ToString();
            tmPercent.text = action.percent.ToString() + "%";
            // With mode None both values stay 0, so all sub and add buttons are toggled off. For
            // percent 100, adds go off and subs stay on.
            int currentValue = 0;
            int maxValue = 0;
            if (mode == AddMode.Price)
            {
                currentValue = action.price;
                maxValue = int.MaxValue;
            }
            else if (mode == AddMode.Percent)
            {
                currentValue = action.percent;
                maxValue = 100;
            }
            for (int i = 0; i < btnSubs.Length; i++)
            {
                btnSubs[i].Toggle(currentValue > 0);
            }
            for (int j = 0; j < btnAdds.Length; j++)
            {
                btnAdds[j].Toggle(currentValue < maxValue);
            }
        }

        private string[] GetJumpgateName()
        {
            // Star system IDs are the numeric SystemID prefixed with S, so 12 becomes "S12";
            // ChangeLocation strips that prefix when storing it.
            StarSystem starSystem = SpaceMap.GetStarSystem("S" + ((ILogicLocalizable)action).SystemID);
            string systemName = starSystem.GetMyName();
            Wormhole wormhole = SpaceMap.GetWormhole(starSystem.id, action.createAtLocation);
            if (wormhole == null)
            {
                // An empty array tells Repaint that no wormhole was found.
                return new string[0];
            }
            // The other name comes from whichever wormhole end is not the current system: end A if
            // it differs, otherwise end B.
            string otherSystemName = (wormhole.system_A_ID != starSystem.id) ? SpaceMap.GetStarSystem(wormhole.system_A_ID).GetMyName() : SpaceMap.GetStarSystem(wormhole.system_B_ID).GetMyName();
            return new string[]
            {
            systemName,
            otherSystemName
            };
        }

        internal void SetMode(int mode)
        {
            this.mode = (AddMode)mode;
            Repaint();
        }

        internal void Add(int count)
        {
            if (mode == AddMode.Price)
            {
                // Price only has a floor of 0; for example, 5 plus -10 gives 0.
                action.price = Mathf.Max(0, action.price + count);
            }
            else if (mode == AddMode.Percent)
            {
                // Percent is clamped to 10..100, so 95 + 10 gives 100 and 15 - 10 gives 10.
                action.percent = Mathf.Clamp(action.percent + count, 10, 100);
            }
            Repaint();
            SetDirty();
        }

        internal void ChooseNation()
        {
            Hide();
            LE_LI_LogicList logicList = LevelEditorInspector.Find<LE_LI_LogicList>();
            logicList.Show(typeof(LogicNationName), Trl.Get("tChooseNation"), null, null);
            // Closing the list reopens this inspector.
            logicList.onClose = Show;
            logicList.onSelect = SetNation;
        }

        private void SetNation(string id)
        {
            // Only the nation of the selected LogicNationName entry is kept in the action.
            LogicNationName item = LogicEditorManager.GetItem<LogicNationName>(id);
            action.nation = item.nation;
            Repaint();
            SetDirty();
        }

        internal void ChangeLocation()
        {
            Hide();
            // The level UI is shown so the location can be picked there; the callback switches
            // back to the Logic UI.
            LevelEditorManager.SwitchUI(LevelEditorManager.UI.Level);
            LevelEditorLocationChooser locationChooser = LevelEditorInspector.Find<LevelEditorLocationChooser>();
            // The first predicate lets only wormhole locations through; the second excludes
            // identifiables whose type is A_CreateJumpgate.
            locationChooser.Show(action, (SpaceLocation loc) => loc.IsWormhole, (ILogicIdentifiable id) => id.GetType() != typeof(A_CreateJumpgate), string.Empty, Trl.Get("tPickErrWormholeExists"));
            // SystemID comes from the player's current star system ID without its first character,
            // so "S12" gives 12; int.Parse throws if the rest is not numeric.
            locationChooser.onLocationChoosen = delegate (string id)
            {
                ((ILogicLocalizable)action).SystemID = int.Parse(Player.currentStarSystemID.Substring(1));
                action.createAtLocation = id;
                LevelEditorManager.SwitchUI(LevelEditorManager.UI.Logic);
                Show();
                Repaint();
            };
        }
    }
}

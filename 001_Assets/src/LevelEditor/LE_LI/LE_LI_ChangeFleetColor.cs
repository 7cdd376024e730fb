/*
 * Edits an action that recolours a fleet as a nation. There are two lists, one for the source
 * fleet and one for the target nation. Show builds both lists and wires their selection callbacks
 * to SelectFleet and SelectNation. Each selection stores the id on the action, then repaints,
 * which refreshes the labels, the validation badge and the highlighted list entries.
 */
using UnityEngine;
using UI;

namespace LevelEditor
{
  class LE_LI_ChangeFleetColor : LogicEditorInspector 
  {
    [SerializeField]
    private TextMesh tmFleet;
    [SerializeField]
    private TextMesh tmNation;
    [SerializeField]
    private TextMesh title;
    [SerializeField]
    private LogicEditorValidationInfo validateFrom;

    [SerializeField]
    private LE_LI_FilteredLogicList listFrom;
    [SerializeField]
    private LE_LI_LogicList listTo;

    private A_ChangeFleetColor current;

    protected override System.Type InspectingType
    {
      get
      {
        return typeof (A_ChangeFleetColor);
      }
    }

    public override void Show (object obj)
    {
      base.Show();
      current = (A_ChangeFleetColor) obj;
      title.text = LogicEditorNodeHelper.GetNodeTitle(current);
      BuildFleets();
      BuildNations();
      Repaint();
    }

    /// <summary>
    /// An unknown or empty fleetID gives no item, so a prompt is shown and the validation badge is
    /// hidden. eNation.num means no nation is chosen and leaves the nation list without a
    /// highlighted entry.
    /// </summary>
    private void Repaint ()
    {
      listFrom.Show();
      listTo.Show();

      var fleet = LogicEditorManager.GetItem(typeof (SpaceLogicUnit), current.fleetID);
      if (fleet != null)
      {
        tmFleet.text = fleet.Name;
        validateFrom.Set(fleet);
        listFrom.SetActiveItem(current);
      }
      else
      {
        tmFleet.text = Trl.Get("tChooseFleet");
        validateFrom.gameObject.SetActive(false);
      }

      if (current.nation == eNation.num)
      {
        tmNation.text = Trl.Get("tChooseNation");
      }
      else
      {
        tmNation.text = Nations.GetName(current.nation);
        listTo.SetActiveItem(current, 1);
      }
    }

    private void BuildFleets ()
    {
      // Lists the default space units as fleets, sorted by name while ignoring case under the
      // current culture.
      listFrom.Show(string.Empty, LE_LI_FilteredLogicList.DefaultSpaceUnits, null, null, System.StringComparer.CurrentCultureIgnoreCase);
      listFrom.onSelect = SelectFleet;
    }

    private void BuildNations()
    {
      listTo.Show(typeof(LogicNationName), string.Empty);
      listTo.onSelect = SelectNation;
    }

    private void SelectFleet (string id)
    {
      current.fleetID = id;
      Repaint();
      SetDirty();
    }

    /// <summary>
    /// The id carries the nation's enum value after the "Nation" prefix, so "Nation2" becomes
    /// (eNation)2. Anything after the prefix that is not an integer makes int.Parse throw.
    /// </summary>
    private void SelectNation (string id)
    {
      current.nation = (eNation) int.Parse(id.Substring("Nation".Length));
      Repaint();
      SetDirty();
    }
  }
}

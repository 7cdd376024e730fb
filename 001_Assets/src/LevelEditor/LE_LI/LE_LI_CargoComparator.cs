/*
 * Compares the amount of one cargo ware against a value. Ware and value are read from and written
 * to the condition through GetData and SetData. The ware list is built from the ware enum, so a
 * list index is also the ware's enum value.
 */
using UnityEngine;
using UI;
using Unity.Mathematics;

namespace LevelEditor
{
  class LE_LI_CargoComparator : LE_LI_Comparator 
  {
    [SerializeField]
    private TextMesh tmName;
    [SerializeField]
    private TextMesh tmCount;
    [SerializeField]
    private Button btnName;

    protected override void Repaint ()
    {
      condition.GetData (out eWare ware, out int value);
        
      if (ware != eWare.num)
      {
        tmName.text = Ware.GetWareName(ware);
        btnName.SetIcon(LogicIcons.EditorMain.Find);
      }
      else
      {
        tmName.text = Trl.Get("tChooseWare");
        btnName.SetIcon(LogicIcons.EditorMain.Plus);
      }

      tmCount.text = value.ToString();
      Repaint(value);
    }

    internal void ChooseWare ()
    {
      Hide();
      var cList = LevelEditorInspector.Find<LE_LI_CustomList>();
      // Entry i holds the name of (eWare)i, which is what lets SetWare pass the chosen index
      // straight to SetData as the ware.
      var wares = new string[(int)eWare.num];
      for (int i = 0; i < wares.Length; i++)
      {
        wares [i] = Ware.GetWareName((eWare) i);
      }
      
      cList.Show(wares, "tChooseWare");
      cList.onClose = Show;
      cList.onSelect = SetWare;
    }
    
    /// <summary>
    /// Keeps the current amount and replaces only the ware.
    /// </summary>
    private void SetWare (int idx)
    {
      condition.GetData (out eWare ware, out int amount);
      condition.SetData (idx, amount);

      Repaint();
      SetDirty();
    }

    /// <summary>
    /// The amount is stored before the base Add runs and never drops below 0: a value of 3 with
    /// count -5 becomes 0.
    /// </summary>
    protected override void Add (int count)
    {
      condition.GetData (out eWare ware, out int value);

      value = math.max(0, value + count);
      condition.SetData (ware, value);

      base.Add(count);
    }
  }
}

/*
 * Shows a dialog listing the combined cargo of all squadron planes, or a 'none' text when nothing
 * is carried. Click does nothing while another dialog is open.
 */
using UnityEngine;

public class FleetCargoDialog : MonoBehaviour
{
    void Click()
    {
        if (Dialogue.IsVisible())
            return;

        string list = GetCargoList();

        if (list == "")
        {
            Dialogue.Show("tD_CargoList_None");
            return;
        }

        Dialogue.Show(Trl.Get("tD_CargoList") + list);
    }

    /// <summary>
    /// Sums each ware over every plane that has a CargoHold, then lists each ware with a positive
    /// total on a new line below the header. A total of 3 gives '3x ' before the name; a total of 1
    /// gives just the name.
    /// </summary>
    string GetCargoList()
    {
        PlaneBody[] planes = PlayerSquadron.GetPlanes();

        if (planes == null || planes.Length < 1)
            return "";

        string list = "";

        int[] buf = new int[(int)eWare.num];

        for (int i = 0; i < (int)eWare.num; i++)
        {
            buf[i] = 0;
        }

        foreach (PlaneBody pb in planes)
        {
            if (pb == null)
                continue;

            CargoHold hold = pb.gameObject.GetComponent<CargoHold>();
            if (hold == null)
                continue;

            for (int i = 0; i < (int)eWare.num; i++)
            {
                buf[i] += hold.Get((eWare)i);
            }
        }

        for (int i = 0; i < (int)eWare.num; i++)
        {
            int count = buf[i];
            if (count < 1)
                continue;

            list += "\n";
            if (count > 1)
                list += count.ToString() + "x ";
            list += Ware.GetWareName((eWare)i);
        }

        return list;
    }
}

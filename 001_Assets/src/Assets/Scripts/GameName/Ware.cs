using UnityEngine;

public class Ware {
    /// <summary>
    /// Indexed by (int)eWare, so the order must match that enum.
    /// </summary>
    private static readonly int[] warePrice = { 
        15, 20, 30, 50, 100, // Raw
        50, 60, 90, // Composited
        30, 110, 160, 170, 250, 280, 330 // Crafted
    };

    /// <summary>
    /// Get the trl name of the given ware.
    /// </summary>
    public static string GetWareName(eWare ware) {
        if (ware == eWare.num) {
            return string.Empty;
        }
        return Trl.Get("tWare_" + EnumStringFast.ToStringFast(ware));
    }

    /// <summary>
    /// Checks when a ware need a demand opportunity to be sold on the ToSell pool.
    /// </summary>
    public static bool NeedDemandToSell(eWare w) {
        // Wares 0, 1 and nutrients never need demand. Other wares below 8 do, and everything from
        // 8 up does not.
        if ((int)w <= 1 || w == eWare.nutrients) {
            return false;
        }

        if ((int)w < 8) {
            return true;
        }

        return false;
    }

    public static int GetPrice(eWare w, int amount) {
        int price = warePrice[(int)w];

        // Price varies between 1.3x..0.7x normal depending on the amount.
        float vol = Mathf.Clamp(35f / (25f + amount), 0.7f, 1.3f);

        price = (int)(price * vol);
        // Price floor of 4.
        if (price < 4) {
            price = 4;
        }

        return price;
    }
}

/*
 * Shows the player's gold in this object's TextMesh, reprinting only when GoldManager's value
 * changes. After each print it sends TextChanged to this object's components.
 */
using UnityEngine;

public class CashCounter : MonoBehaviour
{
    public string textFormat = "";
    public void Start()
    {
        textFormat = textFormat.Trim();
        Print();
    }
    private int cash;
    public void Update()
    {
        if (cash != GoldManager.Get())
            Print();
    }

    public void Print()
    {
        cash = GoldManager.Get();
        string val = GetFormattedValue(cash);

        if (textFormat.Length > 0)
            val = Trl.GetFormat(textFormat, val, "");

        GetComponent<TextMesh>().text = val;

        if (gameObject.activeInHierarchy)
            gameObject.SendMessage("TextChanged", SendMessageOptions.DontRequireReceiver);
    }

    public static string GetFormattedValue(int val)
    {
        // 12345 becomes "12.3" plus the kilo suffix, a space and the credits letter. 9999 stays
        // "9999" plus the letter, with no space.
        if (val > 9999)
            return (val / 1000f).ToString("0.0") + Trl.Get("tResourceValueSuffix_kilo") + " " + Trl.credits_letter;

        return val.ToString() + Trl.credits_letter;
    }
}

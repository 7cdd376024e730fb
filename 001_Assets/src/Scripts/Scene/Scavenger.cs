/*
 * For a hold with free space, waits 3 to 6 s, then asks SpaceCargo for a ware every 2 to 5 s. Each
 * ware found, meaning any result other than eWare.num, adds one unit and shows a message. The loop
 * stops when the hold is full.
 */
using UnityEngine;
using System.Collections;

class Scavenger : MonoBehaviour
{

    void Start()
    {
        StartCoroutine(CheckCargo());
    }

    IEnumerator CheckCargo()
    {
        CargoHold cHold = GetComponent<CargoHold>();

        if (cHold == null)
            yield break;

        // A hold already full at start never scavenges.
        if (cHold.GetFreeSpace() < 1)
            yield break;

        float scavTime = 3 + Random.Range(0f, 3f);

        yield return new WaitForSeconds(scavTime);

        while (true)
        {
            scavTime = 2 + Random.Range(0f, 3f);
            yield return new WaitForSeconds(scavTime);

            // Stops if the CargoHold has been destroyed during the wait.
            if (cHold == null)
                yield break;

            eWare w = SpaceCargo.Get();

            if (w != eWare.num)
            {
                cHold.Add(w, 1);

                Message.Show(Trl.Get("tFoundCargo")+":\n" + Ware.GetWareName(w), 2f, false);
                if (cHold.GetFreeSpace() < 1)
                    break;
            }
        }
    }
}

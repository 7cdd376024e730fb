/*
 * Links a part's hull to the nearest RelayDamageCatcher on itself or an ancestor. At start it adds
 * the part's HP to the catcher's max HP, and when the part's hull is destroyed it passes damage on
 * to the catcher.
 */
using UnityEngine;

public class RelayDamage : MonoBehaviour {

    Hull hull;
    int maxHP;
    RelayDamageCatcher catcher;

    void Start()
    {
        hull = Hull.Get(transform);

        Transform tr = transform;
        while (tr != null && catcher == null)
        {
            catcher = tr.GetComponent<RelayDamageCatcher>();
            tr = tr.parent;
        }

        if (catcher == null)
            return;

        hull.SetDestroyCallback(Destroy);
        maxHP = hull.GetHP();
        catcher.Register(maxHP);
    }

    void Destroy()
    {
        if (catcher == null)
            return;

        // At HP 0 the catcher takes maxHP; negative HP adds an eighth of the overkill, for example
        // maxHP 100 and HP -40 gives 100 + 5 = 105.
        int damage = -hull.GetHP() / 8;
        catcher.Hit(maxHP + damage);
    }
}

/*
 * Lets the player shift power between shields, engines and weapons. The levels are kept in static
 * multipliers that other code reads through the getters and that outlast this component. Shield,
 * Engine and Weapon each toggle their system between boosted (3, others 0.1) and cut (0.1, others
 * 1.5), and reset all levels to 1 when pressed while cut. Print then picks an indicator sprite for
 * each system and shows the last message.
 */
using UnityEngine;

public class EnergyConfig : MonoBehaviour
{
    static float shield = 1.0f;
    static float engine = 1.0f;
    static float weapon = 1.0f;
    static string msg = "";

    static float minval = 0.1f;

    /// <summary>
    /// Indicators for shield, engine and weapon, in that order; at least three are required.
    /// </summary>
    public Renderer[] r;

    void Start()
    {
        // Because msg is static, a new instance shows the message from the last change made in any
        // earlier one.
        Print();
    }

    void Update()
    {
        // The single setup button walks a fixed cycle: equal, shield boosted, shield cut, weapon
        // boosted, weapon cut, engine boosted, engine cut, then equal again. The branch order
        // drives this: after shield is cut it is 0.1 and no value is 3, so the shield==minval
        // branch calls Weapon.
        if(ControllerInput.GetPowerSetup())
        {
            if(shield == 1.0f && engine == 1.0f && weapon == 1.0f)
            {
                Shield();
            }
            else if (shield == 3.0f)
            {
                Shield();
            }
            else if (engine == 3.0f)
            {
                Engine();
            }
            else if (weapon == 3.0f)
            {
                Weapon();
            }
            else if (shield == minval)
            {
                Weapon();
            }
            else if (engine == minval)
            {
                Engine();
            }
            else
            {
                Engine();
            }
        }

        if(ControllerInput.GetPowerShield())
        {
            Shield();
        }
        if (ControllerInput.GetPowerEngine())
        {
            Engine();
        }
        if (ControllerInput.GetPowerWeapons())
        {
            Weapon();
        }
    }

    /// <summary>
    /// Picks a quadrant of a 2x2 sprite sheet: 0.1 gives (0,0.5), 1 gives (0.5,0.5), 1.5 gives
    /// (0,0) and 3 gives (0.5,0).
    /// </summary>
    Vector2 GetOffset(float f)
    {
        if (f < 0.5)
            return new Vector2(0, 0.5f);
        if (f < 1.2)
            return new Vector2(0.5f, 0.5f);
        if (f < 2.0f)
            return new Vector2(0, 0);

        return new Vector2(0.5f, 0.0f);
    }

    void Print()
    {
        r[0].material.SetTextureOffset("_MainTex", GetOffset(shield));
        r[1].material.SetTextureOffset("_MainTex", GetOffset(engine));
        r[2].material.SetTextureOffset("_MainTex", GetOffset(weapon));

        if (msg != "")
        {
            Message.Show(msg, 2.0f, false);
        }
    }

    void Shield()
    {
        if(shield == minval)
        {
            Equal();
        }
        else if(shield == 3.0f)
        {
            shield = 0.1f;
            engine = 1.5f;
            weapon = 1.5f;
            msg = Trl.Get("tPowerToEngineWeapon");
        }
        else
        {
            shield = 3.0f;
            engine = 0.1f;
            weapon = 0.1f;
            msg = Trl.Get("tPowerToShield");
        }
        Print();
    }

    void Engine()
    {
        if (engine == minval)
        {
            Equal();
        }
        else if (engine == 3.0f)
        {
            shield = 1.5f;
            engine = 0.1f;
            weapon = 1.5f;
            msg = Trl.Get("tPowerToShieldWeapon");
        }
        else
        {
            shield = 0.1f;
            engine = 3.0f;
            weapon = 0.1f;
            msg = Trl.Get("tPowerToEngine");
        }
        Print();
    }

    void Weapon()
    {
        if (weapon == minval)
        {
            Equal();
        }
        else if (weapon == 3.0f)
        {
            shield = 1.5f;
            engine = 1.5f;
            weapon = 0.1f;
            msg = Trl.Get("tPowerToShieldEngine");
        }
        else
        {
            shield = 0.1f;
            engine = 0.1f;
            weapon = 3.0f;
            msg = Trl.Get("tPowerToWeapons");
        }
        Print();
    }

    /// <summary>
    /// Leaves the call to Print to its caller.
    /// </summary>
    void Equal()
    {
        shield = 1.0f;
        engine = 1.0f;
        weapon = 1.0f;
        msg = Trl.Get("tPowerEqual");
    }

    public static float GetShieldMul()
    {
        return shield;
    }
    public static float GetEngineMul()
    {
        return engine;
    }
    public static float GetWeaponMul()
    {
        return weapon;
    }
}

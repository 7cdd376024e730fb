/*
 * Fills one row of a weapon list. Setup or SetupEmptyHardPoint stores the cannon and the
 * hardpoint; Setup then calls Print, which writes the name, icon and ammo text and shows or hides
 * the change and reload buttons. GetName and PrintAmmoInfo are static, so other tags reuse the
 * same wording. When a cannon sits on a hardpoint and the tag is not the short version, the tag
 * moves down by an extra line, and GetHeight adds that line so a caller stacking rows can space
 * them. ChangeCannon and LoadAmmo pass the stored hardpoint or cannon on to other screens.
 */
using UnityEngine;

public class CannonTag : MonoBehaviour
{
	public bool shortVersion;
	public Renderer icon;
	public GameObject mark;
	public TextMesh textName;
	public TextMesh textAmount;
	public TextMesh textHardPoint;
	public TextMesh mountText;
	public GameObject changeButton;
	public GameObject reloadButton;
	/// <summary>
	/// Height of the hardpoint line. MakeRoomForHardpoint multiplies it by MUI_data.scale when
	/// moving the tag, but GetHeight adds it unscaled.
	/// </summary>
	private static readonly float hardpointExtaLineHeight = 1.4f;
	public float lineHeight = 0.7f;
	private float height;
	private Cannon cannon;
	public Material[] iconMat;
	private HardPoint hardPoint;
	private PlayerShip plane;

	/// <summary>
	/// The cannon stays null and Print is not called, because Print reads cannon fields. The
	/// hardpoint text takes the place of the hidden name line.
	/// </summary>
	public void SetupEmptyHardPoint(HardPoint hp)
	{
		hardPoint = hp;
		height = lineHeight;
		cannon = null;
		if ((bool)textHardPoint)
		{
			textHardPoint.text = Trl.Get("tEmptyHardpoint");
			textHardPoint.transform.position = textName.transform.position;
		}
		if ((bool)textName)
		{
			textName.gameObject.SetActive(value: false);
		}
		if ((bool)textAmount)
		{
			textAmount.gameObject.SetActive(value: false);
		}
		if ((bool)changeButton)
		{
			changeButton.SetActive(value: true);
		}
		if ((bool)reloadButton)
		{
			reloadButton.SetActive(value: false);
		}
	}

	private void UpdateInfoWindow()
	{
		if (cannon == null)
		{
			Dialogue.Show(Trl.Get("tHardpointInfo"));
		}
		else
		{
			Dialogue.Show("#MECHANIC\n" + Trl.Get("tCannonD_" + (int)cannon.cannonType));
		}
	}

	public void Setup(Cannon c, HardPoint h)
	{
		cannon = c;
		hardPoint = h;
		// Print does nothing while this is null.
		plane = PlayerShipsInBase.playerPlane;
		if ((bool)textHardPoint)
		{
			textHardPoint.gameObject.SetActive(value: false);
		}
		// Unity's bool conversion is false for a missing or destroyed object.
		if ((bool)cannon && (bool)hardPoint)
		{
			MakeRoomForHardpoint();
		}
		else if ((bool)textHardPoint)
		{
			textHardPoint.transform.position = textName.transform.position;
		}
		if ((bool)cannon && (bool)mountText)
		{
			mountText.text = Trl.Get("tChangeCTA");
		}
		Print();
	}

	private void MakeRoomForHardpoint()
	{
		if (!shortVersion)
		{
			// Moves the whole tag down one scaled extra line, then puts the change button on the
			// same row as the hardpoint text.
			base.transform.Translate(0f, (0f - hardpointExtaLineHeight) * MUI_data.scale, 0f);
			textHardPoint.gameObject.SetActive(value: true);
			Vector3 position = changeButton.transform.position;
			position.y = textHardPoint.transform.position.y;
			changeButton.transform.position = position;
		}
	}

	private void Print()
	{
		if (!(plane == null))
		{
			if (mark != null)
			{
				// The mark shows only for ammo cannons below full, e.g. 40 of 50.
				mark.SetActive(!cannon.IsEnergetic() && cannon.GetAmmo() < cannon.maxAmmo);
			}
			height = lineHeight;
			if ((bool)textName)
			{
				textName.text = GetName(cannon);
			}
			if ((bool)icon)
			{
				icon.material = iconMat[GetMaterialIndex()];
			}
			if ((bool)textAmount)
			{
				PrintAmmoInfo(cannon, textAmount, shortVersion);
			}
			if ((bool)changeButton)
			{
				changeButton.SetActive(hardPoint != null);
			}
			if ((bool)reloadButton)
			{
				reloadButton.SetActive(!cannon.IsEnergetic());
			}
		}
	}

	/// <summary>
	/// The cannon type is used as the index into iconMat, and rear turrets take the last entry, so
	/// iconMat needs one material per type plus a final turret material.
	/// </summary>
	private int GetMaterialIndex()
	{
		if (cannon.backCannon)
		{
			return iconMat.Length - 1;
		}
		return (int)cannon.cannonType;
	}

	/// <summary>
	/// For example, 2 barrels of type 3 gives "2x " plus the translation of "tCannon_3". Turrets
	/// instead add the barrel count to the turret key.
	/// </summary>
	public static string GetName(Cannon cannon)
	{
		int barrelsCount = cannon.GetBarrelsCount();
		if (cannon.backCannon)
		{
			return Trl.Get("tCannon_Turret" + barrelsCount);
		}
		if (barrelsCount > 1)
		{
			return barrelsCount + "x " + Trl.Get("tCannon_" + (int)cannon.cannonType);
		}
		return Trl.Get("tCannon_" + (int)cannon.cannonType);
	}

	public static void PrintAmmoInfo(Cannon cannon, TextMesh tm, bool shortVersion)
	{
		tm.text = "";
		string text = "<color=#FFFFFF>";
		// For energy weapons, damage is barrels times missile damage times the per-barrel
		// multiplier for that barrel count, then the Skills bonus, cut to an int. Shield damage is
		// worked out the same way.
		if (cannon.IsEnergetic())
		{
			tm.text = tm.text + Trl.Get(Missile.Get(cannon.missileType).GetNameID()) + "\n" + Trl.Get("tDamage") + ": ";
			Missile missile = Missile.Get(cannon.missileType);
			int barrelsCount = cannon.GetBarrelsCount();
			int damage = (int)Skills.IncreaseEnergeticDamage(barrelsCount * missile.damage * Missile.damagePerBulletMul[barrelsCount]);
			int shieldDamage = (int)Skills.IncreaseEnergeticDamage(barrelsCount * missile.shieldDamage * Missile.damagePerBulletMul[barrelsCount]);
			tm.text = tm.text + text + damage + "</color>   " + Trl.Get("tShieldDamage") + ": " + text + shieldDamage + "</color>";
			return;
		}
		// Multiplying by 1f makes this a float division: 45/50 = 0.9 gives green, 20/50 = 0.4
		// gives yellow, 10/50 = 0.2 gives red. A ratio of exactly 0.8 falls to yellow.
		float ammoRatio = cannon.GetAmmo() * 1f / cannon.maxAmmo;
		if ((double)ammoRatio > 0.8)
		{
			tm.text += "<color=#93FDA1>";
		}
		else if ((double)ammoRatio > 0.3)
		{
			tm.text += "<color=#FFD33B>";
		}
		else
		{
			tm.text += "<color=#F55050>";
		}
		tm.text += cannon.GetAmmo();
		// Below max the text reads "ammo/max"; at full it reads the count followed by "x".
		if (cannon.GetAmmo() < cannon.maxAmmo)
		{
			tm.text = tm.text + "/" + cannon.maxAmmo + "</color>";
		}
		else
		{
			tm.text += "x</color>";
		}
		tm.text = tm.text + " " + Trl.Get(Missile.Get(cannon.missileType).GetNameID()) + "\n" + Trl.Get("tDamage") + ": ";
		Missile missile2 = Missile.Get(cannon.missileType);
		// Unlike the energy branch, this is the missile's base damage, with no barrel or skill
		// scaling.
		tm.text = tm.text + text + missile2.damage + "</color>";
	}

	public float GetHeight()
	{
		// Matches the move done in MakeRoomForHardpoint, so the returned height includes the extra
		// line.
		if (!shortVersion && (bool)cannon && (bool)hardPoint)
		{
			return height + hardpointExtaLineHeight;
		}
		return height;
	}

	public void ChangeCannon()
	{
		WeaponToMountTagBuilder.SetHardPoint(hardPoint);
	}

	public void LoadAmmo()
	{
		AmmoShop.SetCannon(cannon);
	}
}

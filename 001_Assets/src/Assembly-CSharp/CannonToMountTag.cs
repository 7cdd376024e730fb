/*
 * Shows one cannon that can be mounted on a hardpoint, reusing CannonTag's name and ammo text.
 * Setup must run first. MountCannon checks that the docked fleet has a shipyard, charges the mount
 * price, makes this the hardpoint's active cannon, saves and refreshes the player ship, and then
 * closes the window by sending "Click" to the close button.
 */
using UnityEngine;

public class CannonToMountTag : MonoBehaviour
{
	public Renderer icon;
	public TextMesh textName;
	public TextMesh textAmount;
	public TextMesh mountPrice;
	public GameObject mountButton;
	public GameObject closeButton;
	public GameObject textMounted;
	public float lineHeight = 1.5f;
	private float height;
	private Cannon cannon;
	public Material[] iconMat;
	private HardPoint hardPoint;

	private void UpdateInfoWindow()
	{
		if (cannon == null)
		{
			Dialogue.Show("#MECHANIC\n" + Trl.Get("tHardpointInfo"));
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
		height = lineHeight;
		if ((bool)textName)
		{
			textName.text = CannonTag.GetName(cannon);
		}
		if ((bool)icon)
		{
			icon.material = iconMat[GetMaterialIndex()];
		}
		if ((bool)textAmount)
		{
			CannonTag.PrintAmmoInfo(cannon, textAmount, shortVersion: false);
		}
		if ((bool)mountButton)
		{
			// The mount button hides when this cannon is already active on the hardpoint, and the
			// mounted text shows instead. textMounted reads mountButton's state, so both are set
			// up together.
			mountButton.SetActive(!hardPoint.IsActiveCannon(cannon));
		}
		if ((bool)textMounted)
		{
			textMounted.SetActive(!mountButton.activeSelf);
		}
		if ((bool)mountPrice)
		{
			mountPrice.text = GetMountPrice() + Trl.credits_letter;
		}
	}

	private int GetMaterialIndex()
	{
		if (cannon.backCannon)
		{
			return iconMat.Length - 1;
		}
		return (int)cannon.cannonType;
	}

	public float GetHeight()
	{
		return height;
	}

	public void MountCannon()
	{
		if (!FactoryManager.IsFactoryInFleet(eFactory.shipyard, FleetManager.GetFleetByID(Player.GetDockFleetID())))
		{
			Dialogue.Show("tNoShipyardNoMount");
			return;
		}
		// The result is read through PaymentFailed after TryToPay. On failure nothing is mounted.
		GoldManager.TryToPay(GetMountPrice());
		if (GoldManager.PaymentFailed())
		{
			return;
		}
		hardPoint.SetActiveCannon(cannon, PlayerShipsInBase.planeBody.weapons);
		mountButton.SetActive(value: false);
		PlayerShipsInBase.playerPlane.Save_Ammo_HP_Hardpoints(PlayerShipsInBase.planeBody);
		PlayerShipsInBase.RefreshPlayerPlane(checkExisting: false);
		closeButton.SendMessage("Click");
	}

	/// <summary>
	/// The price is a base 50 plus a cost by type. Gun and beam types scale with barrels squared: a
	/// 2-barrel laserGun costs 50 + 100*4 = 450. Rocket and torpedo types scale with maxAmmo
	/// instead: a rocket_med with 4 ammo costs 50 + 100 + 200 = 350. Any other type costs 50.
	/// </summary>
	private int GetMountPrice()
	{
		int price = 50;
		int barrelsCount = cannon.GetBarrelsCount();
		barrelsCount *= barrelsCount;
		switch (cannon.cannonType)
		{
		case eCannonType.plasmaGun:
			price += 120 * barrelsCount;
			break;
		case eCannonType.ionCannon:
			price += 90 * barrelsCount;
			break;
		case eCannonType.laserGun:
			price += 100 * barrelsCount;
			break;
		case eCannonType.machinegun:
			price += 200 * barrelsCount;
			break;
		case eCannonType.gun:
			price += 200 * barrelsCount;
			break;
		case eCannonType.railgun:
			price += 300 * barrelsCount;
			break;
		case eCannonType.rocket_sm:
			price += 100 + cannon.maxAmmo * 8;
			break;
		case eCannonType.rocket_med:
			price += 100 + cannon.maxAmmo * 50;
			break;
		case eCannonType.torpedo:
			price += 100 + cannon.maxAmmo * 80;
			break;
		}
		return price;
	}
}

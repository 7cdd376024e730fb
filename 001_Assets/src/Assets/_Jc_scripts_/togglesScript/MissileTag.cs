/*
 * Fills one row of the ammo list for a missile: name, icon, coloured description and reload price,
 * and drives its info and reload buttons. The description and ShowMissileInfo test the missile
 * kinds in the same order: cluster, auto-aim, homing. So the info button appears exactly for the
 * kinds that have an info dialogue.
 */
using UnityEngine;

public class MissileTag : MonoBehaviour {
	public Renderer icon;
	public TextMesh textName;
	public TextMesh textDescription;

	public TextMesh reloadPrice;
	public GameObject	reloadButton;

	public GameObject infoButton;

	public float lineHeight = 1.5f;

	private float height;

	private Missile missile;
	private int price;
	
	public void Setup(Missile m, int p, bool changeAmmo, int amount) {
		// Price has a floor of 5, so p = 3 shows and charges 5.
		price = Mathf.Max(5, p);
		missile = m;
		height = lineHeight;

		if (textName) {
			textName.text = Trl.Get(missile.GetNameID());
		}

		if (icon && missile.GetIcon() != null) {
			icon.material = missile.GetIcon();
		}

		if (textDescription) {
			PrintMissileData(amount);
		}
		
		reloadButton.SetActive(changeAmmo);
		reloadPrice.text = price + Trl.credits_letter;
	}

	void PrintMissileData(int amount) {
		const string positive = "<color=#FFFFFF>";
		const string negative = "<color=yellow>";
		const string more     = "<color=#93FDA1>";

		// Only the first matching kind is listed. Plain rockets get a yellow label and no info
		// button.
		infoButton.SetActive(false);
		textDescription.text = "";
		ClusterMissile cluster = missile.gameObject.GetComponent<ClusterMissile>();
		if (cluster != null) {
			infoButton.SetActive(true);
			textDescription.text += Trl.GetFormat("tClusterMissile", cluster.num + "") + "\n";
		} else if (missile.gameObject.GetComponent<AutoAimMissile>() != null) {
			infoButton.SetActive(true);
			textDescription.text += Trl.Get("tAutoAimMissile") + "\n";
		} else if (missile.isHoming) {
			infoButton.SetActive(true);
			textDescription.text += Trl.Get("tGuidedMissile") + "\n";
		} else if (missile.IsRocket()) {
			textDescription.text += negative + Trl.Get("tUnguidedMissile") + "</color>\n";
		}

		// A count line appears only for a positive amount; 4 adds a green "4x".
		if (amount > 0) {
			textDescription.text += more + amount + "x</color>\n";
		}

		textDescription.text += Trl.Get("tDamage") + ": " + positive + ((int) missile.damage) + "</color>";
		if (missile.shieldDamage > 0) {
			textDescription.text += "\n" + Trl.Get("tShieldDamage") + ": " + positive + ((int) missile.shieldDamage) + "</color>";
		}
	}

	public void ShowMissileInfo() {
		// Does nothing while a dialogue is already open.
		if (Dialogue.IsVisible()) {
			return;
		}
		ClusterMissile cluster = missile.gameObject.GetComponent<ClusterMissile>();
		if (cluster != null) {
			Dialogue.Show(Trl.GetFormat("tD_ClusterMissileInfo", cluster.num + ""));
		} else if (missile.gameObject.GetComponent<AutoAimMissile>() != null) {
			Dialogue.Show(Trl.Get("tD_AutoAimMissileInfo"));
		} else if (missile.isHoming) {
			Dialogue.Show(Trl.Get("tD_GuidedMissileInfo"));
		}
	}

	public float GetHeight() {
		return height;
	}

	/// <summary>
	/// Charges the clamped price stored by Setup.
	/// </summary>
	public void Reload() {
		AmmoShop.Reload(missile.type, price);
	}
}

/*
 * Attaches a radar symbol, coloured by party, under a given transform; a static switch set from
 * any Radar's Awake disables all symbols.
 */
using UnityEngine;

public class Radar : MonoBehaviour
{
	public static GameObject prefab;

	public bool on;

	public static Color[] c = new Color[4]
	{
		new Color(1f, 1f, 1f, 0.7f),
		new Color(0.2f, 0.6f, 0.3f, 0.6f),
		new Color(1f, 0.1f, 0f, 0.6f),
		new Color(0.1f, 0.1f, 0.1f, 0.7f)
	};

	private static bool radarOff = false;

	public void Awake()
	{
		radarOff = !on;
	}

	public static void Add(Transform t, eParty party, eRadarType type, Vector3 pos)
	{
		// Party values below 1 get no symbol, and the party value indexes c, with index 0 reserved
		// for the player's own hull.
		if (radarOff || (int)party < 1)
		{
			return;
		}
		if (prefab == null)
		{
			prefab = (GameObject)Resources.Load("RadarSymbol");
		}
		GameObject gameObject = UnityEngine.Object.Instantiate(prefab, pos, Quaternion.identity);
		gameObject.transform.parent = t;
		int colorIndex = (int)party;
		if (party == eParty.friend && PlayerSquadron.IsPlayer(t.GetComponent<Hull>()))
		{
			colorIndex = 0;
		}
		// SetColor and SetType are received by RadarSymbol on the spawned prefab.
		gameObject.SendMessage("SetColor", c[colorIndex]);
		gameObject.SendMessage("SetType", type);
	}
}

/*
 * Keeps per-nation data indexed by each eNation's integer value: static capability flag tables, an
 * existence flag per nation that is saved as a string, optional runtime name overrides, and
 * inspector-assigned default names, colors and materials on one component instance. Getters that
 * need instance data call Init when no instance is registered. Init spawns the Nations prefab from
 * Resources and keeps it across scene loads, and the spawned copy's Awake stores itself in
 * instance. The relation helpers only forward to Relations with war or neutral.
 */
using System;
using UnityEngine;

public class Nations : MonoBehaviour
{
	private void Awake()
	{
		Nations.instance = this;
	}

	public static bool CanDisable(eNation n)
	{
		return Nations.canDisable[(int)n];
	}

	public static bool CanChangeName(eNation n)
	{
		return Nations.canChangeName[(int)n];
	}

	public static bool CanChangeRelation(eNation n)
	{
		return Nations.canChangeRelations[(int)n];
	}

	public static bool CanCreateFleet(eNation n)
	{
		return Nations.canCreateFleet[(int)n];
	}

	public static bool HasReputation(eNation n)
	{
		return Nations.hasReputation[(int)n];
	}

	/// <summary>
	/// The override array is allocated on first use, sized Count.
	/// </summary>
	public static void SetName(eNation a, string n)
	{
		if (Nations.names == null)
		{
			Nations.names = new string[Nations.Count];
		}
		Nations.names[(int)a] = n;
	}

	/// <summary>
	/// Names are resolved in this order: campaign text keyed "Nation" plus the index (nation 3
	/// gives "Nation3"), then a SetName override passed through Trl.Get, then the translated
	/// default name. An index past defaultNames gives an empty string.
	/// </summary>
	public static string GetName(eNation a)
	{
		if (Nations.instance == null)
		{
			Nations.Init();
		}
		string text = "Nation" + ((int)a).ToString();
		if (Campaign.HasText(text))
		{
			return Campaign.GetText(text);
		}
		if (Nations.names != null && !string.IsNullOrEmpty(Nations.names[(int)a]))
		{
			return Trl.Get(Nations.names[(int)a]);
		}
		if ((int)a >= Nations.instance.defaultNames.Length)
		{
			return string.Empty;
		}
		return Trl.Get(Nations.instance.defaultNames[(int)a]);
	}

	public static void SetEnemy(eNation a, eNation b)
	{
		Relations.SetRelation(a, b, eRelation.war);
	}

	public static void SetNeutral(eNation a, eNation b)
	{
		Relations.SetRelation(a, b, eRelation.neutral);
	}

	public static bool AreEnemy(eNation a, eNation b)
	{
		return Relations.GetRelationVal(a, b) == eRelation.war;
	}

	private static void Init()
	{
		UnityEngine.Object.DontDestroyOnLoad(UnityEngine.Object.Instantiate(Resources.Load("_PARAMETERS/Nations") as GameObject));
	}

	public static Color GetColor(eNation n)
	{
		if (Nations.instance == null)
		{
			Nations.Init();
		}
		return Nations.instance.color[(int)n];
	}

	/// <summary>
	/// m is matched against element 0 of the armor, fighter and station arrays in that order. On a
	/// match, the same array's entry for n is returned; otherwise the result is null.
	/// </summary>
	public static Material GetNationMaterial(eNation n, Material m)
	{
		if (Nations.instance == null)
		{
			Nations.Init();
		}
		if (m == Nations.instance.armorMaterial[0])
		{
			return Nations.instance.armorMaterial[(int)n];
		}
		if (m == Nations.instance.fighterMaterial[0])
		{
			return Nations.instance.fighterMaterial[(int)n];
		}
		if (m == Nations.instance.stationMaterial[0])
		{
			return Nations.instance.stationMaterial[(int)n];
		}
		return null;
	}

	public static void Reset()
	{
	}

	public static bool Exist(eNation a)
	{
		return Nations.exist[(int)a];
	}

	public static void SetExist(eNation a, bool b)
	{
		Nations.exist[(int)a] = b;
	}

	/// <summary>
	/// Writes one character per existence flag, 'O' for true and 'x' for false, so flags true,
	/// false, true become "OxO".
	/// </summary>
	public static string GetSaveString()
	{
		string text = "";
		foreach (bool flag in Nations.exist)
		{
			if (flag)
			{
				text += "O";
			}
			else
			{
				text += "x";
			}
		}
		return text;
	}

	/// <summary>
	/// An empty string changes nothing. Any character other than 'O' clears the flag, entries
	/// beyond the string's length keep their value, and extra characters are ignored.
	/// </summary>
	public static void LoadFromString(string s)
	{
		if (s == "")
		{
			return;
		}
		for (int i = 0; i < s.Length && i < Nations.exist.Length; i++)
		{
			Nations.exist[i] = (s[i] == 'O');
		}
	}

	public string[] defaultNames;

	public Color[] color;

	public Material[] armorMaterial;

	public Material[] stationMaterial;

	public Material[] fighterMaterial;

	private static readonly bool[] canChangeRelations = new bool[]
	{
		true,
		false,
		false,
		true,
		true,
		true,
		true,
		true,
		true,
		false,
		false,
		true,
		true,
		true
	};

	private static readonly bool[] canChangeName = new bool[]
	{
		true,
		false,
		false,
		true,
		true,
		true,
		true,
		true,
		false,
		false,
		false,
		true,
		true,
		true
	};

	private static readonly bool[] canDisable = new bool[]
	{
		false,
		false,
		false,
		true,
		true,
		true,
		true,
		true,
		false,
		false,
		false,
		true,
		true,
		true
	};

	private static readonly bool[] canCreateFleet = new bool[]
	{
		true,
		true,
		true,
		true,
		true,
		true,
		true,
		true,
		true,
		false,
		false,
		true,
		true,
		true
	};

	private static readonly bool[] hasReputation = new bool[]
	{
		false,
		true,
		false,
		true,
		true,
		true,
		true,
		true,
		true,
		true,
		true,
		true,
		true,
		true
	};

	public const int ChangeableNationCount = 6;

	public const int Count = 13;

	private static Nations instance;

	private static bool[] exist = new bool[]
	{
		true,
		true,
		true,
		true,
		true,
		true,
		true,
		true,
		true,
		true,
		true,
		true,
		true,
		true
	};

	private static string[] names;
}

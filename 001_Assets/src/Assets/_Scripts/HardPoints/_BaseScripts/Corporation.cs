/*
 * Holds a corporation's id, nation and boss progress. It saves them as "id@nation@lastBoss", which
 * the string constructor parses back. lastBoss chooses which of four characters per nation speaks
 * and which boss stage (intro, open or close) is shown, gated by reputation.
 */
using UnityEngine;

public class Corporation
{
	/// <summary>
	/// Twelve ids in three groups of four, one group per nation, read at nationIndex*4 +
	/// characterIndex; characterName follows the same order.
	/// </summary>
	private static readonly string[] characterID = new string[12]
	{
		"#CraigBaxton",
		"#MakotoTanaka",
		"#CharlotteVernon",
		"#DonCortina",
		"#TroyStone",
		"#AlexJohnson",
		"#QuentinRomero",
		"#EliasRockwell",
		"#TracyDouglas",
		"#MarkGoldberg",
		"#TinaLee",
		"#GabrielZane"
	};

	private static readonly string[] characterName = new string[12]
	{
		"Craig Baxton",
		"Makoto Tanaka",
		"Charlotte Vernon",
		"Don Cortina",
		"Troy Stone",
		"Alex Johnson",
		"Quentin Romero",
		"Elias Rockwell",
		"Tracy Douglas",
		"Mark Goldberg",
		"Tina Lee",
		"Gabriel Zane"
	};

	public int finishedMissions;

	public int lastBoss;

	public string id = "CRM";

	public eNation nation = eNation.security;

	public Corporation(string id, eNation nation)
	{
		this.id = id;
		this.nation = nation;
		lastBoss = -1;
	}

	/// <summary>
	/// Expects at least three '@'-separated fields. finishedMissions is not part of the save
	/// string.
	/// </summary>
	public Corporation(string saveString)
	{
		string[] parts = saveString.Split('@');
		id = parts[0];
		nation = (eNation)int.Parse(parts[1]);
		lastBoss = int.Parse(parts[2]);
	}

	public string GetCharacterLetter()
	{
		string[] letters = new string[4] { "A", "B", "C", "D" };
		return letters[GetCharacterIndex()];
	}

	/// <summary>
	/// For example, lastBoss 9 with an intro pending gives 10/5 = 2, the third character. lastBoss
	/// -1 always has an intro, so it gives 0. The clamp keeps the result from 0 to 3.
	/// </summary>
	private int GetCharacterIndex()
	{
		int bossIndex = lastBoss;
		if (ShowBossIntro_m1_4_9_14())
		{
			bossIndex++;
		}
		return Mathf.Clamp(bossIndex / 5, 0, 3);
	}

	public string GetCharacterID()
	{
		int characterIndex = GetCharacterIndex();
		// Nations other than security and transport use group 0.
		int nationIndex = 0;
		if (nation == eNation.security)
		{
			nationIndex = 1;
		}
		if (nation == eNation.transport)
		{
			nationIndex = 2;
		}
		return characterID[nationIndex * 4 + characterIndex];
	}

	public string GetCharacterName()
	{
		int characterIndex = GetCharacterIndex();
		int nationIndex = 0;
		if (nation == eNation.security)
		{
			nationIndex = 1;
		}
		if (nation == eNation.transport)
		{
			nationIndex = 2;
		}
		string rawName = characterName[nationIndex * 4 + characterIndex];
		// The key is the name with spaces removed; if there is no translation, the plain name is
		// returned.
		string key = "tChar_" + rawName.Replace(" ", "");
		if (Trl.Has(key))
		{
			return Trl.Get(key);
		}
		return rawName;
	}

	public string GetSaveString()
	{
		return id + "@" + (int)nation + "@" + lastBoss;
	}

	/// <summary>
	/// Each next boss needs 5 more reputation, so lastBoss 2 needs 15. No boss shows at 15 or
	/// above.
	/// </summary>
	private bool ShowBoss()
	{
		if (lastBoss >= 15)
		{
			return false;
		}
		return Reputation.Get(nation) >= (lastBoss + 1) * 5;
	}

	public bool ShowBossIntro_m1_4_9_14()
	{
		// Before the first boss, the intro shows without any reputation check.
		if (lastBoss < 0)
		{
			return true;
		}
		if (!ShowBoss())
		{
			return false;
		}
		switch (lastBoss)
		{
		default:
			return lastBoss == 14;
		case 4:
		case 9:
			return true;
		}
	}

	public bool ShowBossOpen_m1_0_1_5_6_10_11()
	{
		if (!ShowBoss())
		{
			return false;
		}
		switch (lastBoss)
		{
		default:
			return false;
		case -1:
		case 0:
		case 1:
		case 5:
		case 6:
		case 10:
		case 11:
			return true;
		}
	}

	public bool ShowBossClose_2_3_7_8_12_13()
	{
		if (!ShowBoss())
		{
			return false;
		}
		switch (lastBoss)
		{
		default:
			return false;
		case 2:
		case 3:
		case 7:
		case 8:
		case 12:
		case 13:
			return true;
		}
	}

	public int GetBossNum()
	{
		// Position in a five-boss cycle: lastBoss 4 gives 0, lastBoss 7 gives 3.
		return (lastBoss + 1) % 5;
	}
}

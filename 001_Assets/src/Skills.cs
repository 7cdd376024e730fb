/*
 * Holds the player's skill levels and experience in static state shared by all callers, saved and
 * loaded as a text string. skillValue has five entries per skill: the maximum level, then the
 * values for levels 1 to 4. GetValue reads those values, and the price and damage modifiers apply
 * them as percentages. Level derives from experience, with level l needing l*(l+1) points, capped
 * at 40. Skill points are the level minus the sum of skill levels.
 */
using UnityEngine;

public class Skills : MonoBehaviour
{
	static int[] skills = new int[10];
	static int experience = 0;
	
	// skill/level enough, upgradePrice, repairPrice, weaponPrice, shipPrice
	static readonly int[] skillValue = {
	4, 1, 2, 3, 4,
	4, 1, 2, 3, 4,
	4, 5, 9, 15, 20,
	4, 5, 10, 15, 20,
	4, 6, 12, 20, 30,
	4, 10, 20, 30, 40,
	4, 10, 18, 25, 30,
	4, 9, 17, 22, 25,
	4, 5, 8, 10, 15,
	4, 8, 15, 21, 25,
		};
	
	static public void Init()
	{
		experience = 0;
		for(int i = 0; i < skills.Length; ++i)
		{
			skills[i] = 0;
		}
	}
	
	static public string GetSaveString()
	{
		// Format is experience, a bar, then one letter per skill: level 0 is 'A' and level 3 is
		// 'D'.
		string str = experience.ToString() + "|";
		for(int i = 0; i < skills.Length; ++i)
			str += ((char)(skills[i] + 65)).ToString();
			
		return str;
	}
	
	static public void LoadFromString(string s)
	{
		Init();
		// Empty input or input without a bar leaves the just-reset state; text before the bar that
		// is not a number makes int.Parse throw.
		if(s == "")
			return;
		
		string[] spl = s.Split('|');
		if(spl.Length < 2)
			return;
		experience = int.Parse(spl[0]);
		s = spl[1];
		// A shorter letter string leaves the remaining skills at 0; extra letters are ignored.
		for(int i = 0; i < s.Length && i < skills.Length; ++i)
		{
			skills[i] = s[i] - 65;
			skills[i] = Mathf.Min(skills[i], GetMax((eSkill)i)); // if save data contain 20 as bomb damage, inserted when it had 16 max
		}
	}

	static public int Get(eSkill s)
	{
		return skills[(int)s];
	}

	static public int GetModifiedQuestReward(int i)
	{
		// Adds the value as a percent and truncates: a reward of 250 with value 10 gives about
		// 275.
		return (int)((0.01f) * (i * (100 + GetValue(eSkill.jobReward))));
	}

	static public float GetProgress(eSkill s)
	{
		// Fraction of the maximum from 0 to 1; level 3 of max 4 gives 0.75.
		return (skills[(int)s] * 1.0f) / GetMax(s);
	}

	static public int GetMax(eSkill s)
	{
		return skillValue[(int)s * 5];
	}

	static public bool CanUpgrade(eSkill s)
	{
		if(skills[(int)s] >= GetMax(s))
			return false;
		return true;
	}

	static public int GetRequiredLevel(eSkill s)
	{
		return skills[(int)s] * 3;
	}

	static public void Upgrade(eSkill s)
	{
		if(!CanUpgrade(s))
			return;
		++skills[(int)s];
	}
	
	static public int GetValue(eSkill s)
	{
		// Level 0 gives 0; level n reads entry s*5+n, so skill index 2 at level 2 reads index 12,
		// which is 9. The clamp keeps the index inside the table.
		int current = skills[(int)s];
		if(current < 1)
			return 0;
			
		return skillValue[Mathf.Clamp((int)s * 5 + current, 0, skillValue.Length-1)];
	}
	
	static public void AddExperienceNotFromBattle()
	{
		// Non-battle experience grows with level: 1 below level 10, 2 for levels 10 to 14, and 3
		// from level 15.
		AddExperience(Mathf.Clamp(GetLevel() / 5, 1, 3));
	}
	
	static public int GetNextValue(eSkill s)
	{
		// Same lookup as GetValue, one level higher; the clamp stops reads past the table's end.
		int current = skills[(int)s] + 1;
		if(current < 1)
			return 0;
			
		return skillValue[Mathf.Clamp((int)s * 5 + current, 0, skillValue.Length-1)];
	}
	
	static public int GetAllSkillsCount()
	{
		int sum = 0;
		for(int i = 0; i < skills.Length; ++i)
			sum += skills[i];
		return sum;
	}

	// Add experience
	static public void AddExperience(int i)
	{
		experience += i;
	}

	static public bool DoesCriticalStrike()
	{
		if(skills[(int)eSkill.criticalStrike] < 1)
			return false;
		// Percent chance: with a value of 5, Random.Range(0, 100) is below 5 in 5 of 100 cases.
		return Random.Range(0, 100) < GetValue(eSkill.criticalStrike);
	}
	
	static public int GetLevel()
	{
		// Searches down from 40 for the highest level whose threshold is met: 30 experience gives
		// level 5 (needs 30), since level 6 needs 42.
		for(int i = GetMaxLevel(); i >= 0; --i)
			if(experience >= GetExperienceForLevel(i))
				return i;
		return 0;
	}
	
	static int GetExperienceForLevel(int l)
	{
		return (l+1) * l;
	}
	
	static int GetMaxLevel()
	{
		return 40;
	}
	
	static int GetMaxExperience()
	{
		int level = GetLevel();
		// Points between this level and the next, which is 2*(level+1): from level 5 to 6 it is
		// 42-30 = 12.
		return GetExperienceForLevel(level+1) - GetExperienceForLevel(level);
	}
	
	static int GetExperience()
	{
		return experience - GetExperienceForLevel(GetLevel());
	}
	
	static public int GetSkillPoints()
	{
		return GetLevel() - GetAllSkillsCount();
	}
	
	static public string GetLevelText()
	{
		return Trl.Get("tLevel") + ": <color=white>" + GetLevel().ToString() + "</color>";
	}
	
	static public string GetExperienceText()
	{
		// At max level no experience line is shown; otherwise total experience is shown against
		// the next level's total threshold.
		if(GetLevel() >= GetMaxLevel())
			return "";
		return Trl.Get("tExperience") + ": <color=white>" + experience.ToString() 
			+ "/" + GetExperienceForLevel(GetLevel()+1).ToString() + "</color>";
	}
	
	static public string GetSkillPointText()
	{
		return Trl.Get("tSkillPoints") + ": <color=white>" + GetSkillPoints().ToString() + "</color>";
	}

	static public float IncreaseEnergeticDamage(float damage)
	{
		// Adds the value as a percent: 20 damage with value 10 becomes 22.
		return ((GetValue(eSkill.plasmaDamage) + 100) * damage) / 100;
	}

	static public int ModifyRepairPrice(int price)
	{
		// Integer discount, truncated: price 99 with value 10 gives 90*99/100 = 89.
		return ((100 - GetValue(eSkill.repairPrice)) * price) / 100;
	}

	static public int ModifyUpgradePrice(int price)
	{
		return ((100 - GetValue(eSkill.upgradePrice)) * price) / 100;
	}

	static public float ModifyAmmoPrice(float price)
	{
		return ((100 - GetValue(eSkill.ammoPrice)) * price) / 100;
	}

	static public int ModifyShipPrice(int price)
	{
		return ((100 - GetValue(eSkill.shipPrice)) * price) / 100;
	}

}

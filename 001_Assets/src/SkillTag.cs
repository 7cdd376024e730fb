/*
 * Displays a skill's progress on a material; on click it shows the skill's description and offers
 * an upgrade when one is allowed.
 */
using UnityEngine;
using System.Collections;

public class SkillTag : MonoBehaviour
{
public eSkill skill;
public Renderer progress;

/// <summary>
/// Shared by every SkillTag, so only one click dialogue runs at a time; OnEnable clears it, so a
/// coroutine stopped early cannot leave clicks blocked.
/// </summary>
static bool busy;

void OnEnable()
{
	busy = false;
	Print();
}

void Print()
{
	progress.material.SetFloat("_progress", Skills.GetProgress(skill));
}

void Click()
{
	if(busy)
	return;
	
	busy = true;	
	StartCoroutine( ProcessClick() );
}

string GetSkillDescription()
{
	return Trl.GetFormat("tSkill_" + ((int)skill).ToString(), "<color=white>" + Skills.GetValue(skill).ToString() + "%</color>");
}

IEnumerator ProcessClick()
{
	string text = "#INFO\n" + GetSkillDescription();

	if(Skills.CanUpgrade(skill))
	if(Skills.GetLevel() < Skills.GetRequiredLevel(skill))
	{
		text += "\n" + Trl.GetFormat("tSkillRequireLevel", "<color=white>" + Skills.GetRequiredLevel(skill) + "</color>");
	}	

	// Without upgrade rights, a free skill point or the required level, the dialogue only informs
	// and asks nothing.
	if(!Skills.CanUpgrade(skill) || Skills.GetSkillPoints()<1 || Skills.GetLevel() < Skills.GetRequiredLevel(skill))
	{
		Dialogue.Show(text);
		
		while(Dialogue.IsVisible())
		yield return null;
		
		busy=false;	
		yield break;
	}
	
	text += "\n" + Trl.GetFormat("tSkill_UpgradeQuestion", "<color=white>" + Skills.GetNextValue(skill).ToString() + "%</color>");	
	Dialogue.ShowYesNo(text);
	
	while(Dialogue.IsVisible())
	yield return null;
	
	if(!Dialogue.result)
	{
		busy=false;	
		yield break;
	}

	Skills.Upgrade(skill);
	Print();

	busy=false;
}
}

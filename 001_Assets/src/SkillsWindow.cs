/*
 * Fills three text meshes from Skills when enabled, then refreshes them only when the total of
 * skill levels changes. Experience gained without an upgrade does not refresh them.
 */
using UnityEngine;

public class SkillsWindow : MonoBehaviour
{
	public TextMesh level;
	public TextMesh experience;
	public TextMesh points;

	int skills = 0;
	void OnEnable()
	{
		Print();
	}
	
	void Print()
	{
		skills = Skills.GetAllSkillsCount();
		level.text = Skills.GetLevelText();
		experience .text = Skills.GetExperienceText();
		points.text = Skills.GetSkillPointText();
	}
	
	void Update()
	{
		if(skills != Skills.GetAllSkillsCount())
			Print();
	}
	
}

/*
 * Shows the button while unspent skill points exist and no dialogue is active, rechecking every
 * two seconds; the static Hide hides it until the next check.
 */
using UnityEngine;

public class ShowLevelUpButton : MonoBehaviour
{
public GameObject button;

float time;

static ShowLevelUpButton instance;

void Awake()
{
	instance = this;
}

void Start()
{
	button.SetActive( Skills.GetSkillPoints() > 0 && !DialogueHolder.IsActive());	
	time = Time.time + 2;
}

public static void Hide()
{
	if(instance==null)
	return;

	instance.button.SetActive(false);
}

void Update()
{
	if(time>Time.time)
	return;
	
	time = Time.time + 2;

	button.SetActive( Skills.GetSkillPoints() > 0 && !DialogueHolder.IsActive());
}
}

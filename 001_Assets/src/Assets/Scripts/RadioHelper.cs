/*
 * Limits hit voice lines to one per five seconds; a critical hit also blocks ordinary hit lines
 * for that time, but not the reverse.
 */
using UnityEngine;

public class RadioHelper : MonoBehaviour 
{
	static float hitTime = 0;
	static float hitTimeCritical = 0;
	
	
	public static void HitPlayerCritical ()
	{
		if (hitTimeCritical > Time.time)
			return;
		
		hitTime = Time.time + 5;
		hitTimeCritical = Time.time + 5;
		
		Radio.Message (eRadio.Computer_Low_HP);
	}
	
	public static void HitPlayer ()
	{
		if (hitTime > Time.time)
			return;
		
		hitTime = Time.time + 5;
		
		Radio.Message (eRadio.Player_Ship_Attacked);
	}
	
}

/*
 * After a pirate interception, waits two seconds. If interceptors are present, it waits five more
 * seconds, then polls every two seconds until none are left and sends a radio message. If none are
 * present at the first check, no message is sent.
 */
using System.Collections;
using UnityEngine;

public class InterceptorsChecker : MonoBehaviour 
{
	IEnumerator Start() 
	{
		if(Pirates.WasIntercepted() == false)
			yield break;

		yield return new WaitForSeconds(2);

		if(Mission.AreInterceptorsPresent() == false)
			yield break;

		yield return new WaitForSeconds(5);

		while(Mission.AreInterceptorsPresent())
			yield return new WaitForSeconds(2);

		Radio.Message(eRadio.Squadron_All_Interceptors_Destroyed);
	}
}

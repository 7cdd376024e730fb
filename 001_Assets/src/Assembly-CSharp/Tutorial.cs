/*
 * Runs the in-mission flight tutorial as a numbered step counter shared through statics. If the
 * tutorial is not finished, Start waits fifteen frames and then launches a loop. Every 0.1 seconds
 * the loop shows the current step's message and checks whether to move on. The steps advance on
 * steering being enabled, a heading change over 45, an enemy within 500 units, aiming, and no
 * enemies left. Messages come from translation keys built from the step number, and a missing key
 * hides the message.
 */
using UnityEngine;

public class Tutorial : MonoBehaviour
{
	static Tutorial instance;
	
	/// <summary>
	/// Defaults to finished, so nothing runs until Activate sets the start step.
	/// </summary>
	static int step = (int)eTutorial.finished;
	
	float heading;
	
	
	public static int GetStep()
	{
		return step;
	}
	
	public static void SetStep( int s )
	{
		step = s;
	}
	
	public static void Reset()
	{
		step = (int)eTutorial.finished;
	}
	
	public static void SetStep(eTutorial s)
	{
		SetStep( (int)s );
	}
	
	public static void SetNextStep()
	{
		SetStep( step + 1 );
	}

	public static void SetPrevStep()
	{
		SetStep( step - 1 );
	}

	public static bool IsFinished()
	{
		return step >= (int) eTutorial.finished;
	}

	public static void Activate()
	{
		step = (int) eTutorial.start;
	}
	
	public static void ActivateMap()
	{
		if (instance != null)
			instance.ShowMapTutorial();
	}

	void Awake()
	{
		instance = this;
	}

	void OnDestroy()
	{
		instance = null;
	}
	
	int lastShow = -1;
	
	public System.Collections.IEnumerator Start()
	{
		if (IsFinished()) {
			yield break;
		}
		
		yield return null;
		yield return null;
		yield return null;
		yield return null;
		yield return null;
		yield return null;
		yield return null;
		yield return null;
		yield return null;
		yield return null;
		yield return null;
		yield return null;
		yield return null;
		yield return null;
		yield return null;

		StartCoroutine( TutorialMission() );
	}
	
	void Show()
	{
		// Redraws only when the step has changed, so the 0.1 s loop does not re-show the same
		// message.
		if (step == lastShow)
			return;
		
		lastShow = step;
		
		// Chooses the go_for_it hint by input. Joystick UI input wins. Without an accelerometer or
		// in the editor, consoles get the joystick text and everything else gets the PC text.
		// Otherwise the virtual joystick text is shown if that option is on, else the default
		// text.
		if (step == (int) eTutorial.go_for_it)
		{
			if(ControllerInput.HaveUIInputFromJoystick())
			{
				Message.ShowTutorial(Trl.Get("tTutorial_Joystick_1"));
				return;
			}
			
			if(!Platform.haveAccelerometer || Platform.editor)
			{
				if(!Platform.console && ControllerInput.HaveAttachedMouseWithMappedFlySteering())
				{
					Message.ShowTutorial(Trl.Get("tTutorial_PC_1"));
					return;
				}
				
				if (Platform.console)
				{
					Message.ShowTutorial(Trl.Get("tTutorial_Joystick_1"));
					return;
				}
				
				Message.ShowTutorial(Trl.Get("tTutorial_PC_1"));
				return;
			}
			
			if (MUI_data.Get( eCheck.UseVirtualJoystick ))
			{
				Message.ShowTutorial(Trl.Get("tTutorial_vj_1"));
				return;
			}
			
			Message.ShowTutorial(Trl.Get("tTutorial_1"));
			return;
		}
		
		// The start message waits until steering is enabled.
		if (step == (int) eTutorial.start && !PlaneSteering.steeringEnabled)
			return;
		
		if(Trl.Has("tTutorial_"+step))
		{
			Message.ShowTutorial(Trl.Get("tTutorial_"+step));
			// On find_target, aiming makes the fire button blink and not aiming makes the aim
			// button blink.
			bool blinkAccelerate = (step == (int)eTutorial.flying);
			bool blinkAim = (step == (int)eTutorial.enemy_near_targeting || (step == (int)eTutorial.find_target && !AimComputer.IsAiming()));
			bool blinkFire = (step == (int)eTutorial.find_target && AimComputer.IsAiming());
			BlinkButtons(blinkAccelerate, blinkAim, blinkFire);
		}
		else
		{
			Message.Hide();
			BlinkButtons(false, false, false);
		}
	}
	
	void BlinkButtons(bool accelerate, bool aim, bool fire)
	{
		// Buttons blink only on mobile builds that are not google_4_PC, and on ChromeOS only when
		// ChromeOS_keyboard_folded is set.
		if(!(Platform.mobile && !Platform.google_4_PC && (!Platform.google_ChromeOS || Platform.ChromeOS_keyboard_folded)))
			return;
		
		UI_Mission.Blink(eUIMissionItem.accelerate, accelerate);
		UI_Mission.Blink(eUIMissionItem.aim, aim);
		UI_Mission.Blink(eUIMissionItem.firePlasma, fire);
	}
	
	public System.Collections.IEnumerator TutorialMission()
	{
		Debug.Log("TutorialMission - Tutorial.step: "+(eTutorial) step);
		// Only values past finished stop here; at exactly finished the loop still runs.
		if (step > (int) eTutorial.finished) {
			yield break;
		}
		
		while(true)
		{
			Show();
			
			switch( step )
			{
			case (int) eTutorial.start:
				if (PlaneSteering.steeringEnabled) {
					SetNextStep();
					// Records the heading when steering starts, as the reference for the turn
					// check in go_for_it.
					heading = PlayerSquadron.GetPlaneBody().heading;
				}
				break;

			case (int) eTutorial.go_for_it:
				if (Mathf.Abs( heading - PlayerSquadron.GetPlaneBody().heading ) > 45.0f )
					SetNextStep();
				break;
				
			case (int)eTutorial.flying:
				Hull hull = HullManager.GetNearestEnemyAirHull( PlayerSquadron.GetPlayerShipHull() );
				if (hull != null)
					if ((hull.transform.position - PlayerSquadron.GetPlayerShipHull().transform.position).magnitude < 500.0f)
						SetNextStep();
				break;
				
			case (int) eTutorial.enemy_near_targeting:
				if (AimComputer.IsAiming() || !Mission.IsAnyEnemyAlive())
					SetNextStep();
				break;
				
			// While enemies remain, losing the aim steps back one step.
			case (int) eTutorial.find_target:
				if (!Mission.IsAnyEnemyAlive())
					SetNextStep();
				else if (!AimComputer.IsAiming())
						SetPrevStep();
				break;
			}
			
			yield return new WaitForSeconds(0.1f);
		}
		
	}

	void ShowMapTutorial()
	{
		// The map hint appears on non-mobile builds, on google_4_PC, on ChromeOS with the keyboard
		// unfolded, in the editor, or when a joystick is attached.
		if (!Platform.mobile || Platform.google_4_PC || (Platform.google_ChromeOS && !Platform.ChromeOS_keyboard_folded) || Platform.editor || ControllerInput.HaveAttachedJoystick())
		{
			Message.ShowMapTutorial();
		}
	}
}

/*
 * Forwards each drag move to OnMove with the hit point and drag vector.
 */
using UnityEngine;

public class LevelEditorMovable : MUI_Movable
{	
	public delegate void ElementMoved(Vector3 point, Vector2 drag);
	public ElementMoved OnMove;

	public override void Move()
	{
		if (OnMove != null) OnMove(MUI_Input.hitPointMUI, MUI_Input.vDrag);		
	}
}

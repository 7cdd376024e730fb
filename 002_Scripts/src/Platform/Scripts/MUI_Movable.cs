  using UnityEngine;

/// <summary>
/// The base class for most movable scripts.
/// </summary>
public class MUI_Movable : MonoBehaviour {

	/// <summary>
	/// All hooks are empty, so subclasses override only the ones they need.
	/// </summary>
	public virtual void Move() {}

	public virtual void OnSelect(){} 

	// called on start of drag - just at start on first update when is draggin
	public virtual void OnBeginMove(){}

	//  called to stop our action( to reset things for example ) 
	public virtual void OnLeave() {}

	public virtual void OnDrag(Vector2 drag) {}

}

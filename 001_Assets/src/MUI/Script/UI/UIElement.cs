/*
 * Base for MUI controls; Toggle does nothing unless a subclass overrides it.
 */
using UnityEngine;

namespace UI {
	public abstract class UIElement : MonoBehaviour {

		public virtual void Toggle(bool enable)
		{
		}
	}
}

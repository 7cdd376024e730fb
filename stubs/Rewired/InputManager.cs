// Stand-in for Rewired (input devices): the InputManager scene component, which registers the game's input actions.
using System.Collections.Generic;
using UnityEngine;

namespace Rewired
{
	// Rewired's scene component: registers the actions listed on it (Rewired keeps them in its editor data).
	public class InputManager : MonoBehaviour
	{
		public List<string> actions = new List<string>();

		void Awake()
		{
			foreach (string a in actions)
				ReInput.mapping.AddAction(a);
		}
	}
}

// Stand-in for Rewired (input devices): the Rewired Input Manager scene component, which holds the game's input data (its actions and
// the keyboard and mouse maps of each map category) and starts ReInput with it.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Rewired
{
	public class InputManager : MonoBehaviour
	{
		// A controller map as the Rewired editor keeps it: its map category and the elements bound to actions.
		[Serializable]
		public class MapData
		{
			public int categoryId;
			public List<ElementData> elements = new List<ElementData>();
		}

		// An action bound to an element by the element's identifier name; a button bound to an axis action pushes it to its pole.
		[Serializable]
		public class ElementData
		{
			public string action;
			public string element;
			public Pole axisContribution;
		}

		public List<string> actions = new List<string>();
		public List<MapData> keyboardMaps = new List<MapData>();
		public List<MapData> mouseMaps = new List<MapData>();

		// As Rewired's by default, the Input Manager (and its object) lives on across scene loads.
		void Awake()
		{
			DontDestroyOnLoad(gameObject);
			ReInput.Initialize(this);
		}

		void OnDestroy() => ReInput.Shutdown(this);
	}
}

/*
 * Serializable data mapping interaction states to materials, in named groups used for state
 * lookup.
 */
using UnityEngine;

namespace UI {
	[System.Serializable]
	public class MaterialStateGroup
	{
		public InteractionState state;
		public Material material;
	}

	[System.Serializable]
	public class MaterialGroup
	{
		public string name;
		public MaterialStateGroup[] states;
	}
}

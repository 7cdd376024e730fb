using UnityEngine;

namespace UI
{
	// Utility for changing material states in MUI elements.
	// Methods will not work without material behaviour, so make sure it's included in the scene
	[ExecuteAlways, DefaultExecutionOrder(-480)]
	internal sealed class InteractionUtility : MonoBehaviour
	{
		/// <summary>
		/// Holds the material groups that GetGroup and GetMaterial search.
		/// </summary>
		[SerializeField]
		private UIMaterialInteractionBehaviour materialBehaviour;


		//----------------PRIVATE MEMBERS----------------

		private static InteractionUtility instance;
		/// <summary>
		/// Unity appends this to the names of materials instantiated at runtime. It is stripped so
		/// the name matches the stored asset.
		/// </summary>
		private const string instanceSuffix = " (Instance)";


		//----------------PRIVATE METHODS----------------

		private void Awake(){

			// storing self static reference for access
			instance = this;

			// Maybe unnecessary, since Awake order is not defined, but error message is helpful
			if (materialBehaviour == null)
				Debug.LogError("UI error: Material behaviour is not set (null) at " + gameObject, gameObject);
		}

		//----------------PUBLIC METHODS----------------

		public static void Set(Button button, InteractionState state){
			// Only the background renderer of the button changes state.
			Set(button.bkg, state);
		}

		public static void Set(Renderer renderer, InteractionState state){
			// The current material's group decides the variant. A material in no group leaves the
			// renderer unchanged.
			int group = GetGroup(renderer.sharedMaterial);
			if (group == -1)
				return;
			Material mat = GetMaterial(group, state);
			if (mat == null)
				return;
			renderer.sharedMaterial = mat;
			MUI_ClippedScroll scroll = renderer.gameObject.GetComponentInParent<MUI_ClippedScroll>();
			if (scroll != null)
				scroll.ContentsChanged();
		}

		//----------------STATIC PRIVATE METHODS----------------

		// Returns -1 if material reference not found (null not stored in MUI asset)
		private static int GetGroup(Material material){
			string materialName = material.name;
			if (materialName.Contains(instanceSuffix))
				materialName = materialName.Substring(0, materialName.Length - instanceSuffix.Length);
			// Groups are matched by material name, not by reference, so a shared name resolves to
			// the first group listed.
			MaterialGroup[] groups = instance.materialBehaviour.groups;
			for (int i = 0; i < groups.Length; i++)
				for (int j = 0; j < groups[i].states.Length; j++)
					if (groups[i].states[j].material.name == materialName)
						return i;
			Debug.LogWarning("UI: Missing material reference in Material Behaviour, material: " + materialName);
			return -1;
		}

		private static Material GetMaterial(int idx, InteractionState state){
			// Returns the first material listed for the state, or null when the group has none, in
			// which case Set does nothing.
			MaterialStateGroup[] mss = instance.materialBehaviour.groups[idx].states;
			for (int i = 0; i < mss.Length; i++)
				if (mss[i].state == state)
					return mss[i].material;
			return null;
		}

	}
}

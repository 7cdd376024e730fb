/*
 * A mesh-based clickable control. On first use it finds its background renderer, collider, icon
 * quad and text meshes in its own hierarchy, and Toggle switches all of them between an enabled
 * and a disabled look. Click runs the clickButton delegate, and subclasses such as RadioItem
 * extend it. Title, Toggle and SetIcon each call Init first, so the hierarchy search happens
 * lazily and only once.
 */
using UnityEngine;

namespace UI
{
	[AddComponentMenu("MUI/Button")]
	public class Button : UIElement,UIClickable {

		[HeaderAttribute("Mostly dont touch")]
		[SerializeField]
		protected Material	materialEnabled;
		[SerializeField]
		protected Material	materialDisabled;
		[Tooltip("Recognized when MeshFilter.mesh has more than 4 vertices (> 6 tris)")]
		public MeshRenderer		bkg;
		[SerializeField]
		[Tooltip("Recognized when TextMesh is present in children")]
		private TextMesh[]		texts;
		[SerializeField]
		[Tooltip("Recognized when MeshFilter.mesh has exactly 4 vertices (6 tris)")]
		private MeshRenderer	icon;
		protected MeshFilter	iconMf;
		/// <summary>
		/// Init takes this from this object, or else from the background's object. Toggle enables
		/// it only while the button is enabled, so raycasts ignore a disabled button.
		/// </summary>
		protected Collider		collider;
		public ClickButton	clickButton;

		private bool inited = false;

		//----------------PROPERTIES----------------

		public string Title{set{Init(); texts[0].text = value;}}

		//----------------PRIVATE/PROTECTED METHODS----------------

		protected void Init(){
			if (inited)
				return;
			inited = true;
			// The background comes from this object first. Otherwise it is the first direct child
			// whose shared mesh has more than 4 vertices, meaning anything beyond a single quad.
			if (bkg == null){
				bkg = GetComponent<MeshRenderer>();
				if (bkg == null){
					for (int i = 0; i < transform.childCount; i++) {
						MeshFilter mf = transform.GetChild(i).GetComponent<MeshFilter>();
						if (mf != null && mf.sharedMesh.vertexCount > 4){
							bkg = transform.GetChild(i).GetComponent<MeshRenderer>();
							break;
						}
					}
				}
			}
			if (collider == null){
				collider = GetComponent<Collider>();
				if (collider == null && bkg != null)
					collider = bkg.gameObject.GetComponent<Collider>();
			}
			// The icon is the first direct child whose mesh has exactly 4 vertices, a single quad.
			// Deeper descendants are not searched.
			if (icon == null) {
				for (int i = 0; i < transform.childCount; i++) {
					MeshFilter mf = transform.GetChild(i).GetComponent<MeshFilter>();
					if (mf != null && mf.sharedMesh.vertexCount == 4){
						icon = transform.GetChild(i).GetComponent<MeshRenderer>();
						break;
					}
				}
			}
			if (icon != null)
				iconMf = icon.gameObject.GetComponent<MeshFilter>();
			if (texts == null || texts.Length == 0)
				texts = GetComponentsInChildren<TextMesh>(true);
		}

		//----------------PUBLIC METHODS----------------

		public virtual void Click(){
			if (clickButton != null)
				clickButton();
		}

		public override void Toggle(bool enable)
		{
			Init();
			if (enable){
				// An assigned material wins. Otherwise the background's current material is
				// replaced by the Normal entry of its material group.
				if (materialEnabled != null)
					bkg.sharedMaterial = materialEnabled;
				else
					InteractionUtility.Set(this, InteractionState.Normal);
				if (icon != null)
					InteractionUtility.Set(icon, InteractionState.Normal);
				if (texts != null){
					for (int i = 0; i < texts.Length; i++) {
						Color color = texts[i].color;
						color.a = 1;
						texts[i].color = color;
					}
				}
			} else {
				if (materialDisabled != null)
					bkg.sharedMaterial = materialDisabled;
				else
					InteractionUtility.Set(this, InteractionState.Disabled);
				if (icon != null)
					InteractionUtility.Set(icon, InteractionState.Disabled);
				if (texts != null){
					for (int i = 0; i < texts.Length; i++) {
						Color color = texts[i].color;
						// Disabled text keeps its RGB color but drops to half opacity, and
						// enabling restores alpha 1.
						color.a = 0.5f;
						texts[i].color = color;
					}
				}
			}
			if (collider != null)
				collider.enabled = enable;
			if (bkg != null){
				MUI_ClippedScroll scroll = bkg.gameObject.GetComponentInParent<MUI_ClippedScroll>();
				if (scroll != null)
					scroll.ContentsChanged();
			}
		}

		public void SetIcon(System.Enum type){
			Init();
			Material material;
			// IconAtlas supplies both the mesh and its material for the enum value. iconMf is set
			// only when Init found a 4-vertex child.
			iconMf.sharedMesh = IconAtlas.GetMesh(type, out material);
			iconMf.GetComponent<Renderer>().sharedMaterial = material;

		}

		//----------------PUBLIC TYPES----------------

		public delegate void ClickButton();

	}
}

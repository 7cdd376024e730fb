using System;
using System.Reflection;
using UnityEngine;

namespace GameTests
{
	// Scene parts of the level editor's windows and inspectors, made as the scene file would have them: the component
	// with every serialized object field it leaves empty filled with a plain object of that type (texts, inputs, buttons
	// with an icon, list items, scrolls, child objects), the game's own sub-components filled the same way.
	internal static class EditorParts
	{
		/// <summary>
		/// The object starts inactive, so the component's Awake waits until its fields are filled
		/// and the object is switched on.
		/// </summary>
		public static T Add<T>(Transform parent, bool active = false) where T : Component
		{
			GameObject go = LevelEditorScene.Go(typeof(T).Name, parent, false);
			var c = (T)Fill(go.AddComponent(typeof(T)), 0);
			go.SetActive(active);
			return c;
		}

		// Parts the scene has once (inspectors, managers): a field of such a type is linked to the scene's one.
		static bool Shared(Type t) => typeof(LevelEditor.LevelEditorInspector).IsAssignableFrom(t) || t == typeof(LogicEditorManager)
			|| t == typeof(LevelEditor.LevelEditorManager) || t == typeof(LevelEditor.LogicNodeDrawer);

		/// <summary>
		/// Fills only public or [SerializeField] fields that are still null. It walks base types
		/// until it reaches UI.Button or a type from outside the game's assembly, whose fields are
		/// left as they are.
		/// </summary>
		public static Component Fill(Component c, int depth)
		{
			for (Type t = c.GetType(); t != null && t != typeof(UI.Button) && t.Assembly == typeof(LevelEditor.Project).Assembly; t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if ((f.IsPublic || f.IsDefined(typeof(SerializeField))) && f.GetValue(c) == null)
					{
						object v = Make(f.FieldType, f.Name, c.transform, depth);
						// A null from Make leaves the field empty.
						if (v != null) f.SetValue(c, v);
					}
			return c;
		}

		static object Make(Type t, string name, Transform parent, int depth)
		{
			// Arrays of objects or components get 4 elements, named after the field plus the
			// index. Other arrays stay empty.
			if (t.IsArray)
			{
				Type e = t.GetElementType();
				if (e != typeof(GameObject) && !typeof(Component).IsAssignableFrom(e)) return null;
				Array a = Array.CreateInstance(e, 4);
				for (int i = 0; i < a.Length; i++) a.SetValue(Make(e, name + i, parent, depth), i);
				return a;
			}
			if (t == typeof(GameObject)) return LevelEditorScene.Go(name, parent);
			if (t == typeof(Transform)) return LevelEditorScene.Go(name, parent).transform;
			if (t == typeof(Material)) return new Material { name = name };
			if (t == typeof(TextMesh)) return Text(name, parent);
			if (t == typeof(MUI_InputText)) return LevelEditorScene.InputText(name, parent);
			if (t == typeof(WindowItem)) return Item(name, parent);
			// A button always gets its own fields filled, one level deeper.
			if (typeof(UI.Button).IsAssignableFrom(t)) return Fill(Button(t, name, parent), depth + 1);
			if (t == typeof(MUI_ClippedScroll) || t == typeof(MUI_Scroll))
			{
				var scroll = (Component)LevelEditorScene.Go(name, parent).AddComponent(t);
				// A clipped scroll gets a container child, and the lines placed in that container
				// join its radio group.
				if (scroll is MUI_ClippedScroll clipped) clipped.container = LevelEditorScene.Go("Container", scroll.transform);
				if (scroll is MUI_ClippedScroll list) list.container.AddComponent<UI.RadioGroup>(); // the lines' group (LE_LI_List)
				return scroll;
			}
			// Types that cannot be added as components are left null.
			if (!typeof(Component).IsAssignableFrom(t) || t.IsAbstract || t.IsGenericTypeDefinition) return null;
			// Shared parts are looked up under the same root, inactive ones included. If none has
			// been made yet, the field stays null, so creation order matters.
			if (Shared(t))
			{
				Transform root = parent.root;
				foreach (Component part in root.GetComponentsInChildren<Component>(true))
					if (t.IsInstanceOfType(part)) return part;
				return null;
			}
			GameObject go = LevelEditorScene.Go(name, parent);
			// Renderers get a 4-vertex mesh beside them. A MeshFilter field takes that same
			// filter, since a second one cannot be added to the object.
			if (typeof(Renderer).IsAssignableFrom(t) || t == typeof(MeshFilter))
			{
				go.AddComponent<MeshFilter>().sharedMesh = new Mesh { vertices = new Vector3[4] };
				if (t == typeof(MeshFilter)) return go.GetComponent<MeshFilter>();
			}
			Component c = go.AddComponent(t);
			// Game components made at depth 0 or 1 are filled in turn. Those made at depth 2 are
			// left as they are, which ends the recursion.
			return depth < 2 && t.Assembly == typeof(LevelEditor.Project).Assembly ? Fill(c, depth + 1) : c;
		}

		static TextMesh Text(string name, Transform parent)
		{
			TextMesh text = LevelEditorScene.Text(name, parent);
			text.gameObject.AddComponent<MUI_setup_LineBreak>();
			return text;
		}

		// A list line prefab (inactive): texts, icons, click objects, and the clicks on the line itself.
		public static WindowItem Item(string name, Transform parent)
		{
			// Lines are read through textMeshes[0] for the name and textMeshes[1] for the count.
			// The collider takes the clicks, and both click components carry the line's parameter.
			WindowItem item = LevelEditorScene.ListItem(name, parent, 0, 6);
			item.textMeshes = new TextMesh[6];
			for (int i = 0; i < 6; i++) item.textMeshes[i] = Text("Text" + i, item.transform);
			item.meshFilters = new MeshFilter[4];
			item.renderers = new Renderer[4];
			for (int i = 0; i < 4; i++)
			{
				GameObject icon = LevelEditorScene.Go("Icon" + i, item.transform);
				item.meshFilters[i] = icon.AddComponent<MeshFilter>();
				item.meshFilters[i].sharedMesh = new Mesh { vertices = new Vector3[4] };
				item.renderers[i] = icon.AddComponent<MeshRenderer>();
			}
			item.gameObject.AddComponent<BoxCollider>();
			item.gameObject.AddComponent<MUI_click_CallFunction_Int>();
			item.gameObject.AddComponent<MUI_click_CallFunction_String>();
			return item;
		}

		// The editor menu (inactive until the scene wakes): its tab group with a tab per window type (awake before the
		// menu), the main menu, the current-project view and the windows its tabs open (by WindowType order).
		public static LevelEditor.LevelEditorMenu Menu(LevelEditorScene s, params Window[] windows)
		{
			// The tab group is active and self-initialising, so it wakes before the menu, which
			// stays inactive until its fields are set.
			var tabs = LevelEditorScene.Go("Tabs", s.menuUI.transform).AddComponent<UI.RadioGroup>();
			var menu = LevelEditorScene.Go("Menu", s.menuUI.transform, false).AddComponent<LevelEditor.LevelEditorMenu>();
			LevelEditorScene.Set(tabs, "selfInit", true);
			// One radio item per WindowType name, in enum order, matching the order of the windows
			// passed in.
			foreach (string tab in Enum.GetNames(typeof(LevelEditor.LevelEditorMenu.WindowType)))
				Button(typeof(UI.RadioItem), tab, tabs.transform);
			LevelEditorScene.Set(menu, "btnGroup", tabs);
			LevelEditorScene.Set(menu, "mainMenu", LevelEditorScene.Go("MainMenu", s.menuUI.transform));
			LevelEditorScene.Set(menu, "currentProjectView", LevelEditorScene.Go("CurrentProject", s.menuUI.transform));
			LevelEditorScene.Set(menu, "windows", windows);
			menu.gameObject.SetActive(true);
			return menu;
		}

		// The MUI material states of the buttons (normal, disabled, active) as the scene's InteractionUtility holds them.
		public static void MaterialStates(Transform parent)
		{
			var behaviour = ScriptableObject.CreateInstance<UIMaterialInteractionBehaviour>();
			behaviour.groups = new[] { new UI.MaterialGroup { name = "Button", states = new[]
			{
				new UI.MaterialStateGroup { state = UI.InteractionState.Normal, material = new Material { name = "ButtonEnabled" } },
				new UI.MaterialStateGroup { state = UI.InteractionState.Disabled, material = new Material { name = "ButtonDisabled" } },
				new UI.MaterialStateGroup { state = UI.InteractionState.Active, material = new Material { name = "ButtonActive" } },
			} } };
			// The object stays inactive until the behaviour is set, so the utility wakes with its
			// material groups.
			GameObject go = LevelEditorScene.Go("MUI", parent, false);
			LevelEditorScene.Set(go.AddComponent<UI.InteractionUtility>(), "materialBehaviour", behaviour);
			go.SetActive(true);
		}

		// A button with a background and an icon (a 4-vertex mesh, as UI.Button recognises it).
		public static UI.Button Button(Type t, string name, Transform parent)
		{
			GameObject go = LevelEditorScene.Go(name, parent);
			// The background has 8 vertices, so the child's 4-vertex mesh is the only one shaped
			// like an icon.
			go.AddComponent<MeshFilter>().sharedMesh = new Mesh { vertices = new Vector3[8] };
			go.AddComponent<MeshRenderer>().sharedMaterial = new Material { name = "ButtonEnabled" };
			go.AddComponent<BoxCollider>();
			GameObject icon = LevelEditorScene.Go("Icon", go.transform);
			icon.AddComponent<MeshFilter>().sharedMesh = new Mesh { vertices = new Vector3[4] };
			icon.AddComponent<MeshRenderer>().sharedMaterial = new Material { name = "ButtonEnabled" };
			LevelEditorScene.Text("Title", go.transform);
			var button = (UI.Button)go.AddComponent(t);
			// These names match the "Button" material group, which is what the tests check on
			// renderers.
			LevelEditorScene.Set(button, "materialEnabled", new Material { name = "ButtonEnabled" });
			LevelEditorScene.Set(button, "materialDisabled", new Material { name = "ButtonDisabled" });
			return button;
		}
	}
}

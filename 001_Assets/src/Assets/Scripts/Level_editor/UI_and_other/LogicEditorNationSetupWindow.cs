/*
 * A window for choosing which nations exist in the level and what they are called. Build lays out
 * one row per nation index, with an existence checkbox only for nations that can be disabled and a
 * rename button enabled only for existing, renamable nations. Renaming and toggling change Nations
 * and the editor's LogicNationName items at once and mark the session dirty. When the window is
 * disabled, a dirty session saves everything and reruns LogicEditorNationConfig.Setup. Disabling a
 * nation that nodes still use is refused, and a usage panel lets the user jump to those nodes.
 */
using UI;
using UnityEngine;

namespace LevelEditor
{
	internal class LogicEditorNationSetupWindow : Window
	{
		[SerializeField]
		private WindowItem prefab;
		[SerializeField]
		private MUI_ClippedScroll scroll;
		[SerializeField]
		private MUI_InputText input;
		[SerializeField]
		private TextMesh validationLabel;
		/// <summary>
		/// -1 means no nation has been picked for renaming, and ApplyName then does nothing.
		/// </summary>
		private int currentIdx = -1;
		[SerializeField]
		private GameObject wndName;
		/// <summary>
		/// The checkbox state arrives through PrefetchNation before ToggleNation runs, so that call
		/// order is required.
		/// </summary>
		private bool prefetchedBool;
		[SerializeField]
		private GameObject wndNationUsageInfo;
		private eNation lastNation = eNation.num;
		private bool dirty = false;



		public override void Show()
		{
			base.Show();
			dirty = false;
			wndName.SetActive(false);
			wndNationUsageInfo.SetActive(false);
			currentIdx = -1;
			Build();
		}
		private void OnDisable()
		{
			if(dirty)
			{
				if(LogicEditorManager.IsValid())
				{
					LogicEditorManager.SaveAll();
					LogicEditorNationConfig.Setup();
				}
				dirty = false;
			}
		}

		private void Build()
		{
			EmptyHolder(scroll);
			BuildListGrid(
				13,
				1,
				0,
				1.25f,
				GridAlignment.Side,
				scroll,
				prefab.transform,
				prefab,
				null,
				delegate(int idx, Component c)
				{
					WindowItem wItem = c as WindowItem;
					wItem.textMeshes[0].text = LogicEditorNationConfig.names[idx];

					bool exist = Nations.Exist((eNation)idx);
					bool canDisable = Nations.CanDisable((eNation)idx);
					bool canRename = Nations.CanChangeName((eNation)idx);
					// A nation that can't be disabled always shows as active.
					wItem.GetComponent<UI.Button>().Toggle(!canDisable || exist);

					wItem.objects[0].SetActive(canDisable);
					wItem.objects[1].GetComponent<UI.Button>().Toggle(exist && canRename);
					wItem.objects[0].GetComponent<MUI_Checkbox>().Set(exist);
					wItem.objects[0].GetComponent<MUI_click_CallFunction_Int>().param = idx;
					wItem.objects[1].GetComponent<MUI_click_CallFunction_Int>().param = idx;

					if(!canDisable)
					{
						// Without a checkbox, the rename button moves into the checkbox's slot.
						wItem.objects[1].transform.localPosition = wItem.objects[0].transform.localPosition;
					}
				});
		}
		private bool Validate(string name)
		{
			// An unchanged name passes without any length check. A changed name must be 3 to 15
			// characters after trimming, so "Ab" is too short and a 16-character name is too long.
			if(name != LogicEditorNationConfig.names[currentIdx])
			{
				if(string.IsNullOrEmpty(name) || name.Length < 3)
				{
					validationLabel.text = Trl.Get("tNameTooShort");
					validationLabel.gameObject.SetActive(true);
					return false;
				}
				if(string.IsNullOrEmpty(name) || name.Length > 15)
				{
					validationLabel.text = Trl.Get("tNameTooLong");
					validationLabel.gameObject.SetActive(true);
					return false;
				}
			}
			validationLabel.gameObject.SetActive(false);
			return true;
		}



		internal void Select(int idx)
		{
			currentIdx = idx;
			input.text = LogicEditorNationConfig.names[idx];
			wndName.SetActive(true);
		}
		public void ApplyName()
		{
			if(currentIdx == -1)
			{
				return;
			}
			if(!Nations.CanChangeName((eNation)currentIdx))
			{
				return;
			}
			string name = input.text.Trim();
			if(!Validate(name))
			{
				return;
			}
			wndName.SetActive(false);

			LogicEditorNationConfig.SetName((eNation)currentIdx, name);
			LogicNationName nameInfo = LogicEditorManager.GetItem<LogicNationName>(currentIdx);
			if(nameInfo != null)
			{
				nameInfo.nationName = name;
			}

			// Updates the row in place, which relies on the container's child order matching
			// nation indexes.
			scroll.container.transform.GetChild(currentIdx).GetComponent<WindowItem>().textMeshes[0].text = name;
			dirty = true;
		}

		public void PrefetchNation(bool toggle)
		{
			prefetchedBool = toggle;
		}
		public void ToggleNation(int idx)
		{
			if(prefetchedBool)
			{
				LogicEditorNationConfig.RegisterNation((eNation)idx);
			}
			else
			{
				if(LogicEditorNodeNationsLinker.IsUsed((eNation)idx))
				{
					lastNation = (eNation)idx;
					this.wndNationUsageInfo.SetActive(true);
					// Build reads Nations.Exist again, and that value was not changed, so the
					// refused checkbox goes back to checked.
					this.Build();
					return;
				}
				LogicEditorNationConfig.RemoveNation((eNation)idx);
			}
			// The editor item is registered or removed first; the existence flag is then set to
			// match.
			Nations.SetExist((eNation)idx, prefetchedBool);
			Build();
			dirty = true;
		}
		public void SelectNation()
		{
			LevelEditorManager.SwitchUI(LevelEditorManager.UI.Logic);
			// Marks the nodes that blocked the last refused disable.
			LogicEditorNodeNationsLinker.MarkNodes(lastNation);
		}
	}
}

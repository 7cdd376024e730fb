/*
 * A picker window for adding a new action or condition node by browsing the NodeTypeListitem
 * trees. Awake builds the nested button lists of both trees once, giving each branch its own
 * holder with a RadioGroup. Show picks the tree for the requested type and opens its root list.
 * Clicking an entry calls SelectItem with a path string: a branch opens its child list, and a leaf
 * shows its description and enables Add. Add hides the window, gets a node from the manager and
 * fills it as an action, or as a condition with default settings.
 */
using System;
using UI;
using UnityEngine;

namespace LevelEditor
{
	internal class LogicEditorNewNodeWindow : LevelEditorInspector
	{
		[SerializeField]
		private LogicEditorManager manager;
		[SerializeField]
		private TextMesh titleTm;

		[SerializeField]
		private WindowItem itemPrefab;
		[SerializeField]
		private GameObject backField;
		[SerializeField]
		private TextMesh backFieldTitle;
		[SerializeField]
		private TextMesh descTm;
		[SerializeField]
		private MUI_ClippedScroll scroll;
		[SerializeField]
		private MUI_ClippedScroll dummyInnerScroll;
		TreeView tree;
		TreeViewItem activeItem;
		TreeViewItem selectedItem;
		[SerializeField]
		private Button btnAdd;
		/// <summary>
		/// Stored as an int; Add treats 0 as an action and any other value as a condition.
		/// </summary>
		int nodeType;
		MUI_setup_LineBreak descLineBreaker;

		/// <summary>
		/// Root lists use the scroll's own geometry. Nested lists take the position and size of the
		/// dummy inner scroll, leaving room for the back field.
		/// </summary>
		Vector3 defaultScrollPos;
		Vector3 innerScrollPos;
		Vector2 defaultScrollSize;
		Vector2 innerScrolSize;

		protected override void Awake()
		{
			base.Awake();
			defaultScrollPos = scroll.transform.localPosition;
			defaultScrollSize = scroll.scrollSize;
			innerScrollPos = dummyInnerScroll.transform.localPosition;
			innerScrolSize = dummyInnerScroll.scrollSize;
			tree = NodeTypeListitem.ActionTree;
			BuildList(this.tree.root, string.Empty);
			tree = NodeTypeListitem.ConditonTree;
			BuildList(this.tree.root, string.Empty);
			// The tree field is only set temporarily during building; it takes its real value when
			// Show runs.
			tree = null;
			descLineBreaker = this.descTm.GetComponent<MUI_setup_LineBreak>();
		}
		public void ShowAction()
		{
			Show(Node.Type.Action);
		}
		public void ShowCondition()
		{
			Show(Node.Type.Condition);
		}

		public void Show(Node.Type nodeType)
		{
			base.Show();
			this.nodeType = (int)nodeType;
			if(nodeType == Node.Type.Action)
			{
				tree = NodeTypeListitem.ActionTree;
			}
			else
			{
				tree = NodeTypeListitem.ConditonTree;
			}
			titleTm.text = Trl.Get(nodeType == 0 ? "tAddActionNode" : "tAddConditionNode");
			tree.root.holder.gameObject.GetComponent<RadioGroup>().RemoveSelection();
			SetActiveItem(this.tree.root);
		}
		private void BuildList(TreeViewItem navItem, string idxParam)
		{
			RadioGroup radioGroup;
			// On the first build a holder and RadioGroup are created; a rebuild empties the holder
			// and reuses its RadioGroup.
			if(navItem.holder == null)
			{
				CreateHolder(ref navItem.holder, this.scroll.container.transform);
				radioGroup = navItem.holder.gameObject.AddComponent<RadioGroup>();
			}
			else
			{
				EmptyHolder(navItem.holder);
				radioGroup = navItem.holder.gameObject.GetComponent<RadioGroup>();
			}

			BuildListGrid(
				navItem.items.Length,
				1,
				0f,
				1.25f,
				GridAlignment.Side,
				navItem.holder,
				this.itemPrefab.transform,
				this.itemPrefab,
				null,
				delegate(int idx, Component component)
				{
					TreeViewItem item = navItem.items[idx];
					WindowItem itemPrefab = (WindowItem)component;
					itemPrefab.textMeshes[0].text = Trl.Get(item.name);
					itemPrefab.textMeshes[0].GetComponent<MUI_setup_TextArea>().Calculate();

					TreeViewItem tmpItem = item;
					// Uses the same icon rule as LogicEditorNode.UpdateIcon, so the list entry and
					// the placed node show the same icon pair.
					System.Enum icon1, icon2 = tmpItem.icon2;
					if(icon2 != null)
					{
						icon1 = tmpItem.icon;
					}
					else
					{
						icon2 = tmpItem.icon;
						while(tmpItem.parent != null && !string.IsNullOrEmpty(tmpItem.parent.name))
						{
							tmpItem = tmpItem.parent;
						}
						icon1 = tmpItem.icon;
					}
					if(icon1 == null && icon2 != null)
					{
						icon1 = icon2;
						icon2 = null;
					}
					DisplayItemIcon(itemPrefab, icon1, icon2);

					MUI_click_CallFunction_String itemComponent = itemPrefab.GetComponent<MUI_click_CallFunction_String>();
					// The path joins indexes level by level with "|": root entry 1 gives "1", and
					// its child 2 gives "1|2".
					itemComponent.param = idxParam + idx.ToString();
					if(item.items != null)
					{
						itemPrefab.objects[0].SetActive(true);
						// Recursion builds every sub-level up front, each in its own hidden
						// holder.
						this.BuildList(item, itemComponent.param + "|");
					}
				},
				0,
				1);
			radioGroup.Init();
		}
		private void DisplayItemIcon(WindowItem item, Enum iconL, Enum iconS)
		{
			if(iconL != null)
			{
				Material mtlbg;
				item.meshFilters[0].sharedMesh = IconAtlas.GetMesh(iconL, out mtlbg);
				item.meshFilters[0].GetComponent<Renderer>().sharedMaterial = mtlbg;
				item.meshFilters[0].gameObject.SetActive(true);
				if(item.meshFilters.Length > 1)
				{
					if(iconS != null && iconL != iconS)
					{
						item.meshFilters[1].sharedMesh = IconAtlas.GetMesh(iconS, out mtlbg);
						item.meshFilters[1].GetComponent<Renderer>().sharedMaterial = mtlbg;
						item.meshFilters[1].gameObject.SetActive(true);
					}
					else
						item.meshFilters[1].gameObject.SetActive(false);
				}
			}
			else
			{
				item.meshFilters[0].gameObject.SetActive(false);
				if(item.meshFilters.Length > 1)
				{
					item.meshFilters[1].gameObject.SetActive(false);
				}
			}
		}

		private void SetActiveItem(TreeViewItem item)
		{
			// Changing level drops any leaf selection, so Add stays disabled until a new leaf is
			// picked.
			selectedItem = null;
			descTm.text = string.Empty;
			btnAdd.Toggle(false);

			backField.SetActive(item != tree.root);

			// Any item with a parent uses the inner scroll geometry; the root uses the default
			// one.
			if(item != null && item.parent != null)
			{
				backFieldTitle.text = Trl.Get(item.name);
				scroll.transform.localPosition = innerScrollPos;
				scroll.SetSize(innerScrolSize);
			}
			else
			{
				scroll.transform.localPosition = defaultScrollPos;
				scroll.SetSize(defaultScrollSize);
			}

			if(activeItem != null)
			{
				// The previous list loses its selection and is hidden, so only one level is
				// visible at a time.
				activeItem.holder.gameObject.GetComponent<RadioGroup>().RemoveSelection();
				activeItem.holder.gameObject.SetActive(false);
			}
			activeItem = item;
			if(item == null)
			{
				scroll.ContentsChanged();
				return;
			}
			activeItem.holder.gameObject.SetActive(true);
			scroll.ContentsChanged();
		}
		private void ShowItemDescription(TreeViewItem item)
		{
			selectedItem = item;
			descTm.text = Trl.Get(item.name + "_D");
			descLineBreaker.BreakNowText();
			MUI_ClippedScroll clippedScroll = descTm.GetComponentInParent<MUI_ClippedScroll>();
			if(clippedScroll != null)
			{
				clippedScroll.ContentsChanged();
			}
			btnAdd.Toggle(true);
		}



		internal void SelectItem(string param)
		{
			TreeViewItem item = tree.GetItem(param);
			if(item.items != null)
			{
				SetActiveItem(item);
			}
			else
			{
				ShowItemDescription(item);
			}
		}
		internal void Back()
		{
			SetActiveItem(activeItem.parent);
		}



		internal void Add()
		{
			// Nothing happens until a leaf has been chosen through ShowItemDescription.
			if(selectedItem == null)
			{
				return;
			}
			Hide();
			LogicEditorNode node = manager.AddNode(nodeType);
			if(nodeType == 0)
			{
				AddAction(node);
				return;
			}
			AddCondition(node);
		}
		private void AddAction(LogicEditorNode node)
		{
			// The leaf's item value is used as the action's Type for the manager to build.
			manager.CreateActionNode(node, (Type)selectedItem.item);
		}
		private void AddCondition(LogicEditorNode node)
		{
			// The condition is attached and given its defaults before the icon and title are
			// refreshed, because both read it; the change is reported last.
			LogicCondition condition = new LogicCondition(node);
			condition.condition = (LogicCondition.eCondition)selectedItem.item;
			((ConditionNode)node.node).condition = condition;
			DefaultConditionSettings.Apply(condition);
			node.UpdateIcon();
			node.UpdateTitle();
			LogicEditorManager.AlterChange();
		}
	}
}

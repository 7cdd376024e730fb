/*
 * A placed node in the logic editor graph: a scene object that wraps an action or condition Node
 * and can be moved, selected, hidden and revived. Its icon and one- or two-line title come from
 * the wrapped logic. UpdateIcon prefers icons supplied by the action, else walks the node-type
 * tree. UpdateTitle prefers a display name supplied by the action, else tries fixed condition
 * formats, then comparer formats, then the names of objects the node refers to. Dispose hides the
 * node and clears alive without destroying it, and SetAlive shows it again.
 */
using System;
using System.Collections.Generic;
using UI;
using Unity.Mathematics;
using UnityEngine;

namespace LevelEditor
{
	public class LogicEditorNode : MonoBehaviour, IMovable, ISelectable, ILogicIdentifiable, ILogicNodeIdentifying
	{
		public enum Type
		{
			Action,
			Condition,
			Group,
			Note,
			Num,
		}
		public delegate void PositionChanged(LogicEditorNode node, float3 position);


		public int id;
		public Node node;
		public LogicEditorNode.Type type;
		public MeshRenderer renderer;
		public MeshFilter icon;
		public MeshFilter smallIcon;
		public Renderer iconRenderer;
		public Renderer smallIconRenderer;
		public GameObject errorIcon;
		public NodeGroup nodeGroup;

		[SerializeField]
		protected TextMesh upperTitle;
		[SerializeField]
		protected TextMesh lowerTitle;
		[SerializeField]
		protected MUI_setup_TextArea_nomono upperArea;
		[SerializeField]
		protected MUI_setup_TextArea_nomono lowerArea;

		[SerializeField]
		private Renderer[] renderers;
		[SerializeField]
		private Collider nodeCollider;
		public bool alive = false;

		/// <summary>
		/// Static and shared by all nodes; every OnMove call raises it with the new local position.
		/// </summary>
		public static PositionChanged nodeMoved;

		public bool IsVisible { get; private set; }

		/// <summary>
		/// A frame countdown: DelayedUpdateIcon sets it to 2, so UpdateIcon runs on the second
		/// Update after that call.
		/// </summary>
		private int delayedUpdateIcon;

		public string Name
		{
			get => LogicEditorNodeHelper.GetNodeTitle(this);
			// The name is derived from the node-type tree, so setting it always throws.
			set => throw new InvalidOperationException();
		}
		public string PID => string.Empty;

		public string Identifying
		{
			get => GetID();
			set => SetID(value);
		}
		/// <summary>
		/// Any node whose type is not Action is cast as a ConditionNode.
		/// </summary>
		public ILogicEntity LogicRef
		{
			get
			{
				if(node == null)
				{
					return null;
				}
				if(node.type == Node.Type.Action)
				{
					return ((ActionNode)node).action;
				}
				return ((ConditionNode)node).condition;
			}
		}

		private void Update()
		{
			if(delayedUpdateIcon > 0)
			{
				delayedUpdateIcon--;
				if(delayedUpdateIcon == 0)
				{
					UpdateIcon();
				}
			}
		}

		public string GetID()
		{
			return id.ToString();
		}
		public void SetID(string id)
		{
			// Non-numeric text makes int.Parse throw.
			this.id = int.Parse(id);
		}
		public void Removed()
		{
		}


		public virtual void Dispose()
		{
			// The guard makes repeated Dispose calls do nothing; the node leaves its group before
			// it is hidden.
			if(!alive)
			{
				return;
			}
			if(nodeGroup != null)
			{
				nodeGroup.Remove(this);
			}
			ToggleVisibility(false);
			alive = false;
		}
		public void SetAlive()
		{
			alive = true;
			ToggleVisibility(true);
		}
		public void ToggleVisibility(bool toggle)
		{
			IsVisible = toggle;
			// The collider is switched off too, so a hidden node can't be clicked or hit.
			nodeCollider.enabled = toggle;
			for(int a = 0; a < renderers.Length; a++)
			{
				renderers[a].enabled = toggle;
			}
		}
		public virtual void OnLeave()
		{
			// On drop, the position snaps to a step-1 grid. The popup that OnWillMove opened is
			// closed here, and also on the first OnMove.
			transform.localPosition = SnapToGrid.Snap(transform.localPosition, 1);
			LogicEditorManager.UpdateNodePopup(null);
		}
		public virtual void OnMove(float3 position)
		{
			transform.localPosition = position;
			nodeMoved?.Invoke(this, position);
			LogicEditorManager.UpdateNodePopup(null);
		}
		public virtual void OnSelect()
		{
		}

		public virtual void OnWillMove()
		{
			LogicEditorManager.UpdateNodePopup(this);
		}

		public void DelayedUpdateIcon()
		{
			delayedUpdateIcon = 2;
		}
		public virtual void UpdateIcon()
		{
			// Any validation message counts as an error and turns on the error marker.
			bool hasError = LogicManager.ValidateData(this).Length > 0;

			if(LogicRef != null && LogicRef is ILogicNodeDisplayIcon displayIcon)
			{
				UpdateIcon(displayIcon.LargeIcon, displayIcon.SmallIcon, hasError);
				return;
			}
			TreeViewItem item = NodeTypeListitem.GetItem(node);
			if(item == null)
			{
				Debug.LogError("Nie znaleziono ikonki dla noda " + name, gameObject);
				return;
			}
			// If the tree item has icon2, it pairs with item.icon. Otherwise the item's own icon
			// becomes the small one, and the large one comes from its topmost ancestor with a
			// non-empty name. For example, a leaf without icon2 under a named category shows the
			// category icon large and its own icon small. If no large icon was found, the small
			// icon is promoted into its place.
			Enum icon1, icon2 = item.icon2;
			if(icon2 != null)
			{
				icon1 = item.icon;
			}
			else
			{
				icon2 = item.icon;
				while(item.parent != null && !string.IsNullOrEmpty(item.parent.name))
				{
					item = item.parent;
				}
				icon1 = item.icon;
			}
			if(icon1 == null && icon2 != null)
			{
				icon1 = icon2;
				icon2 = null;
			}
			UpdateIcon(icon1, icon2, hasError);
		}
		private void UpdateIcon(Enum iconL, Enum iconS, bool error)
		{
			// The small icon is only ever shown alongside a large one; with no large icon, both
			// are hidden.
			if(iconL != null)
			{
				icon.gameObject.SetActive(true);
				Material mtlbg;
				icon.sharedMesh = IconAtlas.GetMesh(iconL, out mtlbg);
				iconRenderer.sharedMaterial = mtlbg;
				if(iconS != null && iconL != iconS)
				{
					smallIcon.sharedMesh = IconAtlas.GetMesh(iconS, out mtlbg);
					smallIconRenderer.sharedMaterial = mtlbg;
					smallIcon.gameObject.SetActive(true);
				}
				else
					smallIcon.gameObject.SetActive(false);
			}
			else
			{
				smallIcon.gameObject.SetActive(false);
				icon.gameObject.SetActive(false);
			}

			if(errorIcon != null)
			{
				errorIcon.SetActive(error);
			}
		}

		public virtual void UpdateTitle()
		{
			int len;
			string[] names;

			// An action that provides its own display name skips PostSpecialNames entirely.
			if((node as ActionNode)?.action is ILogicNodeDisplayName displayName)
			{
				names = displayName.DisplayName;
				len = names.Length;
			}
			else
			{
				len = GetNames(out names);
				if(len != 0)
				{
					PostSpecialNames(ref len, ref names);
				}
			}

			if(len == 0)
			{
				upperTitle.gameObject.SetActive(false);
				lowerTitle.gameObject.SetActive(false);
			}
			else
			{
				ShowGivenNames(len, ref names);
			}
		}

		/// <summary>
		/// Shorter strings are returned unchanged. Otherwise the first max characters are kept,
		/// trimmed, and given "…". For example, "Destroy all ships" (17) becomes "Destroy all
		/// ship…".
		/// </summary>
		protected string TrimLongString(string str, int max = 16)
		{
			if(str.Length < max)
			{
				return str;
			}
			return str.Substring(0, max).Trim() + "…";
		}

		/// <summary>
		/// Only names[0] and names[1] are ever shown; Calculate re-lays out each text area after
		/// its text changes.
		/// </summary>
		private void ShowGivenNames(int len, ref string[] names)
		{
			if(len > 1)
			{
				lowerTitle.gameObject.SetActive(true);
				upperTitle.gameObject.SetActive(true);
				upperTitle.text = TrimLongString(names[0]);
				lowerTitle.text = TrimLongString(names[1]);
				upperArea.Calculate();
				lowerArea.Calculate();
			}
			else
			{
				lowerTitle.gameObject.SetActive(false);
				upperTitle.gameObject.SetActive(true);
				upperTitle.text = TrimLongString(names[0]);
				upperArea.Calculate();
			}
		}
		/// <summary>
		/// For an action that refers to exactly two identifiables, where the second is missing or
		/// has a numeric ID, the second line is replaced with the action's second identifying
		/// entry.
		/// </summary>
		private void PostSpecialNames(ref int len, ref string[] names)
		{
			if(node.type == Node.Type.Action)
			{
				LogicAction A = (node as ActionNode).action;
				ILogicIdentifiable[] ids = LogicHelper.GetIdentifiable(node);

				if(ids.Length == 2)
				{
					if(ids[1] == null || int.TryParse(ids[1].GetID(), out _))
					{
						len = 2;
						names = new[] { names[0], LogicHelper.GetIdentifyingArrayItem(A as ILogicNodeIdentifying, 1) };
					}
				}
			}
		}
		private int GetNames(out string[] names)
		{
			if(PreSpecialNames(out string str1))
			{
				names = new[] { str1 };
				return 1;
			}
			if(PreComparerNames(out str1, out string str2))
			{
				names = new[] { str1, str2 };
				return 2;
			}
			return GetNamesFromIdentifiable(out names);
		}
		private int GetNamesFromIdentifiable(out string[] names)
		{
			ILogicIdentifiable[] identifiables = LogicHelper.GetIdentifiable(node);

			int names_len = 0;
			if(identifiables != null)
			{
				names_len = identifiables.Length;
			}
			for(int a = 0; a < names_len; a++)
			{
				// Editor nodes among the referenced objects are treated as missing, so they never
				// supply a title.
				if(identifiables[a] is LogicEditorNode)
				{
					identifiables[a] = null;
				}
			}
			// Only the first two entries are checked. A missing or unnamed first entry hides all
			// names; a missing second one leaves just the first.
			if(names_len > 1)
			{
				if(identifiables[0] == null || string.IsNullOrEmpty(identifiables[0].Name))
				{
					names_len = 0;
				}
				else if(identifiables[1] == null || string.IsNullOrEmpty(identifiables[1].Name))
				{
					names_len = 1;
				}
			}
			else if(names_len == 1)
			{
				if(identifiables[0] == null || string.IsNullOrEmpty(identifiables[0].Name))
				{
					names_len = 0;
				}
			}
			if(names_len == 0)
			{
				names = null;
				return 0;
			}
			names = new string[names_len];
			for(int a = 0; a < names_len; a++)
			{
				names[a] = identifiables[a].Name;
			}
			return names_len;
		}
		/// <summary>
		/// Time and score conditions, and timeDelay, show their raw id. Gold and ship-count
		/// conditions prefix the comparer character: for example, comparer "&gt;" with id "100"
		/// gives "&gt;100". An action whose Identifying parses as an integer shows that number.
		/// </summary>
		private bool PreSpecialNames(out string str)
		{
			if(node.type == Node.Type.Condition)
			{
				LogicCondition condition = (node as ConditionNode).condition;
				switch(condition.condition)
				{
					case LogicCondition.eCondition.timeOver:
					case LogicCondition.eCondition.scoreOver:
					case LogicCondition.eCondition.timeDelay:
					str = condition.id;
					return true;

					case LogicCondition.eCondition.gold:
					case LogicCondition.eCondition.playerShipCount:
					str = condition.GetComparerChar() + condition.id;
					return true;
				}
			}

			if(((node as ActionNode)?.action is ILogicNodeIdentifying identifying) && int.TryParse(identifying.Identifying, out _))
			{
				str = identifying.Identifying;
				return true;
			}
			str = null;
			return false;
		}
		/// <summary>
		/// Builds two lines: the upper one is the target's name, or empty when the target is unset
		/// or not found. The lower one is the comparer plus a value, for example "&lt;50", or a
		/// ship name for fleetHasShip.
		/// </summary>
		private bool PreComparerNames(out string str1, out string str2)
		{
			if(node.type == Node.Type.Condition)
			{
				LogicCondition condition = (node as ConditionNode).condition;
				switch(condition.condition)
				{
					case LogicCondition.eCondition.reputation:
					{
						condition.GetData(out eNation a, out int b,false);
						// eNation.num produces an empty upper line instead of a nation name.
						if(a == eNation.num)
						{
							str1 = string.Empty;
						}
						else
						{
							str1 = Nations.GetName(a);
						}
						str2 = string.Format("{0}{1}", condition.GetComparerChar(), b);
						return true;
					}
					case LogicCondition.eCondition.fleetHasShip:
					{
						condition.GetData(out string a, out eShip b,false);
						var fleet = LogicEditorManager.GetItem<A_CreateFleet>(a);
						if(fleet == null)
						{
							str1 = string.Empty;
						}
						else
						{
							str1 = fleet.Name;
						}
						str2 = ShipsManager.GetShipName(b);
						return true;
					}
					case LogicCondition.eCondition.jumpgateProgress:
					case LogicCondition.eCondition.jumpgateConstructionParts:
					{
						condition.GetData(out string a, out int b,false);
						var jumpgate = LogicEditorManager.GetItem<A_CreateJumpgate>(a);
						if(jumpgate == null)
						{
							str1 = string.Empty;
						}
						else
						{
							str1 = jumpgate.Name;
						}
						str2 = string.Format("{0}{1}", condition.GetComparerChar(), b);
						return true;
					}
					case LogicCondition.eCondition.playerCargo:
					{
						condition.GetData(out eWare a, out int b,false);
						if(a == eWare.num)
						{
							str1 = string.Empty;
						}
						else
						{
							str1 = Ware.GetWareName(a);
						}
						str2 = string.Format("{0}{1}", condition.GetComparerChar(), b);
						return true;
					}
				}
			}
			str1 = null;
			str2 = null;
			return false;
		}

		public override string ToString()
		{
			return id.ToString() + " " + name;
		}
	}
}

/*
 * Static helpers for logic action and condition types. They map a type to an ID prefix or a
 * display name, and they read and write the colon-separated identifying strings that link a node
 * to the items it refers to. GetIdentifiable turns a node's action or condition into the
 * referenced items through LogicEditorManager. The finalization helpers sort out which types hold
 * back or clear finalization. IsValidName screens user-entered names.
 */
using System;
using UnityEngine;

namespace LevelEditor
{
	public static class LogicHelper
	{
		/// <summary>
		/// Returns the prefix carried in the IDs of items a type creates, or an empty string for
		/// types with none; fleet and jumpgate creation share the F prefix.
		/// </summary>
		public static string GetPID(Type type)
		{
			if ( type == typeof(A_CreateFleet) || type == typeof(LogicActionCreateFleetAtFleet) || type == typeof(A_CreateJumpgate) )
				return "F";
			if ( type == typeof(A_Create_Space_Station) )
				return "SS";
			if ( type == typeof(A_Create_Ground_Station) )
				return "GS";
			if ( type == typeof(A_QuestLog_Add) )
				return "Q";
			if ( type == typeof(LogicNationName) || type == typeof(A_Set_Nation_Name) )
				return "Nation";
			if ( type == typeof(A_BeginChapter) )
				return "CH";

			return string.Empty;
		}

		public static string GetUnitName(Type type)
		{
			if ( type == typeof(A_CreateFleet) )
				return Trl.Get("tFleet");
			if (type == typeof(A_Create_Space_Station))
				return Trl.Get("tSpaceStation");
			if (type == typeof(A_Create_Ground_Station))
				return Trl.Get("tGroundStation");
			if (type == typeof(A_CreateJumpgate))
				return Trl.Get("tJumpgate");

			return String.Empty;
		}

		/// <summary>
		/// Strips the PID prefix from the ID and parses the rest, so ID F12 with PID F gives 12.
		/// int.Parse throws if the remainder is not a plain integer.
		/// </summary>
		public static int PIDToInt(ILogicIdentifiable identifiable)
		{
			return int.Parse(identifiable.GetID().Substring(identifiable.PID.Length));
		}

		public static string GetIdentifyingArrayItem(ILogicNodeIdentifying identifying, int idx = 0)
		{
			string identifyingString = identifying.Identifying;
			if ( string.IsNullOrEmpty(identifyingString) ) return string.Empty;

			// A string without a colon holds a single item, so only index 0 returns it. With a
			// colon, as in F1:SS2, index 1 returns SS2.
			if ( identifyingString.IndexOf(':') == -1 )
			{
				if ( idx > 0 ) return string.Empty;
				return identifyingString;
			}
			return identifyingString.Split(':')[idx];
		}

		public static string GetIndexedIdentifiable(ILogicNodeIdentifying identifying, int idx = 0)
		{
			string identifyingString = identifying.Identifying;
			if ( string.IsNullOrEmpty(identifyingString) ) return string.Empty;

			// Splits the same way as GetIdentifyingArrayItem, except that a later index on a
			// single-item string returns null instead of an empty string.
			if ( identifyingString.IndexOf(':') == -1 )
			{
				if ( idx > 0 ) return null;
				return identifyingString;
			}
			return identifyingString.Split(':')[idx];
		}

		public static void SetIndexedIdentifiable(ILogicNodeIdentifying identifying, int idx, string val)
		{
			string identifyingString = identifying.Identifying;

			// Index 0 on a single-item string replaces the whole string. Otherwise the split grows
			// as needed: Identifying F1 with idx 2 and val Q3 gives three slots, the unset middle
			// slot joins as nothing, and the result is F1::Q3.
			if ( idx != 0 || identifyingString.IndexOf(':') != -1 )
			{
				string[] split = identifyingString.Split(':');
				if ( idx >= split.Length ) Array.Resize(ref split, idx + 1);
				split[idx] = val;
				val = "";

				for ( int i = 0; i < split.Length; ++i )
				{
					val += split[i] + ":";
				}

				identifying.Identifying = val.Substring(0, val.Length - 1); // strip last :
			}
			else
			{
				identifying.Identifying = val;
			}
		}

		public static ILogicNodeIdentifying GetIdentifying(LogicEditorNode node)
		{
			// The action is cast with as, so an action that does not implement
			// ILogicNodeIdentifying yields null.
			if ( node.node.type == Node.Type.Action ) return ((ActionNode)node.node).action as ILogicNodeIdentifying;

			return ((ConditionNode)node.node).condition;
		}

		public static bool IsSelfIdentifiable(Node node, LogicAction action)
		{
			return node.type == Node.Type.Action && ((ActionNode)node).action.GetType() == action.GetType();
		}

		public static ILogicIdentifiable[] GetIdentifiable(Node node)
		{
			if ( node.type == Node.Type.Action )
			{
				return GetIdentifiable(((ActionNode)node).action);
			}

			return GetIdentifiable(((ConditionNode)node).condition);
		}

		static ILogicIdentifiable[] GetIdentifiable(LogicAction action)
		{
			if ( action == null ) return null;

			// An action that is itself identifiable returns only itself, and no identifying string
			// is read.
			ILogicIdentifiable identifiable = action as ILogicIdentifiable;

			if ( identifiable != null )
			{
				return new ILogicIdentifiable[] { identifiable };
			}

			ILogicNodeIdentifying identifimpl = action as ILogicNodeIdentifying;

			if ( identifimpl != null )
			{
				if ( string.IsNullOrEmpty(identifimpl.Identifying) ) return null;

				// A colon means several references, which GetItems resolves together; otherwise a
				// single GetItem lookup is made.
				if (identifimpl.Identifying.Contains(":"))
				{
					return LogicEditorManager.GetItems(identifimpl);
				}

				return new ILogicIdentifiable[] { LogicEditorManager.GetItem(identifimpl) };
			}

			return null;
		}

		static ILogicIdentifiable[] GetIdentifiable(LogicCondition condition)
		{
			if ( condition == null ) return null;

			return new ILogicIdentifiable[] { LogicEditorManager.GetItem(condition) };
		}

		public static bool IsSuppressingFinalization(Node node, NodeFinalizationType finalizationType = NodeFinalizationType.All)
		{
			if ( finalizationType == NodeFinalizationType.None ) return false;

			// finalizationType is a flag set, and each node kind is checked only when its bit is
			// present.
			if ( node.type == Node.Type.Action && (finalizationType & NodeFinalizationType.Action) != 0 ) return IsSuppressingFinalization(((ActionNode)node).action);
			if ( node.type == Node.Type.Condition && (finalizationType & NodeFinalizationType.Condition) != 0 ) return IsSuppressingFinalization(((ConditionNode)node).condition);

			return false;
		}

		static bool IsSuppressingFinalization(LogicCondition condition)
		{
			if ( condition == null ) return false;

			if ( condition.condition == LogicCondition.eCondition.T_IsGamePaused ) return true; // no mgr.Update called

			return false;
		}

		static bool IsSuppressingFinalization(LogicAction action)
		{
			if ( action == null ) return false;

			Type type = action.GetType();

			if ( type == typeof(A_QuestLog_Remove) || type == typeof(A_DestroyFleet) || type == typeof(A_EndChapter) )
			{
				return true;
			}

			return false;
		}

		public static bool IsTypeFinalizer(Type type)
		{
			if ( type == typeof(A_QuestLog_ClearAll) )
			{
				return true;
			}

			return false;
		}

		public static bool IsSameTypeFinalizer(Type finalizerType, Type type)
		{
			// Only the pair of ClearAll as finalizer and Add as type counts as a same-type
			// finalizer.
			if ( finalizerType == typeof(A_QuestLog_ClearAll) && type == typeof(A_QuestLog_Add) )
			{
				return true;
			}

			return false;
		}

		public static bool IsValidName(string name)
		{
			return IsValidName(name, @"!@`~$%^&*=+,.;:'""?><{}/\|" );
		}

		/// <summary>
		/// A name is rejected if any character is below 32 or equals any listed character; an empty
		/// name passes.
		/// </summary>
		static bool IsValidName(string name, string invalidChars)
		{
			for ( int i = 0; i < invalidChars.Length; i++ )
			{
				for ( int j = 0; j < name.Length; j++ )
				{
					if ( name[j] < 32 ) // Control char
					{
						return false;
					}

					if ( name[j] == invalidChars[i] )
					{
						return false;
					}
				}
			}

			return true;
		}
	}
}

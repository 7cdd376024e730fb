/*
 * Generic action holding child actions of type T under one shop identifier. Executing runs each
 * child in list order. The saved form is the shop ID followed by each child's saved string, joined
 * by '|'.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
namespace LevelEditor
{
	/// <summary>
	/// Add group of ships/wares to shop
	/// </summary>
	[Serializable]
	public class AddGroupShop<T> : LogicAction, ILogicNodeIdentifying, ILogicNodeSerializable, IAddGroupShop, ILogicClonable<T>, ILogicClonable where T : LogicAction, ILogicNodeIdentifying, ILogicNodeSerializable
	{
		public readonly List<T>	items = new List<T>();
		public string 		shopID;

		public string Identifying
		{
			get => shopID;
			set => shopID = value;
		}

		public IList Items => items;

		public override string ValidateData()
		{
			return "";
		}

		public override void LogicAction_Execute()
		{
			for (int i = 0; i < items.Count; i++)
			{
				items[i].LogicAction_Execute();
			}
		}

		public string Save()
		{
			string createCommand = shopID;
			for (var idx = 0; idx < items.Count; idx++)
			{
				// shopID "s" with children saving "a" and "b" gives "s|a|b".
				createCommand += "|" + items[idx].Save();
			}
			return createCommand;
		}

		public void Load(string save)
		{
			if (string.IsNullOrEmpty(save))
			{
				return;
			}
			if (!save.Contains("|"))
			{
				// Legacy support
				shopID = save;
				return;
			}
			string[] substrings = save.Split('|');
			shopID = substrings[0];
			for (var idx = 1; idx < substrings.Length; idx++)
			{
				// Loaded children are appended to the existing list, and each takes the group's
				// shopID.
				T item = LogicAction.Create<T>(Node);
				item.Load(substrings[idx]);
				item.Identifying = shopID;
				items.Add(item);
			}
		}

		public void CloneFrom(ILogicEntity obj)
		{
		}

		public void CloneFrom(T obj)
		{
		}
	}
}

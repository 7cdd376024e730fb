/*
 * Keeps a registry, for one identifiable type, keyed by IDs made of a type prefix plus a running
 * number. Add hands out a fresh number and sets it on the object. Register keeps the object's own
 * ID and moves the counter past it so later IDs don't collide. Clear empties the registry and
 * restarts numbering at startId.
 */
using System.Collections.Generic;
using System.Linq;
using Unity.Mathematics;

namespace LevelEditor
{
	public interface IIdentifiableItem
	{
		List<ILogicIdentifiable> GetItems();
		ILogicIdentifiable this[string id] { get; }
		string Increment();
		void Clear();
		void Add(ILogicIdentifiable obj);
		void Remove(ILogicIdentifiable obj);
		bool HasAnyItem();
		void Register(ILogicIdentifiable identifiable);
		bool TryGetItem(string id, out ILogicIdentifiable identifiable);
		void SetMax(string id);
	}

	public class IdentifiableItem<T> : IIdentifiableItem where T : ILogicIdentifiable
	{
		private readonly Dictionary<string, T> items = new Dictionary<string, T>();
		/// <summary>
		/// nextId is the next number to hand out. It only goes up until Clear resets it.
		/// </summary>
		private int nextId;
		private readonly int startId;

		public IdentifiableItem(int startId)
		{
			this.startId = startId;
			this.nextId = startId;
		}

		ILogicIdentifiable IIdentifiableItem.this[string id] => items.TryGetValue(id, out T item) ? item : default;

		public T this[string id] => items.TryGetValue(id, out T item) ? item : default;

		public string Increment()
		{
			// This consumes a number without storing anything. If the prefix is "Nation" and
			// nextId is 3, it returns "Nation3" and nextId becomes 4.
			return LogicHelper.GetPID(typeof(T)) + nextId++.ToString();
		}

		public void Clear()
		{
			nextId = startId;
			items.Clear();
		}

		public List<T> GetItems()
		{
			return new List<T>(items.Values);
		}

		List<ILogicIdentifiable> IIdentifiableItem.GetItems()
		{
			return new List<ILogicIdentifiable>(items.Values.Cast<ILogicIdentifiable>());
		}

		public void Add(ILogicIdentifiable obj)
		{
			string id = obj.PID + nextId.ToString();
			obj.SetID(id);
			// Dictionary.Add throws if the built ID is already present.
			items.Add(id, (T)obj);
			nextId++;
		}

		public void Remove(ILogicIdentifiable obj)
		{
			Remove(obj.GetID());
		}

		public void Remove(string id)
		{
			// Unknown IDs are ignored. Removed is called only after the entry is gone.
			if (items.ContainsKey(id))
			{
				T item = items[id];
				items.Remove(id);
				item.Removed();
			}
		}

		public bool HasAnyItem()
		{
			return items.Count > 0;
		}

		public void Register(ILogicIdentifiable identifiable)
		{
			string id = identifiable.GetID();
			SetMax(id);
			// Unlike Add, Register keeps the existing ID. A duplicate ID throws here.
			items.Add(id, (T)identifiable);
		}

		public bool Contains(string id)
		{
			return items.ContainsKey(id);
		}

		public bool TryGetItem(string id, out ILogicIdentifiable identifiable)
		{
			bool value = items.TryGetValue(id, out T obj);
			identifiable = obj;
			return value;
		}

		public void SetMax(string id)
		{
			// The prefix length is removed and the rest is parsed as a number. "Nation7" with
			// nextId 3 makes nextId 8, while nextId 10 stays 10. A non-numeric suffix makes
			// int.Parse throw.
			int idValue = int.Parse(id.Substring(LogicHelper.GetPID(typeof(T)).Length));
			nextId = math.max(nextId, idValue + 1);
		}
	}
}

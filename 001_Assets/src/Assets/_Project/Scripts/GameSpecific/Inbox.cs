/*
 * Keeps the inbox as one static list of InboxMessage shared by every caller. The list is created
 * lazily and cleared when the Inbox component is destroyed. Add removes older messages of the same
 * type first, except for text and shipForSale.
 */
using UnityEngine;
using System.Collections.Generic;


public class Inbox : MonoBehaviour {
	static List<InboxMessage> list;

	public static List<InboxMessage> GetList()
	{
		if(list == null)
			list = new List<InboxMessage>();
		
		return list;
	}

	public static bool IsEmpty()
	{
		// Unlike GetList, this check does not create the list.
		return list == null || list.Count < 1;
	}

	public static bool IsEmptyExceptOfferWall()
	{
		if(IsEmpty())
			return true;

		for(int i=0; i<list.Count; i++)
			if(list[i].type != InboxMessage.eType.offerWall)
				return false;

		return true;
	}

	public static void Add(InboxMessage m)
	{
		if(list == null)
			list = new List<InboxMessage>();
		
		if(m.CanBeOnlyOne())
			RemoveMessagesOfType(m.type);
		
		list.Add(m);
	}

	public static void RemoveMessagesOfType(InboxMessage.eType t)
	{
		if(list == null)
			return;
		
		for(int i=0; i<list.Count; i++)
		{
			if(list[i].type == t)
			{
				list.RemoveAt(i);
				// Stepping back after RemoveAt makes the loop also check the element that shifted
				// into index i.
				i--;
			}
		}
	}

	public static void Remove(InboxMessage m)
	{
		if(list == null)
			return;
		
		for(int i=0; i<list.Count; i++)
		{
			if(list[i] == m)
			{
				// Only the first reference-equal match is removed.
				list.RemoveAt(i);
				return;
			}
		}
	}

	void OnDestroy()
	{
		if(list == null)
			return;

		// The list is cleared in place, so any list previously returned by GetList also becomes
		// empty.
		list.Clear();
	}
}

public class InboxMessage{

	public enum eType{text=0, reputation, currentJob, ads, shopPromotion, jobs, shipForSale, corpo, offerWall, warContract, warQuest};

	public eType type;
	public string title;
	public string text;
	public string param;

	public InboxMessage(eType type, string title, string text="", string param="")
	{
		this.type = type;
		this.title = title;
		this.text = text;
		this.param = param;
	}

	public bool CanBeOnlyOne()
	{
		// Only text and shipForSale messages can pile up. Every other type replaces its earlier
		// message when added.
		if (type == eType.shipForSale)
			return false;
		
		return type > eType.text;
	}
}

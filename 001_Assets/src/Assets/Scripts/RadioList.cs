/*
 * Singly linked FIFO queue of strings: Add links new nodes after head (the newest), Get removes
 * the tail (the oldest) and follows pointer toward newer nodes, and AddDifferent skips a string
 * that is already waiting.
 */
using System;

[Serializable]
public class RadioListElement
{
	public RadioListElement pointer;
	public string data;
}

[Serializable]
public class RadioList
{
	public RadioListElement head;
	public RadioListElement tail;
	
	public void Add (string d)
	{
		RadioListElement n = new RadioListElement ();
		n.data = d;
		
		if (head == null) {
			head = n;
			tail = n;
			n.pointer = null;
		} else {
			head.pointer = n;
			head = n;
		}
	}
	
	public bool Has (string d)
	{
		for (RadioListElement n = head; n != null; n=n.pointer)
			if (n.data == d)
				return true;
		return false;
	}
	
	public void AddDifferent (string d)
	{
		if (Has (d))
			return;
		
		Add (d);
	}
	
	public string Get ()
	{
		if (tail == null)
			return "";
		
		string d = tail.data;
		tail = tail.pointer;
		// Removing the last node also drops head, so the next Add starts a fresh chain.
		if (tail==null)
			head = null;
		return d;
	}
	
	public bool Empty ()
	{
		return tail==null;
	}
	
	public void Clear ()
	{
		head = null;
		tail = null;
	}
}

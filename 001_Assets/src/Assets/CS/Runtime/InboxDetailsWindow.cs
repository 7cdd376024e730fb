/*
 * Shows the full text of one inbox message and lets it be removed from the Inbox.
 */
using UnityEngine;

public class InboxDetailsWindow : MonoBehaviour
{
	public TextMesh text;

	InboxMessage msg;

	public void Setup(InboxMessage m)
	{
		msg = m;
		text.text = m.text;
	}

	public void Delete()
	{
		Inbox.Remove(msg);
	}
}

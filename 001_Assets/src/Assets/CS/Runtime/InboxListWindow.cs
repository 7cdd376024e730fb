/*
 * Builds the inbox list by cloning the tag prefab once per message, stacking the clones downward
 * under a fresh container each time the window is enabled or refreshed. Refresh lets other code
 * trigger a rebuild through the static instance. A hint object is shown below the list when no
 * message other than ads or an offer wall exists and the player is docked at their own fleet. The
 * parent ControllerSelectionWindow is notified after each rebuild.
 */
using System.Collections.Generic;
using UnityEngine;

public class InboxListWindow : MonoBehaviour 
{
	public InboxTag prefab;
    public GameObject emptyInboxInfo;

    private GameObject tags;
    private Vector3 emptyInboxPosOrg;

    /// <summary>
    /// This holds the last window that was enabled. It is not cleared when the window is disabled,
    /// which is why Refresh also checks activeSelf.
    /// </summary>
    private static GameObject instance;

    void Awake()
    {
        if (emptyInboxInfo != null)
            emptyInboxPosOrg = emptyInboxInfo.transform.localPosition;
    }

    void OnEnable()
    {
        instance = gameObject;
        Rebuild();
    }

    /// <summary>
    /// Refresh does nothing unless a window has been enabled and is active right now.
    /// </summary>
    public static void Refresh()
    {
        if(instance == null)
            return;

        if(instance.activeSelf == false)
            return;

        instance.SendMessage("Rebuild", SendMessageOptions.RequireReceiver);
    }

    void Rebuild()
    {
        // The prefab serves only as a hidden template. Each clone is activated on its own.
        prefab.gameObject.SetActive(false);

        // Destroy is deferred, so the old container is removed at the end of the frame, while the
        // new one is built now.
        if (tags != null)
            Destroy(tags);

        tags = new GameObject();
        tags.transform.parent = transform;
        tags.transform.localPosition = Vector3.zero;

        tags.name = "MSG_LIST";

        float y = 0;
        bool hasAtleastOneMessageWoCampaignsAds = false;
        List<InboxMessage> l = Inbox.GetList();

        if (l.Count > 0)
        {
            foreach (InboxMessage q in l)
            {
                // Each tag moves y down by its scaled height. With heights of 2 and a scale of 1,
                // three tags sit at 0, -2 and -4, and y ends at -6.
                y -= CreateTag(q, y);

                if (q.type != InboxMessage.eType.offerWall && q.type != InboxMessage.eType.ads)
                    hasAtleastOneMessageWoCampaignsAds = true;
            }
        }

        if (emptyInboxInfo != null)
        {
            Fleet f = FleetManager.GetFleetByID(Player.GetDockFleetID());

            if (hasAtleastOneMessageWoCampaignsAds == false && f != null && f.IsPlayerFleet())
            {
                emptyInboxInfo.SetActive(true);
                Vector3 p = emptyInboxPosOrg;
                // Dividing by the scale turns y back into the sum of unscaled heights, so the hint
                // follows below the last tag.
                p.y += y/MUI_data.scale;
                emptyInboxInfo.transform.localPosition = p;
            }
            else
                emptyInboxInfo.SetActive(false);
        }

        ControllerSelectionWindow controller = gameObject.GetComponentInParent<ControllerSelectionWindow>();
        if (controller != null)
            controller.OnChangedContents();
    }

    float CreateTag(InboxMessage q, float y)
    {
        // The clone is placed in world space at the prefab's position offset by y, and y is zero
        // or negative.
        GameObject clone = Instantiate(prefab.gameObject, prefab.transform.position + Vector3.up * y, (prefab.transform.rotation));
        clone.transform.parent = tags.transform;
        clone.SetActive(true);

        InboxTag tag = clone.GetComponent<InboxTag>();
        if (tag != null) tag.Setup(q);

        clone.transform.localScale *= MUI_data.scale;

        // The scaled height is returned so the caller can advance the layout.
        return tag.GetHeight() * MUI_data.scale;
    }
}

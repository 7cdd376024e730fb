/*
 * Shows one inbox message in the list with a type-specific label. When clicked, it routes to the
 * action for that type: a story call, war handling, ads, the offer wall, the premium shop in a
 * suitable category, the quest window, or the details window as the default.
 */
using UnityEngine;

public class InboxTag : MonoBehaviour 
{
	public TextMesh text;
	public GameObject parentWindow;
	public GameObject detailsWindow;
	public GameObject premiumShopWindow;
	public GameObject questsWindow;

	/// <summary>
	/// GetLabel returns indices 0 to 5, so this array needs at least six entries.
	/// </summary>
	public GameObject[] label;

	public float height = 2f;

	InboxMessage msg;

	public void Setup(InboxMessage m)
	{
		msg = m;
		text.text = m.title;

		// All labels are hidden first, so only the one for this type stays visible.
		foreach(GameObject go in label)
			go.SetActive(false);

		label[GetLabel()].SetActive(true);
	}

	int GetLabel()
	{
		if(msg.type == InboxMessage.eType.jobs)
			return 3;

		if(msg.type == InboxMessage.eType.currentJob)
			return 0;

		if(msg.type == InboxMessage.eType.ads)
			return 1;

		if(msg.type == InboxMessage.eType.shipForSale)
			return 2;

		if(msg.type == InboxMessage.eType.shopPromotion)
			return 1;

		if(msg.type == InboxMessage.eType.corpo)
			return 4;

		if(msg.type == InboxMessage.eType.warContract)
			return 5;

		if(msg.type == InboxMessage.eType.warQuest)
			return 5;

		if(msg.type == InboxMessage.eType.offerWall)
			return 1;

		// Types without their own case, including shipForSale, share label 2.
		return 2;
	}

	public float GetHeight()
	{
		return height;
	}

	public void Click()
	{
		if(msg.type == InboxMessage.eType.corpo)
		{
			// Turning parentWindow off and then on again reruns its OnDisable and OnEnable
			// handlers, so a list there can rebuild without the removed message.
			Inbox.Remove(msg);
			parentWindow.SetActive(false);
			parentWindow.SetActive(true);
			CorporateStory.Call();
			return;
		}

		if(msg.type == InboxMessage.eType.warContract)
		{
			War.Recruit(msg);
			return;
		}

		if(msg.type == InboxMessage.eType.warQuest)
		{
			War.Call(msg);
			return;
		}

		if (msg.type == InboxMessage.eType.ads)
		{
			RewardedVideo.ShowAds();
			parentWindow.SetActive(false);
			return;
		}

		if (msg.type == InboxMessage.eType.offerWall)
		{
			AdsManager.ShowIronSourceOfferWall();
			return;
		}

		if (msg.type == InboxMessage.eType.shopPromotion)
		{
			Inbox.Remove(msg);
			parentWindow.SetActive(false);
			premiumShopWindow.SetActive(true);
			IAPShopWindow.eCategory category = IAPShopWindow.eCategory.bestsellers;
			// An empty param keeps bestsellers. Otherwise the SKU chooses planes, or cashAndWares
			// for credits and ship parts.
			if (msg.param.Length > 0) 
			{
				if (IAPSku.IsPlane(msg.param))
					category = IAPShopWindow.eCategory.planes;
				else if (IAPSku.IsCredits(msg.param) || IAPSku.IsShipParts(msg.param))
					category = IAPShopWindow.eCategory.cashAndWares;
			}
			// The category is sent as an int through SendMessage to the shop window's
			// OnSelectCategory.
			premiumShopWindow.SendMessage("OnSelectCategory", (int)category);
			return;
		}

		if(msg.type == InboxMessage.eType.jobs)
		{
			parentWindow.SetActive(false);
			questsWindow.SetActive(true);
			return;
		}

		// Every type not handled above opens the details window with this message.
		parentWindow.SetActive(false);
		detailsWindow.GetComponent<InboxDetailsWindow>().Setup(msg);
		detailsWindow.SetActive(true);
	}
}

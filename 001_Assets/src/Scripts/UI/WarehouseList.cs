/*
 * Shows one shop's wares as pages of up to six tags. Setup collects the ware types with a positive
 * count. UpdateNextPrevButtons and UpdateTags page through that list six at a time, and CreateTags
 * clones tagPrefab once into six reusable slots. A null shop clears the view and destroys the
 * slots, so the next real Setup builds them again. Inside a ControllerSelectionWindow, each
 * refresh also moves the controller selection.
 */
using UnityEngine;
using System.Collections.Generic;

public class WarehouseList : MonoBehaviour
{

	public TextMesh shopNameText;
	public TextMesh shopSpace;

	public GameObject nextButton;
	public GameObject prevButton;

	public GameObject tagPrefab;

	public bool selectFirstItem;

	int wareIndex;
	GameObject[] tags;


	ShopData shop;

	List<eWare> wares;

	public void Setup(ShopData shop)
	{
		if (shop == null)
		{
			SetupNull();
			return;
		}

		shopNameText.text = shop.shipName;
		shopSpace.text = shop.GetFreeSpace().ToString();
		// The space label is hidden when free space is negative, as happens with the capacity -1
		// that WarehouseWindow gives the cargo shop.
		shopSpace.gameObject.SetActive(shop.GetFreeSpace() >= 0);
		

		this.shop = shop;

		if (wares == null) { wares = new List<eWare>(); }
		wares.Clear();
		// Scans ware values 14 down to 0, so the list runs in descending enum order. Values of 15
		// and above are not checked.
		int w = 15;
		while (w-- > 0)
		{
			if (shop.shop.GetNum((eWare)w) > 0) {
				wares.Add((eWare)w);
			}
		}

		UpdateNextPrevButtons();
		UpdateTags();

	}

	void SetupNull()
	{
		shopNameText.text = Trl.Get("tNoShipWithCargoBay");

		shopSpace.gameObject.SetActive(false);

		tagPrefab.SetActive(false);
		nextButton.SetActive(false); 
		prevButton.SetActive(false);

		if (tags != null)
		{
			foreach (GameObject t in tags)
			{
				Destroy(t);
			}
			tags = null;
		}

	}


	void UpdateNextPrevButtons()
	{
		// Six or fewer wares fit on one page, so the index resets and both paging buttons hide.
		if (wares.Count < 7)
		{
			wareIndex = 0;
			nextButton.SetActive(false); 
			prevButton.SetActive(false);
			return;
		}

		prevButton.SetActive(wareIndex > 0);
		// Next shows while wares remain past this page. With 14 wares, index 0 and index 6 show
		// Next, and index 12 does not.
		nextButton.SetActive(wareIndex < wares.Count - 6);


	}

	void Next() {
		// There is no upper clamp here; UpdateNextPrevButtons hides Next once wareIndex reaches
		// wares.Count - 6.
		wareIndex += 6;
		UpdateNextPrevButtons();
		UpdateTags(1);
	}

	void Prev() {
		wareIndex = Mathf.Max(0, wareIndex - 6);
		UpdateNextPrevButtons();
		UpdateTags(-1);
	}




    void UpdateTags(int scrollDir = 0) {

		if (tags == null) {
			CreateTags();
		}
		int i = 6;
		while (i-- > 0)
		{
			// Slots past the end of the list are hidden. For example, 8 wares at index 6 show only
			// tags 0 and 1.
			if (i + wareIndex >= wares.Count) {
				tags[i].SetActive(false);
			}
			else {
				tags[i].SetActive(true);
				tags[i].GetComponent<WareTag>().Setup(wares[i + wareIndex], shop);
			}
		}

		// Tags that are not under an MUI_ClippedScroll get their materials updated through the
		// static helper instead.
		if(tagPrefab.GetComponentInParent<MUI_ClippedScroll>() == null)
		{
			MUI_ClippedScroll.UpdateMaterialsForObjectsWithoutClippedScroll(tagPrefab.transform.parent.gameObject);
		}

		// CONTROLLER 
		ControllerSelectionWindow csw = gameObject.GetComponentInParent<ControllerSelectionWindow>();
		if (csw != null)
		{
			csw.ClearInalidSelection();
			if (csw.GetSelectedObject() == null) {
				// Focus moves to the button opposite the scroll: Prev after Next, and Next after
				// Prev. On a plain refresh it goes to the first tag, if selectFirstItem is set.
				if (scrollDir < 0)
				{
					csw.SelectObject(nextButton);
				}
				else if (scrollDir > 0) {
					csw.SelectObject(prevButton);
				}
				else if (selectFirstItem && tags[0].activeSelf) {
					csw.SelectObject(tags[0]);				
				}
			}
		}


    }

	void CreateTags()
	{
		tagPrefab.SetActive(true);
		tags = new GameObject[6];
		int i = 6;
		Vector3 scaleDirection = new Vector3(MUI_data.scale * 1.8f, 0f, 0f);
		
		while (i-- > 0)
		{

			// Clones are spaced 1.8 UI-scale units apart along x from the prefab's position.
			tags[i] = Instantiate(tagPrefab, tagPrefab.transform.position + i * scaleDirection, tagPrefab.transform.rotation);
						
			tags[i].transform.parent = tagPrefab.transform.parent;
			tags[i].transform.localScale *= MUI_data.scale;
			tags[i].SetActive(false);
		}
		// Only the clones act as tags, so the prefab itself is hidden again.
		tagPrefab.SetActive(false);
    }
}

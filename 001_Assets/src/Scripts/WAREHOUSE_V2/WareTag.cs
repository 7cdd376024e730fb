/*
 * Displays one ware's count and icon for a ShopData. Press passes that ware and shop to
 * TransactionWindow.SetupWare.
 */
using UnityEngine;

public class WareTag : MonoBehaviour {

	public TextMesh numText;
	public Renderer wareIcon;
	public TransactionWindow transactionWindow;
	
	eWare wareID;
	ShopData shop;


	public void Setup(eWare wareID, ShopData shop)
	{
		this.wareID = wareID;
		this.shop = shop;
		numText.text = shop.shop.GetNum(wareID).ToString();
		wareIcon.material = WareIcons.GetIcon(wareID);
		
	}

	void Press()
	{
		transactionWindow.SetupWare(wareID, shop);
    }

}

using System;
namespace LevelEditor
{
	/// <summary>
	/// Add group of ships/wares to shop
	/// </summary>
	[Serializable]
	public class ShopAddGroupWare : AddGroupShop<A_Shop_AddWare>
	{
	}
}

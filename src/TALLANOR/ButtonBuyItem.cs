/*
 * A Button that holds the PurchaseItemData it stands for, set and read through two accessors.
 */
using UnityEngine;
using PPLIAP;

namespace TALLANOR
{
	public class ButtonBuyItem : Button
	{
		PurchaseItemData itemData;

		public void SetPurchaseItemData(PurchaseItemData item) { itemData = item; }
		public PurchaseItemData GetPurchaseItemData() { return itemData; }
	}
}

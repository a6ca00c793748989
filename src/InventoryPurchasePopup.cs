/*
 * Confirmation popup that shows an item's sprite, looked up by key in the item category, and its
 * price as plain integer text, so 250 appears as "250".
 */
using UnityEngine;
using UnityEngine.UI;

public class InventoryPurchasePopup : BaseConfirmationPopup {

	protected override string CancelButtonPath {
		get {
			return "RootContainer/CloseButton/Button";
		}
	}

	public override void SetItem (string itemIcon, int price)
	{
		// Paths are fixed, so a renamed child makes Find return null and this line throws.
		Transform itemSlot = transform.Find ("RootContainer/Main/BodyContainer/ItemSlot/Container/Image");
		Image m_Image = itemSlot.GetComponent<Image>();
		m_Image.sprite = SpriteManager.GetSpriteByKey (itemIcon, SpriteManager.Category.Item);

		Transform priceText = transform.Find ("RootContainer/Main/ButtonContainer/BuyButton/Button/Container/Parent/PriceText");
		Text m_PriceText = priceText.GetComponent<Text> ();
		m_PriceText.text = price.ToString();
	}
}

/*
 * Confirmation popup that describes one inventory item. SetItem fills in the icon, name, long and
 * short descriptions, and shows extra decorations only for rechargeable items. ShowNewStuffSign
 * then chooses which ribbon to show from the stored item, so SetItem must run first. The confirm
 * and cancel paths share one check button.
 */
using UnityEngine;
using UnityEngine.UI;

public class StuffDescriptionPopup : BaseConfirmationPopup {	

	/// <summary>
	/// SetItem stores this so ShowNewStuffSign can choose the ribbon; it is null until SetItem is
	/// called.
	/// </summary>
	private Inventory.Item item;

	protected override string ConfirmButtonPath
	{
		get
		{
			return "RootContainer/Main/ButtonContainer/ButtonCheck";
		}
	}

	protected override string CancelButtonPath
	{
		get
		{
			return "RootContainer/Main/ButtonContainer/ButtonCheck";
		}
	}
		

	public void SetItem(Inventory.Item item)
	{
		this.item = item;

		Transform itemSlot = transform.Find ("RootContainer/Main/BodyContainer/ItemSlot/Container/Image");
		Image m_Image = itemSlot.GetComponent<Image>();
		m_Image.sprite = SpriteManager.GetSpriteByKey (item.IconSprite, SpriteManager.Category.Item);

		Transform itemName = transform.Find ("RootContainer/Main/TitleContainer/Text");
		Text m_ItemName = itemName.GetComponent<Text> ();
		m_ItemName.text = item.Name;

		Transform itemDesc = transform.Find ("RootContainer/Main/DescriptionContainer/LongDescText");
		Text m_ItemDesc = itemDesc.GetComponent<Text> ();
		m_ItemDesc.text = item.LongDescription;

		Transform itemShopDesc = transform.Find ("RootContainer/Main/DescriptionContainer/DescText");
		Text m_ItemShopDesc = itemShopDesc.GetComponent<Text> ();
		m_ItemShopDesc.text = item.Description;

		// Glitters, bg, frame and Ray are shown only for rechargeable items and hidden otherwise,
		// so reusing the popup for another item resets them.
		Transform itemGlitters = transform.Find ("RootContainer/Main/BodyContainer/ItemSlot/Glitters");
		itemGlitters.gameObject.SetActive (item.IsRechargable);

		Transform itemBg = transform.Find ("RootContainer/Main/BodyContainer/ItemSlot/Container/bg");
		itemBg.gameObject.SetActive (item.IsRechargable);

		Transform itemFrame = transform.Find ("RootContainer/Main/BodyContainer/ItemSlot/Container/frame");
		itemFrame.gameObject.SetActive (item.IsRechargable);

		Transform itemRay = transform.Find ("RootContainer/Main/BodyContainer/ItemSlot/Container/Ray");
		itemRay.gameObject.SetActive (item.IsRechargable);
	}

	public void ShowNewStuffSign(bool isShow=false)
	{
		Transform normalGrp = transform.Find ("RootContainer/RibbonGrp");
		Transform stickGrp = transform.Find ("RootContainer/RibbonStickGrp");

		// At most one ribbon group is visible: the stick ribbon for rechargeable items and the
		// normal one otherwise; with isShow false, both are hidden.
		if (item.IsRechargable) 
		{
			normalGrp.gameObject.SetActive (false);
			stickGrp.gameObject.SetActive (isShow);
		}
		else
		{
			normalGrp.gameObject.SetActive (isShow);
			stickGrp.gameObject.SetActive (false);
		}
	}
}

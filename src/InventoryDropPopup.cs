/*
 * Popup listing items being dropped. AddIitems rebuilds the slot container with one icon slot per
 * item, in list order, then sets the localized, uppercased title and description.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;

public class InventoryDropPopup : BaseConfirmationPopup
{
    /// <summary>
    /// Prefab instantiated once per item; it must contain a Container/Image child that carries an
    /// Image.
    /// </summary>
    public RectTransform IconSlotPrefab;

    protected override string CancelButtonPath { get { return "RootContainer/Main/ButtonContainer/CloseButton/Button"; } }

    public void AddIitems(List<Inventory.Item> items)
    {
        var containerObj = transform.Find("RootContainer/SlotContainer");
        // Old slots are destroyed and detached so they no longer count as children of the
        // container.
        foreach (Transform child in containerObj)
            Destroy(child.gameObject);
        containerObj.DetachChildren();

        foreach (var item in items)
        {
            // Parented with worldPositionStays false, then reset to zero local position and unit
            // scale.
            var iconSlotObj = (RectTransform)Instantiate(IconSlotPrefab, Vector3.zero, Quaternion.identity);
            iconSlotObj.transform.SetParent(containerObj.transform, false);
            iconSlotObj.transform.localPosition = Vector3.zero;
            iconSlotObj.transform.localScale = Vector3.one;

            var iconObj = iconSlotObj.transform.Find("Container/Image");
            var iconImg = iconObj.GetComponent<Image>();
            iconImg.sprite = SpriteManager.GetSpriteByKey(item.IconSprite, SpriteManager.Category.Item);
        }

        // The texts are set even for an empty list, which leaves the container with no slots.
        var titleText = transform.Find("RootContainer/Main/TitleContainer/Text").GetComponent<Text>();
        var descText = transform.Find("RootContainer/Main/DescriptionContainer/Text").GetComponent<Text>();

        titleText.text = Localization.T("DropPopupTitle").ToUpper();
        descText.text = Localization.T("DropPopupDesc").ToUpper();
    }
}

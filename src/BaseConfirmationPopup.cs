/*
 * Base for confirmation popups that locate their child widgets by hierarchy path and fill them
 * with an item's icon, price, title and description. Subclasses redirect the confirm and cancel
 * buttons by overriding the two path properties. SetOnBuyCallback and SetOnCloseCallback resolve
 * those paths when called, then pass the button to SetButtonCallback to add or remove a click
 * listener. The Animator's Active bool drives visibility, while ClosePopup goes through the
 * inherited Deactivate.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class BaseConfirmationPopup : BasePopup_uGUI
{
    /// <summary>
    /// Paths are relative to this transform; subclasses override them to point at their own confirm
    /// and cancel buttons.
    /// </summary>
    virtual protected string ConfirmButtonPath { get { return "RootContainer/Main/ButtonContainer/BuyButton/Button"; } }
    virtual protected string CancelButtonPath { get { return "RootContainer/Main/TitleContainer/ButtonContainer/Button"; } }

    public void SetOnBuyCallback(UnityAction callback, bool removeListener = false)
    {
        var btnObj = transform.Find(ConfirmButtonPath);
        if (removeListener == false)
        {
            SetButtonCallback(btnObj, callback);
        }
        else
        {
            SetButtonCallback(btnObj, callback, true);
        }
    }

    public void SetOnCloseCallback(UnityAction callback, bool removeListener = false)
    {
        var btnObj = transform.Find(CancelButtonPath);
        if (removeListener == false)
        {
            SetButtonCallback(btnObj, callback);
        }
        else
        {
            SetButtonCallback(btnObj, callback, true);
        }
    }

    /// <summary>
    /// UnityEvent removal only detaches a listener equal to the delegate passed in, so callers must
    /// pass the same callback they added.
    /// </summary>
    private void SetButtonCallback(Transform btnObj, UnityAction callback, bool removeListener = false)
    {
        var button = btnObj.GetComponent<Button>();
        if (removeListener == false)
        {
            button.onClick.AddListener(callback);
        }
        else
        {
            button.onClick.RemoveListener(callback);
        }
    }

    public virtual void SetItem(string itemIcon, int price)
    {
        var iconObj = transform.Find("RootContainer/Main/BodyContainer/ItemSlot/Container/Image");
        var iconImg = iconObj.GetComponent<Image>();
        iconImg.sprite = SpriteManager.GetSpriteByKey(itemIcon, SpriteManager.Category.Item);

        var priceObj = transform.Find("RootContainer/Main/BodyContainer/ItemSlot/Container/Price/Text");
        var priceText = priceObj.GetComponent<Text>();
        priceText.text = price.ToString();
    }

    /// <summary>
    /// With the default prefix and itemName Potion the title reads USE 'Potion'?; the confirm label
    /// is optional and is only set when that child exists.
    /// </summary>
    public virtual void SetText(string itemName, string itemShortDesc, string prefix = "USE")
    {
        var titleObj = transform.Find("RootContainer/Main/TitleContainer/Text");
        var titleText = titleObj.GetComponent<Text>();
        titleText.text = prefix + " '" + itemName + "'?";

        var descObj = transform.Find("RootContainer/Main/DescriptionContainer/Text");
        var descText = descObj.GetComponent<Text>();
        descText.text = itemShortDesc;

        var confirmObj = transform.Find("RootContainer/Main/ButtonContainer/BuyButton/Button/Container/Parent/Text");
        if (confirmObj != null)
        {
            var confirmText = confirmObj.GetComponent<Text>();
            confirmText.text = Localization.T("InventoryPurchaseButton");
        }
    }

    public void SetActive(bool active)
    {
        Animator animator = GetComponent<Animator>();
        animator.SetBool("Active", active);
    }

    public void ClosePopup()
    {
        Deactivate();
    }
}

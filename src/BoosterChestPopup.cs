using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows the reward that a map chest gave; its check button closes it.
/// </summary>
public class BoosterChestPopup : BasePopup_uGUI
{
	private const string REWARD_IMAGE_PATH = "RootContainer/Main/BodyContainer/ItemSlot/Container/Image";
	private const string CLOSE_BUTTON_PATH = "RootContainer/Main/ButtonContainer/ButtonCheck";

	public override void Init()
	{
		base.Init();

		Transform closeNode = transform.Find(CLOSE_BUTTON_PATH);
		if (closeNode != null)
		{
			Button closeButton = closeNode.GetComponent<Button>();
			if (closeButton != null)
			{
				closeButton.onClick.AddListener(Deactivate);
			}
		}
	}

	/// <summary>
	/// Gold rewards ("Gold" plus a number) show the gold icon; any other reward shows its item
	/// icon.
	/// </summary>
	public void SetupSprite(string rewardId)
	{
		if (string.IsNullOrEmpty(rewardId))
			return;

		Transform imageNode = transform.Find(REWARD_IMAGE_PATH);
		if (imageNode == null)
			return;

		Image rewardImage = imageNode.GetComponent<Image>();
		if (rewardImage == null)
			return;

		if (rewardId.Contains("Gold"))
		{
			rewardImage.sprite = SpriteManager.GetSpriteByKey("Gold", SpriteManager.Category.Generic);
		}
		else
		{
			rewardImage.sprite = SpriteManager.GetSpriteByKey(InventoryManager.Instance.GetIconSpriteFromId(rewardId), SpriteManager.Category.Item);
		}
	}
}

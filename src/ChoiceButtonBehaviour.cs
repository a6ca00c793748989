/*
 * Fills a purchase choice button's two item icons, localized title and body, and price from keys
 * via SetupButton, and keeps those values for later reads. EnableButton switches between an
 * interactable state and a greyed one that hides price and gold and desaturates every image in
 * DesatGrp.
 */
using UnityEngine;
using UnityEngine.UI;
using GameScenes;

public class ChoiceButtonBehaviour : MonoBehaviour {

	[SerializeField]
	private Image Item1;
	[SerializeField]
	private Image Item2;
	[SerializeField]
	private Image Gold;

	[SerializeField]
	private Text TitleText;
	[SerializeField]
	private Text BodyText;
	[SerializeField]
	private Text Price;

	[SerializeField]
	private Image[] DesatGrp;
	[SerializeField]
	private Material DesatMaterial;

	private Button btn;

	void Awake()
	{
		// Caches the Button on this object; EnableButton dereferences it, so it must not be called
		// before Awake.
		btn = transform.GetComponent<Button>();
	}

	public string Item1Name { get; private set; }
	public string Item2Name { get; private set; }
	public int PackagePrice { get; protected set; }
	public string PackageID { get; protected set; }

	public void SetupButton(string item1Key ,  string item2Key  , string title , string body , int price , string packageId)
	{
		Item1Name = item1Key;
		Item2Name = item2Key;
		PackagePrice = price;
		PackageID = packageId;

		if(Item1 != null)
		{
			Item1.sprite = SpriteManager.GetSpriteByKey(InventoryManager.Instance.GetIconSpriteFromId (item1Key), SpriteManager.Category.Item);
		}

		if(Item2 != null)
		{
			Item2.sprite = SpriteManager.GetSpriteByKey(InventoryManager.Instance.GetIconSpriteFromId (item2Key), SpriteManager.Category.Item);
		}


		if(TitleText != null)
		{
			TitleText.text = Localization.T(title);
		}

		if(BodyText != null)
		{
			BodyText.text = Localization.T(body);
		}

		if(Price != null)
		{
			Price.text = price.ToString();
		}
	}

	public BoosterTypeDef GetBoosterType()
	{
		// Builds the enum name from the displayed price text, so a price of 5 parses
		// "Conclusion5"; Enum.Parse throws if no BoosterTypeDef member has that name.
		return (BoosterTypeDef)System.Enum.Parse(typeof(BoosterTypeDef), "Conclusion" + Price.text);
	}

	public override string ToString()
	{
		return BodyText.text;
	}

	public void SetupBodyText(string body)
	{
		BodyText.text = body;
	}

	public void EnableButton(bool enable)
	{
		if (enable) 
		{
			Price.gameObject.SetActive(true);
			Gold.gameObject.SetActive(true);
			btn.interactable = true;

			foreach (Image selectedItem in DesatGrp) 
			{
				// A null material makes the Image use its default UI material again, undoing the
				// desaturation.
				selectedItem.material = null;
			}
		}
		else 
		{
			Price.gameObject.SetActive(false);
			Gold.gameObject.SetActive(false);
			btn.interactable = false;

			foreach (Image selectedItem in DesatGrp) 
			{
				selectedItem.material = DesatMaterial;
			}
		}
	}
	
}

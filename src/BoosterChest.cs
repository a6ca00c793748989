/*
 * Shows a booster chest reward: Start chooses how the child animator ends, and SetupSprite puts
 * the reward's icon on itemSprite and then moves each effect transform to a given world z so the
 * effects draw in front.
 */
using UnityEngine;

public class BoosterChest : MonoBehaviour 
{
	[SerializeField]private SpriteRenderer itemSprite;
	[SerializeField]private Transform[] EffectObjs;
    [SerializeField]private bool FinishAsIdle;

    void Start ()
    {
        transform.FindChild("Anim").GetComponent<Animator>().SetBool("BackToIdle", FinishAsIdle);
    }

	public void SetupSprite(string rewardId, float zWorldPos)
	{
		// An empty rewardId leaves the current sprite in place, but the effect objects are still
		// moved.
		if (rewardId != string.Empty) 
		{
			if (!rewardId.Contains("Gold"))
			{
			    itemSprite.sprite = SpriteManager.GetSpriteByKey(InventoryManager.Instance.GetIconSpriteFromId(rewardId),SpriteManager.Category.Item);
			}
			else
			{
			    itemSprite.sprite = SpriteManager.GetSpriteByKey("Gold", SpriteManager.Category.Generic);
			}
        }
        //to solve issue when it goes behind the ProgressBar
        BringEffectObjectsToFront(zWorldPos);
    }

	private void BringEffectObjectsToFront(float zWorldPos)
	{
		if(EffectObjs.Length > 0)
        {
			foreach (Transform obj in EffectObjs)
            {
                Vector3 objPos = obj.position;
                objPos = new Vector3(objPos.x,objPos.y,zWorldPos);
                obj.position = objPos;
			}
		}
    }
}

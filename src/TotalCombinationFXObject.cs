/*
 * Shows a combo word banner matched to the total combo count. The constructor builds four count
 * ranges, picks the one containing totalCombo, and finds the child of "Anim" named after that word
 * plus "!". It then shifts the effect so that child's collider centre sits at the screen centre.
 * PlaySFX activates the child, plays the word's sound and sends a ComboAchieved event.
 * IsSFXPlaying follows the child's legacy Animation, and Reset hides and drops the child.
 */
using UnityEngine;
using System.Linq;
using System.Collections.Generic;

public class TotalCombinationFXObject :AbstractGameSFXObject
{
	
	public enum WordType{Flashing, Enchanting, Fascinating, Magnificent}
	/// <summary>
	/// An inclusive Min..Max count range, the word shown for it, and the child name that displays
	/// it.
	/// </summary>
	public struct ComboRange{
		public int Min;
		public int Max;
		public WordType ComboType;
		public string PrefabName;
		
	}

	private List<ComboRange> combeRange;
	private ComboRange currentComboRange;
	
	private Transform currentPrefab;

	public TotalCombinationFXObject(Transform sfxTransformObject, int totalCombo)
	{
		// The ranges must exist before getComboRangeData runs. currentPrefab must be found before
		// setupPosition reads its collider.
		this.createComboData();
		this.SFXObject = sfxTransformObject;
		
		this.IsPlayEffectTrigger = false;
		this.currentComboRange = this.getComboRangeData(totalCombo);
		
		this.currentPrefab = sfxTransformObject.FindChild("Anim").FindChild(currentComboRange.PrefabName);
		
		this.setupPosition(currentComboRange);

		
	}
	
	public override void PlaySFX ()
	{
		if(this.currentPrefab == null)
		{
			return;
		}
		
		this.IsPlayEffectTrigger = true;
		// Zero bounds mark the default struct returned when no range matched, e.g. a combo of 3;
		// then nothing is shown and no event is sent.
		if(currentComboRange.Max != 0 && currentComboRange.Min != 0)
		{
			this.currentPrefab.gameObject.SetActive(true);
			
			switch(this.currentComboRange.ComboType)
			{
			case WordType.Flashing:
				this.PlaySoundEffect(0);
				break;
				
			case WordType.Enchanting:
				this.PlaySoundEffect(1);
				break;
				
			case WordType.Fascinating:
				this.PlaySoundEffect(2);
				break;
				
			case WordType.Magnificent:
				this.PlaySoundEffect(3);
				break;
			}

			// The event carries the word's name, e.g. "Magnificent", with a value of 1.
			CollectiveManager.SendEventMessage(CollectiveEventDefinition.EventDataType.ComboAchieved, 
			                                   currentComboRange.ComboType.ToString() ,1);
		}
	}
	
	public override bool IsSFXPlaying ()
	{
		if(this.currentPrefab == null)
		{
			return false;
		}
		
		return this.currentPrefab.animation.isPlaying;
	}

	public void Reset()
	{
		this.currentPrefab.gameObject.SetActive(false);
		this.currentPrefab = null;
	}
	
	private void createComboData()
	{
		this.combeRange = new List<ComboRange>();
		
		ComboRange flashingCombo = new ComboRange();
		flashingCombo.Max = 5;
		flashingCombo.Min = 4;
		flashingCombo.ComboType = WordType.Flashing;
		// The enum name plus "!" gives e.g. "Flashing!", the child name searched under Anim.
		flashingCombo.PrefabName =  flashingCombo.ComboType + "!";
		
		ComboRange EnchantingCombo = new ComboRange();
		EnchantingCombo.Max = 9;
		EnchantingCombo.Min = 6;
		EnchantingCombo.ComboType = WordType.Enchanting;
		EnchantingCombo.PrefabName = EnchantingCombo.ComboType + "!";
		
		ComboRange FascinatingCombo = new ComboRange();
		FascinatingCombo.Max = 11;
		FascinatingCombo.Min = 10;
		FascinatingCombo.ComboType = WordType.Fascinating;
		FascinatingCombo.PrefabName = FascinatingCombo.ComboType + "!";
		
		ComboRange MagnificentCombo = new ComboRange();
		MagnificentCombo.Max = 1000;
		MagnificentCombo.Min = 12;
		MagnificentCombo.ComboType = WordType.Magnificent;
		MagnificentCombo.PrefabName = MagnificentCombo.ComboType + "!";
		
		this.combeRange.Add(flashingCombo);
		this.combeRange.Add(EnchantingCombo);
		this.combeRange.Add(FascinatingCombo);
		this.combeRange.Add(MagnificentCombo);
	}
	
	private ComboRange getComboRangeData(int totalCombo)
	{
		// The ranges are inclusive and don't overlap: 4–5, 6–9, 10–11, 12–1000. For example, 7
		// picks Enchanting, while 3 or 1001 match nothing and return default(ComboRange).
		return this.combeRange.FirstOrDefault(c => c.Max >= totalCombo && c.Min <= totalCombo);
	}
	
	private void setupPosition(ComboRange combo)
	{
		if(this.SFXObject != null)
		{
			if(combo.Max != 0 && combo.Min != 0)
			{
				
				var prefabBounce = this.currentPrefab.GetComponent<BoxCollider2D>().bounds;
				// Shifts by the offset from the collider centre to the screen centre. On a
				// 1280-wide screen with centre x 500, x grows by 640 − 500 = 140. Screen.width/2
				// uses integer division.
				var newX = this.SFXObject.position.x + ((Screen.width/2) - prefabBounce.center.x);
				var newY = this.SFXObject.position.y + ((Screen.height/2) - prefabBounce.center.y);
				
				this.SFXObject.position = new Vector3(newX, newY, this.SFXObject.position.z);
			}
		}
	}

}

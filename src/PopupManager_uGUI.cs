/*
 * Manages canvas-based popups made from named prefabs and tracks them in three lists: all spawned
 * popups, popups hidden for a while, and popups that block input. Spawning a name already in the
 * stack brings that instance forward and reactivates it instead of making another, and tutorial
 * popups are then moved to the end of the sibling order so they draw over the rest. The
 * world-space popup manager calls HideUGUIPopups when it opens a popup and RestoreUGUIPopups when
 * its stack empties. Entries are removed through RemovePopupFromAllStacks.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PopupManager_uGUI : MonoBehaviour
{
	[HideInInspector]
	public static PopupManager_uGUI inst;
	
	[SerializeField]
	private RectTransform[] popupPrefabs;
	
	[SerializeField]
	private Canvas canvas;
	
	/// <summary>
	/// Every spawned popup, active or not, in spawn order.
	/// </summary>
	private List<RectTransform> stacks;
	/// <summary>
	/// Popups deactivated by HideUGUIPopups and waiting for RestoreUGUIPopups.
	/// </summary>
	private List<RectTransform> hideStacks;
	/// <summary>
	/// Popups registered as blocking input; IsBlockingPopupActive is true while any remain.
	/// </summary>
	private List<RectTransform> blockStacks;
	
	private void Awake(){
		inst = this;
		stacks = new List<RectTransform>();
		hideStacks = new List<RectTransform>();
		blockStacks = new List<RectTransform>();
	}
	
	//spawn popup, check which popup parent is popup manager
	public BasePopup_uGUI SpawnPopup(string popupName){
		
		//check popup already exist
		RectTransform popupRectTransform = GetPopupTransform(popupName);

		// An existing instance becomes the last sibling so it draws on top, then it is
		// reactivated.
		if(popupRectTransform){
			popupRectTransform.SetAsLastSibling();
			BasePopup_uGUI bp = popupRectTransform.gameObject.GetComponent<BasePopup_uGUI>();
			bp.Activate();

			ArrangeTutorialPopupOnTop();
			return bp;
		}
		
		RectTransform prefab = System.Array.Find(this.popupPrefabs, p => p != null && p.name == popupName);
		if (prefab == null)
		{
			Debug.LogError("Popup Name " + popupName + " Not found in PopupManager_uGUI");
			return null;
		}

		RectTransform newPopup = Instantiate(prefab) as RectTransform;

		// Passing false keeps the prefab's local layout values relative to the canvas instead of
		// preserving its world position.
		newPopup.SetParent(this.canvas.transform, false);
		
		stacks.Add(newPopup);
		
		BasePopup_uGUI basePopup = newPopup.gameObject.GetComponent<BasePopup_uGUI>();
		basePopup.Init();
		basePopup.Activate();

		ArrangeTutorialPopupOnTop();
		return basePopup;
	}

	public void ArrangeTutorialPopupOnTop(){

		//put tutorial popup in the end (lastsibling)
		foreach(RectTransform popup in stacks){
			BaseTutorialPopup_uGUI tutorialReference = popup.GetComponent<BaseTutorialPopup_uGUI>();

			if(tutorialReference != null){
				// Tutorials are moved in stack order, so when there are several, the most recently
				// spawned one ends up on top.
				tutorialReference.transform.SetAsLastSibling();
			}
		}
	}

	void Update () {

		//hard code toggle popup debug info
		if(Input.GetKeyDown(KeyCode.Tab)){

			Debug.Log("<color=red>blockstacks</color>");

			foreach(RectTransform go in blockStacks){
				Debug.Log("<color=yellow>" + go.name + "</color>");
			}

			Debug.Log("<color=red>=============</color>");
		}

	}

	public void DespawnPopup(string popupName){
		BasePopup_uGUI basePopup = GetPopup(popupName);
		basePopup.Deactivate();
	}

	public void DespawnAllPopup() {
		foreach (RectTransform popup in stacks) {
			popup.GetComponent<BasePopup_uGUI> ().Deactivate ();
		}
	}

	public void ClearHideStacks() {
		hideStacks.Clear();
	}

	private RectTransform GetPopupTransform(string popupName){
		// Exact match on the instance name, so "Shop" finds only "Shop(Clone)".
		return System.Array.Find(this.stacks.ToArray(), p => p.name == popupName + "(Clone)");
	}

	
	//Get popup window from stack list
	public BasePopup_uGUI GetPopup(string popupName) {
		
		var result = GetPopupTransform(popupName);
	
		if(result == null) {
			return null;
		}
	
		return result.GetComponent<BasePopup_uGUI>();

	}
	
	public void RemovePopupFromAllStacks(RectTransform popup){

		if(stacks.Contains(popup)){
			stacks.Remove(popup);
		}

		if(blockStacks.Contains(popup)){
			blockStacks.Remove(popup);
		}

		if (hideStacks.Contains (popup)) {
			hideStacks.Remove (popup);
		}
		
		
	}

	public void RegisterBlockingInput(RectTransform popup){
		if(!blockStacks.Contains(popup)){
			blockStacks.Add(popup);
		}
	}

	public void UnregisterBlockingInput(RectTransform popup){
		if(blockStacks.Contains(popup)){
			blockStacks.Remove(popup);
		}
	}
	
	//hide popup window
	public void HideUGUIPopups(){

		foreach(RectTransform popup in stacks){
			// Only popups that are both active in the hierarchy and flagged popupActive are
			// recorded, so a restore does not reopen popups that were already closed.
			if(popup.gameObject.activeInHierarchy && popup.GetComponent<BasePopup_uGUI>().popupActive){
				hideStacks.Add(popup);
				popup.GetComponent<BasePopup_uGUI>().Deactivate();
			}
		}
	}

	//show popup window
	public void RestoreUGUIPopups(){

		foreach(RectTransform popup in hideStacks){
			popup.GetComponent<BasePopup_uGUI>().Activate();
		}

		// Cleared after restoring so a later restore does not reactivate the same popups again.
		hideStacks.Clear();

	}
	
	public bool IsBlockingPopupActive(){

		return blockStacks.Count > 0;
	}

	public bool IsTutorialPopupActive(){

		foreach(RectTransform popup in stacks){
			if(popup.GetComponent<BaseTutorialPopup_uGUI>() != null){
				return true;
			}
		}

		return false;
	}

	public bool IsPopupActive(string popup){
		
		var p = GetPopup(popup);
		// Uses the GameObject's active state, not the popupActive flag that HideUGUIPopups checks.
		return p != null && p.gameObject.activeInHierarchy;
	}
	
}

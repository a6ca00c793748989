/*
 * Popup that offers one button per equipped snack size: buttons[0] is small, [1] is normal and [2]
 * is big, so the array needs at least three entries. Activate shows and wires only the buttons
 * whose snack is equipped, plus the close button, and every handler calls Deactivate before
 * acting. Choosing a snack auto-uses that item type and then pauses and resumes the scene; closing
 * plays the lose music and spawns the fail popup.
 */
using UnityEngine;
using UnityEngine.UI;

public class UseSnackPopup : MultipleChoicePopp 
{
	protected virtual string CloseButtonPath
	{
		get
		{
			return "RootContainer/CloseButton/Button";
		}
	}

	public override void Activate()
	{
		base.Activate ();

		if (InventoryManager.Instance.HasItemEquipped<MiniSnack> ()) {
			buttons [0].gameObject.SetActive (true);
			buttons [0].onClick.AddListener (OnUseSmallSnack);
		} else {
			buttons [0].gameObject.SetActive (false);
		}

		if (InventoryManager.Instance.HasItemEquipped<Snack> ()) {
			buttons [1].gameObject.SetActive (true);
			buttons [1].onClick.AddListener (OnUseSnack);
		} else {
			buttons [1].gameObject.SetActive (false);
		}

		if (InventoryManager.Instance.HasItemEquipped<BigSnack> ()) {
			buttons [2].gameObject.SetActive (true);
			buttons [2].onClick.AddListener (OnUseBigSnack);
		} else {
			buttons [2].gameObject.SetActive (false);
		}

		// When no close button was assigned, it is found by path instead.
		if (closeButton == null) {
			closeButton = transform.Find (CloseButtonPath).GetComponent<Button> ();
		}

		closeButton.onClick.AddListener (OnClose);
	}

	public override void Deactivate()
	{
		base.Deactivate ();

		foreach (Button button in buttons) {
			if (button.gameObject.activeInHierarchy) {
				button.onClick.RemoveAllListeners ();
			}
		}
		closeButton.onClick.RemoveAllListeners ();
	}
		
	private void OnUseSmallSnack()
	{
		Deactivate ();
		Debug.Log ("Use Small Snack");
		UseSnack<MiniSnack> ();
	}

	private void OnUseSnack()
	{
		Deactivate ();
		Debug.Log ("Use Snack");
		UseSnack<Snack> ();
	}

	private void OnUseBigSnack()
	{
		Deactivate ();
		Debug.Log ("Use Big Snack");
		UseSnack<BigSnack> ();
	}

	/// <summary>
	/// The three handlers share this; T selects which equipped snack type is auto-used.
	/// </summary>
	private void UseSnack<T>() where T : Inventory.Item
	{
		GUIManager.inst.AutoUseItem<T> ();
		GameScenes.GameSceneManager.inst.Pause ();
		GameScenes.GameSceneManager.inst.Resume ();
	}
		
	private void OnClose()
	{
		Deactivate ();

		AudioManager.inst.FadeOutAndPlayLoopedBGMWithIntro (BGM.LOSE_INTRO, BGM.LOSE_LOOP);
		PopupInSceneManager.inst.SpawnPopup (PopupType.FailPopup, string.Empty, null);
	}
}

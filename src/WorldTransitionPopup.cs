/*
 * Shows a stack-of-cards selector for world maps. Init parses the opening map and direction,
 * builds one slot per map, and parents each slot under the Previous, Current or Next group. Left
 * and Right move the selection one map at a time with 0.15 s position, rotation and scale tweens.
 * Three shared flags block further moves until the tweens report done. OK passes the selected map
 * number to the popup callback and closes the popup.
 */
using System;
using System.Collections;
using UnityEngine;
using System.Collections.Generic;

public class WorldTransitionPopup : SnapCenterPopup
{

	public TALLANOR.Button2D ButtonOK;
	public TALLANOR.Button2D ButtonClose;
	public TALLANOR.Button2D ButtonLeft;
	public TALLANOR.Button2D ButtonRight;

	public Transform ButtonSelectionGrp;
	public Transform WorldTransitionSlot;

	private List<Transform> MapSlotGrp;
	private Transform PreviousSlot;
	private Transform CurrentSlot;
	private Transform NextSlot;

	/// <summary>
	/// This starts at 10 and becomes 11 when the last unlocked world is exactly 10, which adds a
	/// bonus map.
	/// </summary>
	private int totalMap = 10;
	private int selectedMap = 1;
	private int currentMap = 1;
	private int lastUnlockMap = 8;

	private bool checkPosCoroutine = false;
	private bool checkRotationCoroutine = false;
	private bool checkScaleCoroutine = false;

	public override void Start()
	{
		base.Start();
	}

	public override void Init (string param)
	{
		base.Init(param);

		// param has the form "<map>|<dir>" and needs both parts. "f" starts the selection one map
		// ahead and any other value one map back. For example, "3|f" gives currentMap 3 and
		// selectedMap 4.
		string[] arrayParam = param.Split ('|');

		selectedMap = currentMap = int.Parse(arrayParam[0]);

		if (arrayParam[1] == "f") {
			selectedMap++;
		} else {
			selectedMap--;
		}

		// Get the last unlock map
		lastUnlockMap = LevelDataManager.GetLastWorldId();

		// create the last bonus map
		if (totalMap == lastUnlockMap) {
			totalMap++;
		}

		// The flags start true so that NextMap is not blocked before any tween has run.
		checkPosCoroutine = checkRotationCoroutine = checkScaleCoroutine = true;

		MapSlotGrp = new List<Transform>();

		PreviousSlot = ButtonSelectionGrp.FindChild("Previous");
		CurrentSlot = ButtonSelectionGrp.FindChild("Current");
		NextSlot = ButtonSelectionGrp.FindChild("Next");

		GenerateMapSlots();

		toShow = true;
	}

	public override bool ProcessInput(bool pressed, bool hold, bool released, Ray ray)
	{
		if (ButtonClose != null && ButtonClose.ProcessInput (pressed, hold, released, ray)) {
			PopupInSceneManager.inst.DespawnPopup(this);

			return true;
		}

		if (ButtonOK != null && ButtonOK.ProcessInput (pressed, hold, released, ray)) {

			callback (selectedMap.ToString());

			PopupInSceneManager.inst.DespawnPopup(this);

			return true;
		}

		if (ButtonLeft != null && ButtonLeft.ProcessInput (pressed, hold, true, ray)) {

			NextMap(false);
			
			return true;
		}

		if (ButtonRight != null && ButtonRight.ProcessInput (pressed, hold, true, ray)) {

			// The selection may step one map past the last unlocked one, but no further. For
			// example, with lastUnlockMap 8, map 8 can move to 9, but 9 cannot move to 10.
			if (selectedMap <= lastUnlockMap) {
				NextMap();	
			}
			
			return true;
		}

		return false;
	}

	/// <summary>
	/// Creates slot i for map i+1. Placement order matters because each card's depth depends on its
	/// group's childCount when it is parented. With 10 maps and map 4 selected, previous maps 1, 2,
	/// 3 get z 0.9, 0.8, 0.7, and next maps 10 down to 5 get z 0.9 down to 0.4, so the maps nearest
	/// the selection get the lowest z.
	/// </summary>
	private void GenerateMapSlots() {
		
		for (int i=0; i<totalMap; i++) {

			Transform mapItem = Instantiate (WorldTransitionSlot, Vector3.zero, Quaternion.identity) as Transform;
			mapItem.GetComponent<WorldTransitionSlot>().SetupPrefab(i);
			MapSlotGrp.Add (mapItem);
		}

		ProcessSelectionGrpDistribution (selectedMap-1, false);

		for (int i=1; i < selectedMap; i++) {
			ProcessSelectionGrpDistribution (i-1, false);
		}

		for (int i=totalMap; i > selectedMap; i--) {
			ProcessSelectionGrpDistribution (i-1, false);
		}

	}

	/// <summary>
	/// i is a zero-based index, and idx is the map number. Out-of-range indexes are ignored, which
	/// lets NextMap pass -1 or totalMap safely. Unselected cards get an integer offset from -20 to
	/// 19 and a tilt from -15 to 14 degrees. Locked maps are re-triggered as disabled on each call.
	/// </summary>
	private void ProcessSelectionGrpDistribution(int i, bool doTransition = false) {

		int idx = i + 1;

		if (idx < 1 || idx > totalMap)
						return;

		if (idx == selectedMap) {
			MapSlotGrp[i].parent = CurrentSlot;

			Vector3 pos = Vector3.zero;

			MoveToNextPoint(i, pos, Quaternion.identity, doTransition);

			MapSlotGrp[i].GetComponent<WorldTransitionSlot>().Selected();

		} else if (idx < selectedMap) {
			MapSlotGrp[i].parent = PreviousSlot;

			Vector3 pos = new Vector3(UnityEngine.Random.Range(-20,20),UnityEngine.Random.Range(-20,20), (float)(totalMap * 0.1f) + (float)(PreviousSlot.childCount * -0.1f));

			Quaternion q = Quaternion.Euler(new Vector3(0,0,UnityEngine.Random.Range(-15,15)));

			MoveToNextPoint(i, pos, q, doTransition);

			MapSlotGrp[i].GetComponent<WorldTransitionSlot>().Selected(false);


		} else if (idx > selectedMap) {
			MapSlotGrp[i].parent = NextSlot;

			Vector3 pos = new Vector3(UnityEngine.Random.Range(-20,20),UnityEngine.Random.Range(-20,20), (float)(totalMap * 0.1f) + (float)(NextSlot.childCount  * -0.1f));

			Quaternion q = Quaternion.Euler(new Vector3(0,0,UnityEngine.Random.Range(-15,15)));
			
			MoveToNextPoint(i, pos, q, doTransition);

			MapSlotGrp[i].GetComponent<WorldTransitionSlot>().Selected(false);

		}

		if (idx > lastUnlockMap) {
			MapSlotGrp[i].GetComponent<WorldTransitionSlot>().Disable();
		}

	}

	/// <summary>
	/// Either starts the three tweens or snaps the slot at once. Scale always goes back to one.
	/// </summary>
	private void MoveToNextPoint(int i, Vector3 destPos, Quaternion destRotation, bool doTransition) {

		if (doTransition) {
			StartCoroutine(SmoothPositionCoroutine(MapSlotGrp[i], destPos));
			StartCoroutine(SmoothRotationCoroutine(MapSlotGrp[i], destRotation));
			StartCoroutine(SmoothScaleCoroutine(MapSlotGrp[i], Vector3.one));
		} else {
			MapSlotGrp[i].localPosition = destPos;
			MapSlotGrp[i].localEulerAngles = destRotation.eulerAngles;
			MapSlotGrp[i].localScale = Vector3.one;
		}
	}

	/// <summary>
	/// Only the newly selected slot and the slot it replaced are redistributed. OK is disabled for
	/// the map the popup opened on and for any map past the last unlocked one.
	/// </summary>
	private void NextMap(bool next = true) {

		if (!checkPosCoroutine || !checkRotationCoroutine || !checkScaleCoroutine) {
			return;
		}
		if ((selectedMap == 1 && !next) || (selectedMap == totalMap && next))
						return;

		if (next) {
			selectedMap++;
			int idx = selectedMap -1;
			ProcessSelectionGrpDistribution (idx, true);
			ProcessSelectionGrpDistribution (idx-1, true);
		} else {
			selectedMap--;
			int idx = selectedMap -1;
			ProcessSelectionGrpDistribution (idx, true);
			ProcessSelectionGrpDistribution (idx+1, true);
		}

		if (selectedMap == currentMap || selectedMap > lastUnlockMap) {
			ButtonOK.EnableButton(false);
		} else {
			ButtonOK.EnableButton(true);
		}

	}

	private IEnumerator SmoothPositionCoroutine(Transform obj, Vector3 destPos)
	{
		checkPosCoroutine = false;
		float startTime = Time.time;
		float duration = .15f;
		
		Vector3 source = obj.localPosition;
		
		float t = 0;
		// On the last frame t can pass 1. SmoothStep clamps t, and the assignment after the loop
		// lands exactly on the target.
		while (t < 1)
		{
			t = (Time.time - startTime)/duration;
			obj.localPosition = new Vector3(Mathf.SmoothStep(source.x, destPos.x, t),
			                                          Mathf.SmoothStep(source.y, destPos.y, t),
			                                          Mathf.SmoothStep(source.z, destPos.z, t));
			yield return null;
		}
		obj.localPosition = destPos;
		checkPosCoroutine = true;
	}

	/// <summary>
	/// Slerp runs over the same 0.15 s window as the other tweens. The final assignment removes any
	/// leftover error.
	/// </summary>
	private IEnumerator SmoothRotationCoroutine(Transform obj, Quaternion destRotation)
	{
		checkRotationCoroutine = false;
		float startTime = Time.time;
		float duration = .15f;
		
		float t = 0;
		
		Quaternion source = obj.localRotation;
		
		while (t < 1)
		{
			t = (Time.time - startTime)/duration;
			obj.localRotation = Quaternion.Slerp(source, destRotation, t);
			yield return null;
		}
		obj.localRotation = destRotation;
		checkRotationCoroutine = true;
	}

	/// <summary>
	/// The flag is cleared while scaling and restored at the end, so NextMap waits for it.
	/// </summary>
	private IEnumerator SmoothScaleCoroutine(Transform obj, Vector3 destScale)
	{
		checkScaleCoroutine = false;
		float startTime = Time.time;
		float duration = .15f;
		
		Vector3 source = obj.localScale;
		
		float t = 0;
		while (t < 1)
		{
			t = (Time.time - startTime)/duration;
			obj.localScale = new Vector3(Mathf.SmoothStep(source.x, destScale.x, t),
			                                         Mathf.SmoothStep(source.y, destScale.y, t),
			                                         Mathf.SmoothStep(source.z, destScale.z, t));
			yield return null;
		}
		obj.localScale = destScale;
		checkScaleCoroutine = true;
	}
}

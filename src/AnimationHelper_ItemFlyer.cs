/*
 * Exposes parameterless public methods that forward to GameSceneManager.inst to add moves, enable
 * the extra item or buy a battery, plus one that destroys this GameObject.
 */
using UnityEngine;
using GameScenes;

public class AnimationHelper_ItemFlyer : MonoBehaviour
{
	public AnimationHelper_ItemFlyer ()
	{
	}


	public void AddMoveCallBack()
	{
		Debug.Log ("AddMoveCallback");
		GameSceneManager.inst.AddMovesFromFailConfirmation ();
	}
	public void AddGizmoCallback()
	{
		Debug.Log ("AddGizmoCallback");
		GameSceneManager.inst.EnableExtraItem ();
	}

	public void AddBatteryCallback()
	{
		GameSceneManager.inst.BuyEmergencyBattery ();
	}

	public void DestroySelf()
	{
		Destroy (gameObject);
	}
}

/*
 * Turns the battery's recharge countdown into a dial angle and a mm:ss label each frame. The angle
 * is split into step equal steps; a step change whose angle sits just before 180 or 360 arms a
 * flag, and the following step change fires the GainCharge trigger and gainChargeCallback.
 */
using UnityEngine;

public class SunTimer : MonoBehaviour 
{
	[SerializeField] private TextCtrl TimerText;
	[SerializeField] private bool gainChargeMidday = true;
	[SerializeField] private bool gainChargeMidnight = true;
	/// <summary>
	/// The step field sets how many steps make one full turn; degreePerStep is derived from it.
	/// </summary>
	[SerializeField] private int step;
	[SerializeField] private LevelSelectGUI lvl;
	
	[HideInInspector] public float TimeCycle;
	[HideInInspector] public UnityEngine.Events.UnityAction gainChargeCallback;
	
	private int oldStep;
	private int currentStep;
	private float degreePerStep;
	private bool callbackOnNext;


	// Update is called once per frame
	void Update () 
	{
		UpdateTimeVisual();
	}
	
	private void UpdateTimeVisual () 
	{
		float secondsToLeft = InventoryManager.Instance.PlayerInventory.Battery.SecondsUntilNextCharge;
		float secondsPerCharge = InventoryManager.Instance.PlayerInventory.Battery.SecondsPerCharge;
		float secondsFromLastRefilled = secondsPerCharge - secondsToLeft;
		
		// At zero or less the label keeps its last text; TimeSpan.Minutes drops whole hours, so
		// 3700 seconds shows "01:40".
		if (secondsToLeft > 0)
		{
			System.TimeSpan t = System.TimeSpan.FromSeconds(secondsToLeft);
			string printTimerText = string.Format("{0:D2}:{1:D2}", t.Minutes, t.Seconds);
			TimerText.Text = printTimerText;
		}
		
		// Right after a refill the angle is 180; halfway through it reaches 360 and wraps: with
		// 600 seconds per charge and 300 left, 180 + 300 * 360 / 600 = 360, which becomes 0.
		TimeCycle = 180 + (secondsFromLastRefilled * 360 / secondsPerCharge);
		
		TimeCycle %= 360;
		
		// Each step spans degreePerStep degrees of the dial.
		degreePerStep = 360f / step;
		currentStep = Mathf.FloorToInt(TimeCycle / degreePerStep);
		
		if (oldStep != currentStep)
		{
			if (callbackOnNext)
			{
				callbackOnNext = false;
				
				GetComponent<Animator>().SetTrigger("GainCharge");
				
				if (gainChargeCallback != null)
					gainChargeCallback();
			}
			
			if (gainChargeMidday)
			{
				// With step 12 (30 degrees), an angle of 170 arms the flag because 170 + 30 passes
				// 180, and the trigger fires at the next step change.
				if (TimeCycle < 180 && TimeCycle + degreePerStep > 180)
				{
					callbackOnNext = true;
				}
			}
			
			if (gainChargeMidnight)
			{
				if (TimeCycle < 360 && TimeCycle + degreePerStep > 360)
				{
					callbackOnNext = true;
				}
			}
			
			oldStep = currentStep;
		}
	}
	
	public void ForcePlayGainChargeAnimation()
	{
		GetComponent<Animator>().SetTrigger("GainCharge");
	}
	
	public void AnimationEventUpdateBatteryCharge()
	{
		lvl.UpdateBatteryCharge();
	}


	void OnApplicationPause(bool pauseStatus)
	{
		// Runs only when the application resumes, not when it pauses.
		if(!pauseStatus)
			AnimationEventUpdateBatteryCharge();
	}
}

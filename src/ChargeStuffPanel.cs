using System.Collections;
using UnityEngine;

/// <summary>
/// Battery panel of the main stick: the charge count in its "Text" child, a "Bar" of ten steps
/// filled by the charge, and whether the charge is enough to use the stick.
/// </summary>
public class ChargeStuffPanel : MonoBehaviour
{
	private const int BAR_STEPS = 10;
	private const float USING_STEP_TIME = 0.1f;

	private Coroutine barAnimation;

	public void setText()
	{
		Transform textNode = transform.FindChild("Text");
		if (textNode == null)
			return;

		TextCtrl text = textNode.GetComponent<TextCtrl>();
		if (text != null)
		{
			text.Text = InventoryManager.Instance.MainBatteryCharges + "/" + InventoryManager.Instance.MainBatteryMaxCharge;
		}
	}

	/// <summary>
	/// Fills the bar to the given number of steps, from 0 to 10.
	/// </summary>
	public void setShowbar(int bars)
	{
		Transform bar = transform.FindChild("Bar");
		if (bar == null)
			return;

		Vector3 scale = bar.localScale;
		scale.x = (float)Mathf.Clamp(bars, 0, BAR_STEPS) / BAR_STEPS;
		bar.localScale = scale;
	}

	public void updateChargeBar()
	{
		setShowbar(chargesToBars(InventoryManager.Instance.MainBatteryCharges));
	}

	/// <summary>
	/// Marks the panel ready when the battery holds at least the charges the stick needs.
	/// </summary>
	public void SetStatusPanel(int requiredCharges)
	{
		Animator animator = GetComponent<Animator>();
		if (animator != null)
		{
			animator.SetBool("isReady", InventoryManager.Instance.MainBatteryCharges >= requiredCharges);
		}
	}

	public void PlayChargingBattery(int fromCharges, int toCharges, float stepTime)
	{
		playBar(fromCharges, toCharges, stepTime);
	}

	public void PlayUsingBattery(int fromCharges, int toCharges)
	{
		playBar(fromCharges, toCharges, USING_STEP_TIME);
	}

	private void playBar(int fromCharges, int toCharges, float stepTime)
	{
		if (!gameObject.activeInHierarchy)
		{
			setShowbar(chargesToBars(toCharges));
			return;
		}

		if (barAnimation != null)
		{
			StopCoroutine(barAnimation);
		}
		barAnimation = StartCoroutine(runBar(fromCharges, toCharges, stepTime));
	}

	private IEnumerator runBar(int fromCharges, int toCharges, float stepTime)
	{
		int step = toCharges >= fromCharges ? 1 : -1;

		for (int charges = fromCharges; charges != toCharges; charges += step)
		{
			setShowbar(chargesToBars(charges));
			yield return new WaitForSeconds(stepTime);
		}

		setShowbar(chargesToBars(toCharges));
		barAnimation = null;
	}

	private int chargesToBars(int charges)
	{
		int maxCharge = InventoryManager.Instance.MainBatteryMaxCharge;
		if (maxCharge <= 0)
			return 0;

		return charges * BAR_STEPS / maxCharge;
	}
}

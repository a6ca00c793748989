using UnityEngine;

/// <summary>
/// Base of the animated pieces of a popup or screen. The Animator sits on the "Anim" child (or on
/// the element itself); Initialize plays the intro and Destroy the exit, as BasePopup calls them.
/// </summary>
public class Element : MonoBehaviour
{
	protected Animator anim;

	public virtual void Start()
	{
		findAnimator();
	}

	public virtual void Initialize()
	{
		findAnimator();

		if (anim != null)
		{
			anim.SetBool("Initialized", true);
			anim.SetBool("Show", true);
		}
	}

	public void Destroy()
	{
		findAnimator();

		if (anim != null)
		{
			anim.SetBool("Show", false);
		}
	}

	protected void findAnimator()
	{
		if (anim != null)
			return;

		Transform animNode = transform.FindChild("Anim");
		anim = animNode != null ? animNode.GetComponent<Animator>() : null;

		if (anim == null)
			anim = GetComponent<Animator>();
	}
}

using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Swaps the sprite shown on this object by its name in the generic sprite set, on a
/// SpriteRenderer or, when IsUGUI is set, on a uGUI Image. It also carries the GUI state that the
/// game screen plays on it.
/// </summary>
public class SwitchSprite : MonoBehaviour
{
	public bool IsUGUI;

	public string SpriteName { get; private set; }
	public GUIMainState MainState { get; private set; }
	public GUISubState SubState { get; private set; }

	public SwitchSprite()
	{
		MainState = GUIMainState.ActiveIdle;
		SubState = GUISubState.None;
	}

	public void ChangeSprite(string spriteName)
	{
		SpriteName = spriteName;
		Sprite sprite = SpriteManager.GetSpriteByKey(spriteName, SpriteManager.Category.Generic);

		if (IsUGUI)
		{
			Image image = GetComponent<Image>();
			if (image != null)
			{
				image.sprite = sprite;
			}
		}
		else
		{
			SpriteRenderer spriteRenderer = GetComponent<SpriteRenderer>();
			if (spriteRenderer != null)
			{
				spriteRenderer.sprite = sprite;
			}
		}
	}

	public void SetGuiMainState(GUIMainState state)
	{
		MainState = state;
		playState(state.ToString());
	}

	public void SetGuiSubState(GUISubState state)
	{
		SubState = state;
		if (state != GUISubState.None)
		{
			playState(state.ToString());
		}
	}

	private void playState(string trigger)
	{
		Animator animator = GetComponent<Animator>();
		if (animator != null)
		{
			animator.SetTrigger(trigger);
		}
	}
}

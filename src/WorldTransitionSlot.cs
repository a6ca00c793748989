/*
 * Represents one map card: it sets its name, picture and number from a zero-based index and
 * toggles selected or disabled animator states.
 */
using UnityEngine;

public class WorldTransitionSlot : MonoBehaviour {

	public TextMesh Text;

	public SpriteRenderer Picture;

	public string[] MapName;

	public Sprite[] MapPicture;
	
	public int MapNumber;

	private Animator anim;

	// Use this for initialization
	void Start () {

	
	}

	/// <summary>
	/// i indexes MapName and MapPicture, which must be longer than i. The placeholder text stays
	/// when the name is empty, and the picture stays unchanged when the entry is null. Selected and
	/// Disable need the animator found here.
	/// </summary>
	public void SetupPrefab(int i) {

		anim = transform.FindChild("Anim").GetComponent<Animator>();

		MapNumber = i+1;
		
		Text.text = "I need a name";

		if (!string.IsNullOrEmpty(MapName[i])) {
			Text.text = MapName[i];
		}

		if (MapPicture[i]) {
			Picture.sprite = MapPicture[i];
		}

	}
	
	public void Selected(bool b = true) {

		anim.SetBool ("isSelected", b);
	}

	public void Disable() {

		anim.SetTrigger ("Disabled");
	}
}

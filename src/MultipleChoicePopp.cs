/*
 * Popup base holding an array of choice buttons and one close button.
 */
using UnityEngine;
using UnityEngine.UI;

public class MultipleChoicePopp : BasePopup_uGUI {
	public Button[] buttons;
	public Button closeButton;

}

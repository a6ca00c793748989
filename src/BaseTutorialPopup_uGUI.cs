/*
 * Marks uGUI tutorial popups and adds nothing to BasePopup_uGUI.
 */
using UnityEngine;


public class BaseTutorialPopup_uGUI : BasePopup_uGUI
{
}

/*
 * Base for uGUI popups whose visuals are driven by a PlayMaker state machine named PopupState on
 * the same object. Activate and Deactivate set popupActive and send that machine an event, and the
 * blocking and stack helpers pass this object's RectTransform to PopupManager_uGUI.
 */
using UnityEngine;
using System;


[RequireComponent(typeof(PlayMakerFSM))]
public class BasePopup_uGUI : MonoBehaviour
{
    [HideInInspector]
    public event Action deactivateCallback = null;

    [HideInInspector]
    public bool popupActive { get; private set; }

    private PlayMakerFSM baseFSM = null;

    public virtual void Init()
    {
        SetupMainFSM();
    }

    public virtual void Activate()
    {
        popupActive = true;
        gameObject.SetActive(true);

        // The FSM is looked up lazily, so Activate still works if Init was never called.
        if (baseFSM == null) SetupMainFSM();
        
        baseFSM.SendEvent("ActivatePopup");
    }

    public virtual void Deactivate()
    {
        popupActive = false;

        if (baseFSM == null) SetupMainFSM();

        baseFSM.SendEvent("DeactivatePopup");

        // Listeners run after the deactivate event has been sent.
        if (deactivateCallback != null)
        {
            deactivateCallback();
        }
    }

    public void RemovePopupFromAllStacks()
    {
        PopupManager_uGUI.inst.RemovePopupFromAllStacks((RectTransform)transform);
    }

    private void SetupMainFSM()
    {
        baseFSM = GetFSM("PopupState");
    }

    protected PlayMakerFSM GetFSM(string name)
    {
        PlayMakerFSM[] fsms = GetComponents<PlayMakerFSM>();

        // Returns null when no attached FSM has that name.
        return System.Array.Find<PlayMakerFSM>(fsms, (f) => { return f.FsmName == name; });
    }

    public void RegisterBlockingInput()
    {
        PopupManager_uGUI.inst.RegisterBlockingInput((RectTransform)transform);
    }

    public void UnregisterBlockingInput()
    {
        PopupManager_uGUI.inst.UnregisterBlockingInput((RectTransform)transform);
    }
}

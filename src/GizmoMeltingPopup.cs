/*
 * Runs the furnace melting sequence: item icons in the furnace, a melt button, and a gauge that
 * fills while gold pieces are launched. Activate caches widgets, wires button listeners and clears
 * earlier gold. Callers then set item sprites and the start and target gold levels, and pressing
 * melt starts the animation and fires onMeltDelegate. Update eases the level toward the target
 * while the animator is in Melt_loop, calling GotGold each time the integer part rises.
 * FinishSmelt reveals the OK button, whose click invokes onFinishedMeltDelegate and deactivates.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class GizmoMeltingPopup : BasePopup_uGUI
{
    public delegate void OnMeltDelegate();

    public delegate void OnFinishMeltDelegate();

    [SerializeField]
    private GoldShooter GoldFactory;
    [SerializeField]
    private GameObject NumberGroup_UGUI;
    [SerializeField]
    private Button okButton;

    /// <summary>
    /// Bounds in seconds for the melt duration, which SetGoldProgressLevel derives from the gold
    /// gained.
    /// </summary>
    [SerializeField]
    private float minDuration = 4.0f;
    [SerializeField]
    private float maxDuration = 6.0f;

    private List<Image> itemSprites;
    private Image progressImage;
    private RectTransform progressCapImage;
    private Button meltButton;
    private Button closeButton;

    private Animator animator;

    /// <summary>
    /// Gold level as a float: the integer part counts whole pieces produced, and the fraction is
    /// the gauge fill.
    /// </summary>
    private float currentGoldProgress;
    private float startGoldProgress;
    private float targetGoldProgress;
    private float progress;
    private float duration = 2.0f;
    /// <summary>
    /// True while no melt is running; Update only calls FinishSmelt when this is false, so the
    /// finish sequence does not repeat every frame.
    /// </summary>
    private bool waitingToClose = false;

    public OnMeltDelegate onMeltDelegate;
    public OnFinishMeltDelegate onFinishedMeltDelegate;
    private GoldGainedPopup goldGainedPopup;

    private void Awake()
    {
        itemSprites = new List<Image>();
    }

    public override void Activate()
    {
        base.Activate();
        // Set before any melt starts, so Update does not run FinishSmelt on an idle popup whose
        // level already equals the target.
        waitingToClose = true;
        Transform itemGrpTrans = transform.Find("RootContainer/FurnaceGrp/Furnace/itemGrp");
        int itemCount = itemGrpTrans.childCount;
        itemSprites.Clear();
        for (int i = 0; i < itemCount; ++i)
        {
            itemSprites.Add(itemGrpTrans.GetChild(i).GetComponent<Image>());
        }

        Transform gauge = transform.Find("RootContainer/FurnaceGrp/gaugeGrp/gauge");
        progressImage = gauge.GetComponent<Image>();
        progressCapImage = gauge.FindChild("gaugeCap").GetComponent<RectTransform>();

        Transform meltButtonObj = transform.Find("RootContainer/meltButton");
        meltButtonObj.gameObject.SetActive(true);
        meltButton = meltButtonObj.GetComponent<Button>();
        // Listeners added here are removed in Deactivate, so repeated activations do not stack
        // duplicate handlers.
        meltButton.onClick.AddListener(OnMelt);

        Transform closeButtonObj = transform.Find("RootContainer/ButtonClose");
        closeButtonObj.gameObject.SetActive(true);
        closeButton = closeButtonObj.GetComponent<Button>();
        closeButton.onClick.AddListener(Deactivate);

        GoldFactory.ClearGold();
        ResetGoldCounterSprite();

        animator = GetComponentInChildren<Animator>();
        okButton.GetComponent<Animator>().SetTrigger("Hide");
        okButton.onClick.AddListener(OnCloseCallback);
    }

    public override void Deactivate()
    {
        meltButton.onClick.RemoveListener(OnMelt);
        closeButton.onClick.RemoveListener(Deactivate);
        okButton.onClick.RemoveListener(OnCloseCallback);
        base.Deactivate();
    }

    /// <summary>
    /// Update the progress bar based on number of gold collected.
    /// </summary>
    private void Update()
    {
        // Once the target is reached, FinishSmelt runs a single time; waitingToClose stays true
        // until the melt button is next pressed.
        if (currentGoldProgress >= targetGoldProgress)
        {
            if (!waitingToClose) FinishSmelt();
            return;
        }

        AnimatorStateInfo animatorInfo = animator.GetCurrentAnimatorStateInfo(0);

        // Integer part before this frame's advance, compared below to detect a newly completed
        // piece.
        int oldProgress = (int)currentGoldProgress;

        // The level only advances while layer 0 of the animator is in the Melt_loop state, so the
        // start animation plays out first.
        if (animatorInfo.IsName("Melt_loop"))
        {
            if(currentGoldProgress < targetGoldProgress)
            {
                progress += Time.deltaTime / duration;
                // Flash speed stays at 1 for the first half, then falls to 0: progress 0.75 gives
                // (1 - 0.75) * 2 = 0.5.
                float speed = Mathf.Clamp01((1 - progress) * 2);
                animator.SetFloat("FlashSpeed", speed);
                currentGoldProgress = MoveFunc(startGoldProgress, targetGoldProgress, progress);
            }
        }

        int progInt = (int)currentGoldProgress;
        // Only the fractional part fills the gauge: with a gauge height h, a level of 2.4 gives
        // fill 0.4 and a cap anchored y of 0.4h - h = -0.6h.
        progressImage.fillAmount = (currentGoldProgress - progInt);

        float capPosY = (currentGoldProgress - progInt) * progressImage.rectTransform.rect.height - progressImage.rectTransform.rect.height;
        progressCapImage.anchoredPosition = new Vector2(0, capPosY);

        // At most one GotGold per frame; if a piece completes in the same frame as the target is
        // reached, FinishSmelt runs next frame through the guard at the top.
        if (progInt > oldProgress)
        {
            GotGold();
        }
        else if (currentGoldProgress >= targetGoldProgress)
        {
            currentGoldProgress = targetGoldProgress;
            FinishSmelt();
        }
    }

    public int GetCurrentGoldStackSize()
    {
        return (int)currentGoldProgress;
    }

    private void GotGold()
    {
        GoldFactory.MakeGold();
        animator.SetTrigger("MakeGold");
    }

    private void FinishSmelt()
    {
        Debug.Log("FinishSmelt");
        waitingToClose = true;
        animator.SetTrigger("EndLoop");
        animator.SetTrigger("SummarizeGoldText");
        okButton.GetComponent<Animator>().SetTrigger("Show");
    }

    private void ResetGoldCounterSprite()
    {
        Transform firstDigit = transform.Find("RootContainer/FurnaceGrp/Number");

        firstDigit.FindChild("firstdigit").GetComponent<Image>().sprite = SpriteManager.GetSpriteByKey("GoldNum_1", SpriteManager.Category.Generic);
        firstDigit.FindChild("seconddigit").GetComponent<Image>().sprite = null;
    }

    private void OnCloseCallback()
    {
        if (onFinishedMeltDelegate != null)
        {
            onFinishedMeltDelegate.Invoke();
        }

        Deactivate();
    }

    public void SetOnMeltCallback(OnMeltDelegate callback)
    {
        onMeltDelegate = callback;
    }

    public void SetOnFinishMeltCallback(OnFinishMeltDelegate callback)
    {
        onFinishedMeltDelegate = callback;
    }

    /// <summary>
    /// Hides the melt and close buttons and clears waitingToClose, so Update will finish the melt
    /// once the level reaches the target.
    /// </summary>
    public void OnMelt()
    {
        meltButton.GetComponent<Animator>().SetTrigger("Hide");
        closeButton.GetComponent<Animator>().SetTrigger("Hide");
        animator.SetTrigger("StartMelt");
        waitingToClose = false;

        if (onMeltDelegate != null)
        {
            onMeltDelegate();
        }
    }

    /// <summary>
    /// Don't for get to reset itemSprites first
    /// </summary>
    public void SetItemSprite(int itemIndex, string icon)
    {
        itemSprites[itemIndex].color = Color.white;
        itemSprites[itemIndex].sprite = SpriteManager.GetSpriteByKey(icon, SpriteManager.Category.Item);
    }

    /// <summary>
    /// items.Count must not exceed the slot count cached in Activate; slots with no item stay
    /// transparent after ClearItemSprites.
    /// </summary>
    public void SetItemSprites(List<Inventory.Item> items)
    {
        ClearItemSprites();

        for (int i = 0; i < items.Count; ++i)
        {
            SetItemSprite(i, items[i].IconSprite);
        }
    }

    private void ClearItemSprites()
    {
        foreach (Image itemImage in itemSprites)
        {
            itemImage.color = new Color(0, 0, 0, 0);
        }
    }

    /// <summary>
    /// Duration is one second per unit of gold gained, clamped to the serialized bounds: with the
    /// defaults, 0 to 3 gives 4s and 0 to 10 gives 6s.
    /// </summary>
    public void SetGoldProgressLevel(float currentProgress, float targetProgress)
    {
        startGoldProgress = currentProgress;
        currentGoldProgress = currentProgress;
        targetGoldProgress = targetProgress;
        duration = Mathf.Clamp(targetGoldProgress - startGoldProgress, minDuration, maxDuration);
        progress = 0.0f;
    }

    /// <summary>
    /// Quadratic ease-out from val1 to val2: with 0, 10 and t = 0.5 it gives -(10 * 0.5 * -1.5) =
    /// 7.5, reaching val2 at t = 1.
    /// </summary>
    private float MoveFunc(float val1, float val2, float t)
    {
        t = Mathf.Clamp01(t);
        return -((val2 - val1) * t * (t - 2)) + val1;
    }

    /// <summary>
    /// Slope of MoveFunc with respect to t, which is zero at t = 1.
    /// </summary>
    private float MoveFuncFirstDerivative(float val1, float val2, float t)
    {
        return 2 * (t - 1) * (val1 - val2);
    }

    /// <summary>
    /// Draws the gold count as digit sprites on children from index 1 onward and leaves child 0
    /// untouched; a count of 12 uses GoldNum_1 and GoldNum_2.
    /// </summary>
    private void updateSpriteNumber()
    {
        string numstr = GetCurrentGoldStackSize().ToString();

        // hide all digits first
        for (int i = 1; i < NumberGroup_UGUI.transform.childCount; ++i)
        {
            Transform numObj = NumberGroup_UGUI.transform.GetChild(i);
            Image img = numObj.GetComponent<Image>();
            img.color = new Color(0, 0, 0, 0);
        }

        int index = 1;
        for (int i = 0; i < numstr.Length; ++i)
        {
            Transform numObj = NumberGroup_UGUI.transform.GetChild(index);
            numObj.gameObject.SetActive(true);
            Image img = numObj.GetComponent<Image>();
            img.color = Color.white;
            img.sprite = SpriteManager.GetSpriteByKey("GoldNum_" + numstr[i], SpriteManager.Category.Generic);
            ++index;
        }
    }

    public void StartFlashing()
    {
        animator.SetTrigger("Flash");
    }
}

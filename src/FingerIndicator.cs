/*
 * Controls an on-screen finger hint. SetupSceneObject binds the object, scales it and hides it.
 * PlayIndicator shows it and fires a hold animation chosen by the time limit. Update hides it
 * again once the Animator reaches Finish, with the isIdle flag linking those two calls.
 * SetupSceneObject must run before any other method, since the others use the bound object.
 */
using GameScenes.Data.GameObject.Cubes;
using GameScenes.Data.GameObject;
using GameScenes.Data.GameObject.Portal;
using GameScenes.Data;
using UnityEngine;

public class FingerIndicator
{
    private const int TIMELIMITATION_DEFAULT = 1;
    private const int TIMELIMITATION_WITH1BOOSTER = 2;
    private const int TIMELIMITATION_WITH2BOOSTER = 3;

    private Transform indicatorObj;
    private Animator anim;
    private bool isIdle = true;

	public FingerIndicator ()
	{
	}

    public void SetPosition(Vector2 position)
    {
        if (indicatorObj != null)
        {
            indicatorObj.position = new Vector3(position.x, position.y, indicatorObj.position.z);
        }
    }

    public void SetupSceneObject(Transform indicatorObject)
    {
        indicatorObj = indicatorObject;
        anim = indicatorObj.GetComponentInChildren<Animator>();
        float scaleNum;
        if (Screen.dpi == 0)
            scaleNum = 326;
        else
            scaleNum = Screen.dpi;
        // Scale is inversely proportional to screen DPI, and dpi 0 falls back to 326. Example: dpi
        // 480 gives 320/480 ≈ 0.67.
        var scale = 320f / scaleNum;
        indicatorObj.localScale = new Vector3(1f * scale, 1f * scale, 1f);
        ShowIndicator(false);
    }

    public void ShowIndicator(bool show)
    {
        indicatorObj.gameObject.SetActive(show);
    }

    public void PlayIndicator(int timeLimitation)
    {
        // A value of -1 means no indicator, and nothing happens.
        if (timeLimitation != -1)
        {
            ShowIndicator(true);
            // A hold starts only from Idle, so a call during a running animation just keeps the
            // object visible. Values other than 1 to 3 clear isIdle but fire no trigger.
            if (anim.GetCurrentAnimatorStateInfo(0).IsName("Idle"))
            {
                isIdle = false;
                switch (timeLimitation)
                {
                    case TIMELIMITATION_DEFAULT:
                        anim.SetTrigger("Hold1Sec");
                        break;
                    case TIMELIMITATION_WITH1BOOSTER:
                        anim.SetTrigger("Hold2Sec");
                        break;
                    case TIMELIMITATION_WITH2BOOSTER:
                        anim.SetTrigger("Hold3Sec");
                        break;
                }
            }
        }
    }

    public void ResetIndicator()
    {
        ShowIndicator(false);
        if (anim != null)
            anim.CrossFade("Idle", 0f);
    }

    public void Update()
    {
        if (!isIdle)
        {
            if (anim.GetCurrentAnimatorStateInfo(0).IsName("Finish"))
            {
                isIdle = true;
                ShowIndicator(false);
            }
        }
    }
}

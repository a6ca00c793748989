/*
 * Shows the level's objective on a centred paper popup at the start of play, then flies each
 * objective sprite to its slot in the game GUI. Start fills the paper from the selected level
 * data, cloning one sprite per target, and starts SetupFlyingObjective. After a delay, that
 * coroutine animates the sprites one by one and records each Transition in transistions under the
 * sprite's index. Update polls those transitions, hides each finished sprite and reveals the
 * matching GUI objective; once the coroutine has finished and no transitions remain, it zeroes the
 * destroy delay. A press skips all of this by despawning the popup and revealing every objective
 * at once.
 */
using GameScenes;
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using TALLANOR;
using PathologicalGames;

public class IntroFlyerPopup : SnapCenterPopup
{
    /// <summary>
    /// Seconds the popup waits before the first sprite flies; the next constant is the gap between
    /// later launches.
    /// </summary>
    private const float DELAY_PLAY_COLLECTIVE_FLYER = 2f;
    private const float DELAY_FlYING_PER_COLLECTIVE = 0.1f;

    public Transform titleText;
    public Transform objText;
    /// <summary>
    /// Hidden prototype for objective sprites. Each clone takes its parent, scale and y/z from it,
    /// and needs Anim/Sprite and Anim/Glittering children and a Transition component.
    /// </summary>
    public Transform objSpriteTemplate;

    TALRORALevelData levelData;
    /// <summary>
    /// Clones are kept in creation order, so index i is the sprite for levelData.targetType[i].
    /// That index is the key passed to GUIManager, both for the panel slot and for ShowObjective.
    /// </summary>
    List<Transform> objectTransfroms;

    System.Random rand;
    /// <summary>
    /// Maps a sprite index to its running fly animation; entries leave once the animation stops.
    /// </summary>
    Dictionary<int, Transition> transistions;
    /// <summary>
    /// Set only after the coroutine has launched every sprite, so Update does not end the popup
    /// during the gaps between launches.
    /// </summary>
    bool isAllObjectivePlay;

    /// <summary>
    /// Ease names are picked at random, one for each easing argument; rand.Next(0, 2) yields index
    /// 0 or 1.
    /// </summary>
    string[] ANIM_EASE_LIST = new string[]
    {
        "EaseInCirc",
        "EaseInSine"
    };

    public IntroFlyerPopup()
    {
    }

    // Init is called once the instance is created
    public override void Init(string param)
    {
        base.Init(param);
    }

    // Use this for initialization
    public override void Start()
    {
        base.Start();
        isAllObjectivePlay = false;

        objectTransfroms = new List<Transform>();
        transistions = new Dictionary<int, Transition>();
        rand = new System.Random();

        // The cast assumes the selected level is a TALRORALevelData; any other type throws here.
        levelData = (TALRORALevelData)LevelDataManager.GetSelectedLevelData();

        objText.gameObject.SetActive(false);
        objSpriteTemplate.gameObject.SetActive(false);
        // These objectives get one sprite per entry in targetNumber. Every other objective passes
        // a count of 1, though ReachScore clones no sprite at all.
        if (levelData.objective == TALRORALevelData.OBJECTIVE.DestroyCube
            || levelData.objective == TALRORALevelData.OBJECTIVE.DefeatBoss
            || levelData.objective == TALRORALevelData.OBJECTIVE.DropToBottom
            || levelData.objective == TALRORALevelData.OBJECTIVE.Multiple)
        {
            this.SetupPaperElements(levelData.targetNumber.Count);
        }
        else
        {
            this.SetupPaperElements(1);
        }

        toShow = true;
        AudioManager.inst.PlaySound((int)SFX.POPUP1, 0);
        GameSceneManager.inst.SetShowGUI(true);

        // GAME_INTRO_FINISHED is pushed as soon as the popup starts, not when the sprites have
        // landed.
        MessageData m = new MessageData()
        {
            To = MessageDefinition.GAMESCENE_MANAGER,
            From = MessageDefinition.POPUP_MANAGER,
            EventType = (int)MessageEvent.GAME_INTRO_FINISHED
        };
        SceneManager.inst.PushMessageData(m);

        // With no sprites cloned, as for ReachScore, the coroutine only waits and then sets
        // isAllObjectivePlay.
        StartCoroutine(SetupFlyingObjective());
    }

    // Update is called once per frame
    public override void Update()
    {
        base.Update();

        // Finished keys are collected first and removed afterwards, because a dictionary cannot be
        // modified while it is being enumerated.
        List<int> removeList = new List<int>();
        foreach (KeyValuePair<int, Transition> pair in transistions)
        {
            if (!AnimationDriver.IsMoving(pair.Value))
            {
                pair.Value.gameObject.SetActive(false);
                GUIManager.inst.ShowObjective(pair.Key);
                removeList.Add(pair.Key);
            }
        }

        foreach (int key in removeList)
        {
            transistions.Remove(key);

            // This is checked only when an entry is removed, so the destroy delay drops to zero in
            // the frame the last landed sprite is cleared.
            if (transistions.Count == 0 && isAllObjectivePlay)
            {
                DelayPopupDestroy = 0f;
            }
        }
        removeList.Clear();
    }

    // control's key down input
    public override bool ProcessInput(bool pressed, bool hold, bool released, Ray ray)
    {
        if (toDestroy == true)
        {
            return false;
        }

        // Any press ends the intro early, and every objective slot 0..Count-1 is shown at once
        // instead of waiting for its sprite.
        if (pressed)
        {
            PopupInSceneManager.inst.DespawnPopup(this);
            StopCoroutine(SetupFlyingObjective());

            for (int i = 0; i < objectTransfroms.Count; i++)
            {
                GUIManager.inst.ShowObjective(i);
            }
        }

        // Input is never reported as consumed.
        return false;
    }

    private void SetupPaperElements(int objCount)
    {
        switch (levelData.objective) {
            case TALRORALevelData.OBJECTIVE.ReachScore:
                objText.gameObject.SetActive(true);
                string scoreStr = levelData.scoreTarget[0].ToString("N0", Localization.ci);
                objText.GetComponent<TextCtrl>().Text = scoreStr;

                titleText.GetComponent<TextCtrl>().Text = Localization.T("IntroScore");
                break;
            case TALRORALevelData.OBJECTIVE.DestroyGel:
                titleText.GetComponent<TextCtrl>().Text = Localization.T("IntroMud");
                CloneObjectiveSprite(0f, "Objective_Mud");
                break;
            case TALRORALevelData.OBJECTIVE.DropToBottom:
                titleText.GetComponent<TextCtrl>().Text = Localization.T("IntroDrop");
                // Sprites are spaced 100 units apart and centred on x=0. For 3 targets startPos is
                // -100, giving x = -100, 0, 100; for 1 target x is 0.
                float posDistance = 100;
                float startPos = -posDistance * (objCount - 1) * 0.5f;
                for (int i = 0; i < objCount; i++)
                {
                    CloneObjectiveSprite(startPos + posDistance * i, "Objective_" + levelData.targetType[ i ], true);
                }
                break;
            case TALRORALevelData.OBJECTIVE.DestroyCube:
            case TALRORALevelData.OBJECTIVE.DefeatBoss:
            case TALRORALevelData.OBJECTIVE.Multiple:
                // The title is IntroOrder for DestroyCube and Multiple and IntroBoss for
                // DefeatBoss; the layout is the same centred row as DropToBottom.
                titleText.GetComponent<TextCtrl>().Text = (levelData.objective == TALRORALevelData.OBJECTIVE.DestroyCube
                    || levelData.objective == TALRORALevelData.OBJECTIVE.Multiple)
                    ? Localization.T("IntroOrder") : Localization.T("IntroBoss");
                posDistance = 100;
                startPos = -posDistance * (objCount - 1) * 0.5f;
                for (int i = 0; i < objCount; i++)
                {
                    CloneObjectiveSprite(startPos + posDistance * i, "Objective_" + levelData.targetType[ i ], true);
                }
                break;
        }
    }

    private void CloneObjectiveSprite(float posX, string spriteName, bool doGlittering = false)
    {
        // The clone is placed beside the template under the same parent and activated, since the
        // template itself was hidden in Start.
        Transform cloneSprite = Instantiate(objSpriteTemplate) as Transform;
        cloneSprite.parent = objSpriteTemplate.parent;
        cloneSprite.localScale = objSpriteTemplate.localScale;
        cloneSprite.localPosition = new Vector3(
            posX,
            objSpriteTemplate.localPosition.y,
            objSpriteTemplate.localPosition.z);
        cloneSprite.gameObject.SetActive(true);

        //bad naming backward compatible
        if (spriteName == "Objective_TargetTile1")
        {
            // Requests for the TargetTile1 key are served by the mud sprite.
            spriteName = "Objective_Mud";
        }
        
        cloneSprite.FindChild("Anim").FindChild("Sprite").GetComponent<SpriteRenderer>().sprite = SpriteManager.GetSpriteByKey(spriteName, SpriteManager.Category.Generic);

        Transform glittering = cloneSprite.FindChild("Anim").FindChild("Glittering");
        if (doGlittering)
        {
            // Random.Range with int arguments excludes the upper bound, so the glitter lands at x
            // in -35..34 and y in 25..89.
            glittering.localPosition = new Vector3(UnityEngine.Random.Range(-35, 35), UnityEngine.Random.Range(25, 90), glittering.localPosition.z);
        }
        else
        {
            glittering.gameObject.SetActive(false);
        }

        objectTransfroms.Add(cloneSprite);
    }

    private IEnumerator SetupFlyingObjective()
    {
        yield return new WaitForSeconds(DELAY_PLAY_COLLECTIVE_FLYER);

        // Sets the launch order of sprite indices. With 3 sprites it is 0, 2, 1, so the two outer
        // sprites leave before the middle one.
        int[] flyOrder = FlyerObjectQueue(objectTransfroms.Count);
        for (int i = 0; i < objectTransfroms.Count; i++)
        {
            // GetObjectCubePositionInPanel returns a nullable, and .Value throws if it has no
            // position for that index.
            Vector3 flyTarget = GUIManager.inst.GetObjectCubePositionInPanel(flyOrder[ i ]).Value;

            Vector2 easeRand = new Vector2(rand.Next(0, ANIM_EASE_LIST.Length), rand.Next(0, ANIM_EASE_LIST.Length));

            float distance = MathUtils.GetDistanceBetweenPosition(objectTransfroms[ flyOrder[ i ] ].localPosition, flyTarget);
            // Travel time grows with distance and is then divided by 1.5; for example, 0.9 s
            // becomes 0.6 s.
            float movingTime = PhysicsUtil.GetTimeFromDistance(distance);
            movingTime /= 1.5f;// multiply force
            Transition objTransition = objectTransfroms[ flyOrder[ i ] ].GetComponent<Transition>();
            // The sprite lands 23 units below its slot at z -50 and shrinks to half size, with one
            // random ease for each easing argument.
            AnimationDriver.SetupMovingAndScalingSpriteEaseXYZ(objTransition,
                new Vector3(flyTarget.x, flyTarget.y - 23, -50f),
                new Vector3(0.5f, 0.5f, 1f),
                movingTime,
                MathUtils.GetEaseEquationByName(ANIM_EASE_LIST[ (int)easeRand.x ]),
                MathUtils.GetEaseEquationByName(ANIM_EASE_LIST[ (int)easeRand.y ]));

            // down counter & show baord when animation is done!
            transistions.Add(flyOrder[ i ], objTransition);

            yield return new WaitForSeconds(DELAY_FlYING_PER_COLLECTIVE);
        }

        isAllObjectivePlay = true;
    }

    /// <summary>
    /// Gives the order in which sprite indices launch. A count of 1 gives {0}, since new int[1]
    /// holds a single zero; any count outside 1 to 4, including 0, gets {0, 1, 2, 3}.
    /// </summary>
    private int[] FlyerObjectQueue(int count)
    {
        int[] order;
        switch (count)
        {
            case 1:
                order = new int[ 1 ];
                break;
            case 2:
                order = new int[] { 0, 1 };
                break;
            case 3:
                order = new int[] { 0, 2, 1 };
                break;
            case 4:
                order = new int[] { 0, 2, 1, 3 };
                break;
            default:
                order = new int[] { 0, 1, 2, 3 };
                break;
        }
        return order;
    }

}

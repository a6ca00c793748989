//-- imports
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using System.Linq;

public class GUIManager : MonoBehaviour
{
	/// <summary>
	/// Sentinel slot index for the extra item slot. GetItemButton and SetLockedSlot check for it
	/// instead of indexing itemSlotButtons or itemsInSlots. UseExtraSlotItem stores it in
	/// stuffIndexToConsume, so ConsumeStuff and CancelButtonSelection reach the extra slot through
	/// the same path as the regular slots.
	/// </summary>
	const int EXTRA_SLOT_INDEX = int.MaxValue;

	public Transform noMovePrefab;
	public Transform topGUI;
	public Transform bottomGUI;
	public Transform stuffDescription;

	public Transform[] blenderPrefabs;
	public Transform[] iceBlenderPrefabs;
	public Animator EvilHourGlass;
	public Transform HourGlassObj;

	public Color blinkingBarColor;

	public Transform ObjectiveDisplay;
	public Transform TargetScoreDisplay;
	[HideInInspector]
	public bool IsOnStuffOverlay = false;

	[SerializeField]
	private Animation MoveReminderAnimation;

	[SerializeField]
	private Transform GoldIdolIcon;

	[SerializeField]
	private Transform DiamondIdolIcon;

	public TALLANOR.Button2D ButtonPause;
	public TALLANOR.Button2D plusButton;
	public TALLANOR.Button2D goldButton;

	public ChargeStuffPanel ChargePanel;

	public TextCtrl ChargePriceText;

	TALLANOR.Button failButton;
	TALLANOR.Button successButton;
	TextCtrl scoreText;
	TextCtrl moveText;

	TextCtrl levelText;
	Transition noMoveTrans;

	bool isPlayingReset = false;

	SpriteRenderer scoreBar;
	bool timeTick;

	bool isWeb;

	int currentMove = 0;

	/// <summary>
	/// targetText, objAnimator and objParticle are parallel lists with one entry per visible
	/// objective. Start fills them in objective1..objective4 order, so index i in all three matches
	/// target i in selectedLevelData and GameTarget. For ReachScore levels they stay empty.
	/// </summary>
	List<TextCtrl> targetText;
	List<Animator> objAnimator;

	private List<ParticleSystem> objParticle;

	/// <summary>
	/// Static handle to the instance, assigned in Start. Other code (and SetupItemButtons itself)
	/// reaches the GUI through it, so it is null until Start has run.
	/// </summary>
	public static GUIManager inst;
	bool isPlayingBonus = false;
	
	/// <summary>
	/// Smoothed fraction of the constraint that Update derives from barpercent. It rises at most
	/// 1.0 per second toward a higher value and drops to a lower value at once. In TimeAttack
	/// levels the displayed seconds are computed from it, not from the raw constraint.
	/// </summary>
	float lastBarpercent = 1;
	
	TALLANOR.StarGauge starGauge;
	
	/// <summary>
	/// Objective sprites in objective order. GetObjectivePanelMainState and
	/// GetObjectivePanelSubState read it with a 1-based number. ShowGoalReminder walks it to start
	/// reminder animations.
	/// </summary>
	List<SwitchSprite> _goalObjectiveSpriteList;
	
	Animator _topGuiAnimator;
	Animator _buttomGuiAnimator;
	Animator _topGuiGuage1;
	
	List<BoosterTypeDef> gameplayBoosterList;
	
	List<TALLANOR.ButtonBooster> gameBoosterButtonList;
	
	TALRORALevelData selectedLevelData;
	

	/// <summary>
	/// Last main and sub states confirmed by CheckTransitionIsAvaliableForMainState and
	/// CheckTransitionIsAvaliableForSubState. They change only when the animator is found in a
	/// transition one frame after the parameter is set.
	/// </summary>
	public GUIMainState TopGUIMainState{get;private set;}
	public GUIMainState ButtomGUIMainState{get;private set;}
	public GUISubState TopGUISubState{get;private set;}
	public GUISubState ButtomGUISubState{get;private set;}
	public bool SwitchIceBlender{get;set;}  	

	[HideInInspector]
	public bool IsBoosterAimReady = true;

	/// <summary>
	/// showTargetCubeCountList holds the counts currently displayed and showTargetCubeDecuctList
	/// the counts to animate toward. UpdateTargetPanelNumber runs a text animation wherever the two
	/// differ. The deduct list is cleared only by UpdateBoosterDataAndGui and then appended by
	/// SetupDisplayTargetPanelNumber, so index i lines up with target i only when that order holds.
	/// </summary>
	List<int> showTargetCubeCountList;
	List<int> showTargetCubeDecuctList;

	bool isDisableBoosterButton = false;

	Transform objective1;
	Transform objective2;
	Transform objective3;
	Transform objective4;

	private int collectStateHash;

	/// <summary>
	/// Slot buttons found under BottomGUI/Anim/ItemGrp, with itemsInSlots parallel to them. Slot 0
	/// is kept for the single stick; later slots hold consumables. stickCharges is a local copy of
	/// the main battery charge: it is loaded in SetupItemButtons, lowered by DischargedStick and
	/// raised by AddStickCharges.
	/// </summary>
	TALLANOR.Button2D[] itemSlotButtons;
	Inventory.Item[] itemsInSlots;
	int stickCharges;
	TextCtrl stickChargeIndicatorText;
	Animation stickHighlightAnim;

	/// <summary>
	/// Highlight animations for slots 1 and up only, so slot k maps to stuffHighlightAnim[k - 1].
	/// Slot 0 has its own field, stickHighlightAnim.
	/// </summary>
	List<Animation> stuffHighlightAnim;

	System.Random rand;

	public int GetStickCharges()
	{
		return stickCharges;
	}
	
	/// <summary>
	/// Non-null while the emergency battery popup spawned by TriggerEmergencyBattery is open.
	/// Update refreshes its timer only in that state. RefillBattery and OnCloseButtonForBattery
	/// clear it.
	/// </summary>
	private FailConfirmationPopup emergencyBatteryPopup;
	private TextCtrl moveTextLabel;
	private TextCtrl scoreTextLabel;
	private Transform emergencyBatteryIcon;
	
	/// <summary>
	/// Effect objects that PlaySmallBatteryFx and PlayLargeBatteryFx restart by toggling them off
	/// and on.
	/// </summary>
	[SerializeField]
	private GameObject SmallBatteryObj;
	[SerializeField]
	private GameObject LargeBatteryObj;
	
	/// <summary>
	/// Layout tables for the objective icons. ObjectiveNPos holds the N local positions used when a
	/// level has N targets, so each array needs at least N entries.
	/// </summary>
	[SerializeField]
	private Vector2[] Objective1Pos;
	
	[SerializeField]
	private Vector2[] Objective2Pos;
	
	[SerializeField]
	private Vector2[] Objective3Pos;
	
	[SerializeField]
	private Vector2[] Objective4Pos;

	Animation stuffDescriptionAnimation;

	#region MonoBehaviourMethods

	// Use this for initialization
	void Start()
	{
		inst = this;

		// Shared random source for PlayGizmoHighLight's choice of which consumable slot to
		// highlight.
		rand = new System.Random();

		// Both GUI bars are recorded as flown out until SetShowGUI or another SetGuiMainState call
		// confirms a transition.
		TopGUIMainState = GUIMainState.FlyOut;
		ButtomGUIMainState = GUIMainState.FlyOut;
		selectedLevelData = (TALRORALevelData)LevelDataManager.GetSelectedLevelData();
		
		_goalObjectiveSpriteList = new List<SwitchSprite>();
		
		
		topGUI = transform.FindChild("TopGUI").FindChild("Anim");
		_topGuiAnimator = topGUI.GetComponent<Animator>();
		
		Transform t = transform.FindChild("TopGUI");
		// Anchors the top bar at the horizontal center and top edge of the screen in scaled units.
		// For example, a 1080x1920 screen with APP_SCALE 2 gives (270, 960). The bottom bar below
		// is centered the same way at y = 0.
		t.position = new Vector3(Screen.width / Main.APP_SCALE / 2.0f, Screen.height / Main.APP_SCALE, t.position.z);
		
		bottomGUI = transform.FindChild("BottomGUI").FindChild("Anim");
		Transform u = transform.FindChild("BottomGUI");
		u.position = new Vector3(Screen.width / Main.APP_SCALE / 2.0f, 0.0f, u.position.z);
		_buttomGuiAnimator = bottomGUI.GetComponent<Animator>();

		_topGuiGuage1 = topGUI.FindChild("RightPanel/MoveDisplay").FindChild("Anim").GetComponentInChildren<Animator>();

		scoreText = topGUI.FindChild("RightPanel/ScoreDisplay/ScoreText").GetComponent<TextCtrl>();

		moveText = topGUI.FindChild("RightPanel/MoveDisplay/Anim/Text").GetComponent<TextCtrl>();
		
		levelText = topGUI.FindChild("MidPanel/LevelBar").GetComponentInChildren<TextCtrl>();
		levelText.Text = selectedLevelData.name;
		
		starGauge = topGUI.FindChild("LeftPanel/StarGrp").GetComponent<TALLANOR.StarGauge>();
		// The star gauge takes the level's full score thresholds. Update later feeds it the raw
		// score, and Update's score-bar math reads scoreTarget[2], so three thresholds are
		// expected.
		starGauge.Init(selectedLevelData.scoreTarget.ToArray());
		starGauge.SetStartLevel();
		
		targetText = new List<TextCtrl>();
		objAnimator = new List<Animator>();
		objParticle = new List<ParticleSystem>();

		moveTextLabel = topGUI.FindChild("RightPanel/MoveDisplay/Text").GetComponent<TextCtrl>();
		scoreTextLabel = topGUI.FindChild("RightPanel/ScoreDisplay/Text").GetComponent<TextCtrl>();

		moveTextLabel.Text = Localization.T("GameSceneMovesText");
		scoreTextLabel.Text = Localization.T("GameSceneScoreText");
		// Objective panel setting
		float objectiveZ = topGUI.FindChild("MidPanel/ObjectiveDisplay").FindChild("Objective1").localPosition.z;
		Transform objectiveDisplay = topGUI.FindChild("MidPanel/ObjectiveDisplay");
		objective1 = objectiveDisplay.FindChild("Objective1");
		objective2 = objectiveDisplay.FindChild("Objective2");
		objective3 = objectiveDisplay.FindChild("Objective3");
		objective4 = objectiveDisplay.FindChild("Objective4");
		SwitchSprite sw;
		// Picks the objective layout from the level type. ReachScore hides the panel. DestroyGel
		// uses a single "Mud" icon. DropToBottom supports one or two targets. DestroyCube,
		// DefeatBoss and Multiple support one to four. Any other target count adds nothing, which
		// leaves the parallel lists empty.
		if(selectedLevelData.objective == TALRORALevelData.OBJECTIVE.ReachScore)
		{
			objectiveDisplay.gameObject.SetActive(false);
		}
		else if(selectedLevelData.objective == TALRORALevelData.OBJECTIVE.DestroyGel)
		{
			objective1.localPosition = new Vector3(this.Objective1Pos[0].x, this.Objective1Pos[0].y, objectiveZ);
			sw = objective1.FindChild("Anim").FindChild("Sprite").GetComponent<SwitchSprite>();
			sw.ChangeSprite("Mud");
			targetText.Add(objective1.FindChild("Anim").FindChild("Text").GetComponent<TextCtrl>());
			objAnimator.Add(objective1.FindChild("Anim").GetComponent<Animator>());
			objParticle.Add(objective1.FindChild("Anim").FindChild("Particle_Firework").GetComponent<ParticleSystem>());
			_goalObjectiveSpriteList.Add(objective1.FindChild("Anim").FindChild("Sprite").GetComponent<SwitchSprite>());
		}
		else if(selectedLevelData.objective == TALRORALevelData.OBJECTIVE.DropToBottom)
		{
			SwitchSprite sprite = objective1.FindChild("Anim").FindChild("Sprite").GetComponent<SwitchSprite>();
			if(selectedLevelData.targetNumber.Count == 1)
			{
				objective1.localPosition = new Vector3(this.Objective1Pos[0].x, this.Objective1Pos[0].y, objectiveZ);
				sprite = objective1.FindChild("Anim").FindChild("Sprite").GetComponent<SwitchSprite>();
				// getSpriteFromTargetType maps TargetTile1 to "Mud" and every other type to its
				// enum name. getCubeTypeFromSprite reverses this when ShowGoalReminder filters
				// icons.
				sprite.ChangeSprite(getSpriteFromTargetType(selectedLevelData.targetType[0]));
				_goalObjectiveSpriteList.Add(objective1.FindChild("Anim").FindChild("Sprite").GetComponent<SwitchSprite>());
				targetText.Add(objective1.FindChild("Anim").FindChild("Text").GetComponent<TextCtrl>());
				objAnimator.Add(objective1.FindChild("Anim").GetComponent<Animator>());
				objParticle.Add(objective1.FindChild("Anim").FindChild("Particle_Firework").GetComponent<ParticleSystem>());
			}
			else if(selectedLevelData.targetNumber.Count == 2)
			{
				// With two drop targets, objective1 shows the sprite of targetType[0] and objective2 the sprite
				// of targetType[1]. The text, animator and particle lists are still added in objective1,
				// objective2 order.
				objective1.localPosition = new Vector3(this.Objective2Pos[0].x, this.Objective2Pos[0].y, objectiveZ);
				objective2.localPosition = new Vector3(this.Objective2Pos[1].x, this.Objective2Pos[1].y, objectiveZ);
				sprite = objective1.FindChild("Anim").FindChild("Sprite").GetComponent<SwitchSprite>();
				sprite.ChangeSprite(getSpriteFromTargetType(selectedLevelData.targetType[0]));
				sprite = objective2.FindChild("Anim").FindChild("Sprite").GetComponent<SwitchSprite>();
				sprite.ChangeSprite(getSpriteFromTargetType(selectedLevelData.targetType[1]));
				targetText.Add(objective1.FindChild("Anim").FindChild("Text").GetComponent<TextCtrl>());
				targetText.Add(objective2.FindChild("Anim").FindChild("Text").GetComponent<TextCtrl>());
				
				objAnimator.Add(objective1.FindChild("Anim").GetComponent<Animator>());
				objAnimator.Add(objective2.FindChild("Anim").GetComponent<Animator>());

				objParticle.Add(objective1.FindChild("Anim").FindChild("Particle_Firework").GetComponent<ParticleSystem>());
				objParticle.Add(objective2.FindChild("Anim").FindChild("Particle_Firework").GetComponent<ParticleSystem>());

				 _goalObjectiveSpriteList.Add(objective1.FindChild("Anim").FindChild("Sprite").GetComponent<SwitchSprite>());
				 _goalObjectiveSpriteList.Add(objective2.FindChild("Anim").FindChild("Sprite").GetComponent<SwitchSprite>());
			}
		}
		else if((selectedLevelData.objective == TALRORALevelData.OBJECTIVE.DestroyCube || selectedLevelData.objective == TALRORALevelData.OBJECTIVE.DefeatBoss || selectedLevelData.objective == TALRORALevelData.OBJECTIVE.Multiple))
		{
			SwitchSprite sprite;
			if(selectedLevelData.targetNumber.Count == 1)
			{
				objective1.localPosition = new Vector3(this.Objective1Pos[0].x, this.Objective1Pos[0].y, objectiveZ);
				sprite = objective1.FindChild("Anim").FindChild("Sprite").GetComponent<SwitchSprite>();
				sprite.ChangeSprite(getSpriteFromTargetType(selectedLevelData.targetType[0]));
				_goalObjectiveSpriteList.Add(objective1.FindChild("Anim").FindChild("Sprite").GetComponent<SwitchSprite>());
				// The one-target case hides the spare icons right away. In this branch all four
				// are hidden again just below, whatever the target count.
				objective2.gameObject.SetActive(false);
				objective3.gameObject.SetActive(false);
				objective4.gameObject.SetActive(false);
				
				targetText.Add(objective1.FindChild("Anim").FindChild("Text").GetComponent<TextCtrl>());
				objAnimator.Add(objective1.FindChild("Anim").GetComponent<Animator>());
				objParticle.Add(objective1.FindChild("Anim").FindChild("Particle_Firework").GetComponent<ParticleSystem>());
			}
			else if(selectedLevelData.targetNumber.Count == 2)
			{
				objective1.localPosition = new Vector3(this.Objective2Pos[0].x, this.Objective2Pos[0].y,objectiveZ);
				objective2.localPosition = new Vector3(this.Objective2Pos[1].x, this.Objective2Pos[1].y, objectiveZ);
				sprite = objective1.FindChild("Anim").FindChild("Sprite").GetComponent<SwitchSprite>();
				sprite.ChangeSprite(getSpriteFromTargetType(selectedLevelData.targetType[0]));
				sprite = objective2.FindChild("Anim").FindChild("Sprite").GetComponent<SwitchSprite>();
				sprite.ChangeSprite(getSpriteFromTargetType(selectedLevelData.targetType[1]));
				targetText.Add(objective1.FindChild("Anim").FindChild("Text").GetComponent<TextCtrl>());
				targetText.Add(objective2.FindChild("Anim").FindChild("Text").GetComponent<TextCtrl>());
				objAnimator.Add(objective1.FindChild("Anim").GetComponent<Animator>());
				objAnimator.Add(objective2.FindChild("Anim").GetComponent<Animator>());

				objParticle.Add(objective1.FindChild("Anim").FindChild("Particle_Firework").GetComponent<ParticleSystem>());	
				objParticle.Add(objective2.FindChild("Anim").FindChild("Particle_Firework").GetComponent<ParticleSystem>());
				 _goalObjectiveSpriteList.Add(objective1.FindChild("Anim").FindChild("Sprite").GetComponent<SwitchSprite>());
				 _goalObjectiveSpriteList.Add(objective2.FindChild("Anim").FindChild("Sprite").GetComponent<SwitchSprite>());
			}
			else if(selectedLevelData.targetNumber.Count == 3)
			{
				objective1.localPosition = new Vector3(this.Objective3Pos[0].x, this.Objective3Pos[0].y, objectiveZ);
				objective2.localPosition = new Vector3(this.Objective3Pos[1].x, this.Objective3Pos[1].y, objectiveZ);
				objective3.localPosition = new Vector3(this.Objective3Pos[2].x, this.Objective3Pos[2].y, objectiveZ);
				sprite = objective1.FindChild("Anim").FindChild("Sprite").GetComponent<SwitchSprite>();
				sprite.ChangeSprite(getSpriteFromTargetType(selectedLevelData.targetType[0]));
				sprite = objective2.FindChild("Anim").FindChild("Sprite").GetComponent<SwitchSprite>();
				sprite.ChangeSprite(getSpriteFromTargetType(selectedLevelData.targetType[1]));
				sprite = objective3.FindChild("Anim").FindChild("Sprite").GetComponent<SwitchSprite>();
				sprite.ChangeSprite(getSpriteFromTargetType(selectedLevelData.targetType[2]));
				targetText.Add(objective1.FindChild("Anim").FindChild("Text").GetComponent<TextCtrl>());
				targetText.Add(objective2.FindChild("Anim").FindChild("Text").GetComponent<TextCtrl>());
				targetText.Add(objective3.FindChild("Anim").FindChild("Text").GetComponent<TextCtrl>());
				objAnimator.Add(objective1.FindChild("Anim").GetComponent<Animator>());
				objAnimator.Add(objective2.FindChild("Anim").GetComponent<Animator>());
				objAnimator.Add(objective3.FindChild("Anim").GetComponent<Animator>());
				objParticle.Add(objective1.FindChild("Anim").FindChild("Particle_Firework").GetComponent<ParticleSystem>());	
				objParticle.Add(objective2.FindChild("Anim").FindChild("Particle_Firework").GetComponent<ParticleSystem>());
				objParticle.Add(objective3.FindChild("Anim").FindChild("Particle_Firework").GetComponent<ParticleSystem>());
				 _goalObjectiveSpriteList.Add(objective1.FindChild("Anim").FindChild("Sprite").GetComponent<SwitchSprite>());
				 _goalObjectiveSpriteList.Add(objective2.FindChild("Anim").FindChild("Sprite").GetComponent<SwitchSprite>());
				 _goalObjectiveSpriteList.Add(objective3.FindChild("Anim").FindChild("Sprite").GetComponent<SwitchSprite>());
			}
			else if(selectedLevelData.targetNumber.Count == 4)
			{
				objective1.localPosition = new Vector3(this.Objective4Pos[0].x, this.Objective4Pos[0].y, objectiveZ);
				objective2.localPosition = new Vector3(this.Objective4Pos[1].x, this.Objective4Pos[1].y, objectiveZ);
				objective3.localPosition = new Vector3(this.Objective4Pos[2].x, this.Objective4Pos[2].y, objectiveZ);
				objective4.localPosition = new Vector3(this.Objective4Pos[3].x, this.Objective4Pos[3].y, objectiveZ);
				sprite = objective1.FindChild("Anim").FindChild("Sprite").GetComponent<SwitchSprite>();
				sprite.ChangeSprite(getSpriteFromTargetType(selectedLevelData.targetType[0]));
				sprite = objective2.FindChild("Anim").FindChild("Sprite").GetComponent<SwitchSprite>();
				sprite.ChangeSprite(getSpriteFromTargetType(selectedLevelData.targetType[1]));
				sprite = objective3.FindChild("Anim").FindChild("Sprite").GetComponent<SwitchSprite>();
				sprite.ChangeSprite(getSpriteFromTargetType(selectedLevelData.targetType[2]));
				sprite = objective4.FindChild("Anim").FindChild("Sprite").GetComponent<SwitchSprite>();
				sprite.ChangeSprite(getSpriteFromTargetType(selectedLevelData.targetType[3]));
				targetText.Add(objective1.FindChild("Anim").FindChild("Text").GetComponent<TextCtrl>());
				targetText.Add(objective2.FindChild("Anim").FindChild("Text").GetComponent<TextCtrl>());
				targetText.Add(objective3.FindChild("Anim").FindChild("Text").GetComponent<TextCtrl>());
				targetText.Add(objective4.FindChild("Anim").FindChild("Text").GetComponent<TextCtrl>());
				objAnimator.Add(objective1.FindChild("Anim").GetComponent<Animator>());
				objAnimator.Add(objective2.FindChild("Anim").GetComponent<Animator>());
				objAnimator.Add(objective3.FindChild("Anim").GetComponent<Animator>());
				objAnimator.Add(objective4.FindChild("Anim").GetComponent<Animator>());
				objParticle.Add(objective1.FindChild("Anim").FindChild("Particle_Firework").GetComponent<ParticleSystem>());	
				objParticle.Add(objective2.FindChild("Anim").FindChild("Particle_Firework").GetComponent<ParticleSystem>());
				objParticle.Add(objective3.FindChild("Anim").FindChild("Particle_Firework").GetComponent<ParticleSystem>());
				objParticle.Add(objective4.FindChild("Anim").FindChild("Particle_Firework").GetComponent<ParticleSystem>());
				 _goalObjectiveSpriteList.Add(objective1.FindChild("Anim").FindChild("Sprite").GetComponent<SwitchSprite>());
				 _goalObjectiveSpriteList.Add(objective2.FindChild("Anim").FindChild("Sprite").GetComponent<SwitchSprite>());
				 _goalObjectiveSpriteList.Add(objective3.FindChild("Anim").FindChild("Sprite").GetComponent<SwitchSprite>());
				 _goalObjectiveSpriteList.Add(objective4.FindChild("Anim").FindChild("Sprite").GetComponent<SwitchSprite>());
			}
			// Every objective icon starts hidden in these levels. ShowObjective(index) reveals
			// them one at a time, and HideAllObjective returns them to this state.
			objective1.gameObject.SetActive(false);
			objective2.gameObject.SetActive(false);
			objective3.gameObject.SetActive(false);
			objective4.gameObject.SetActive(false);

			// Boss levels show no counts. The number text and its background are hidden, and each
			// icon sprite is moved to local y = -33 to take the freed space.
			if ( selectedLevelData.objective == TALRORALevelData.OBJECTIVE.DefeatBoss ) {
				foreach ( TextCtrl textTarget in targetText ) {
					textTarget.gameObject.SetActive(false);
					textTarget.transform.parent.FindChild("bg").gameObject.SetActive(false);
					Transform spriteTarget = textTarget.transform.parent.FindChild("Sprite");
					spriteTarget.localPosition = new Vector3(spriteTarget.localPosition.x, -33, spriteTarget.localPosition.z);
				}
			}
		}
		
		if(selectedLevelData.constraint == TALRORALevelData.CONSTRAINT.MoveCount)
		{
			currentMove = selectedLevelData.objConfig;
		}
		
		// Cached hash of the "Collected" state. PlayTargetCubeCollectAnim plays it on animator
		// layer 2 without hashing the name on every call.
		collectStateHash = Animator.StringToHash("Collected");
		
		// Places the item description bar at the horizontal center, 100 units up, at z = -20.
		// Playing "BARbottom-Out" here keeps it hidden until ShowItemDescription plays
		// "BARbottom-In".
		stuffDescription.position = new Vector3(Screen.width/(Main.APP_SCALE * 2),100,-20);
		stuffDescriptionAnimation = stuffDescription.GetChild(0).GetComponent<Animation>();
		stuffDescriptionAnimation.Play("BARbottom-Out");
		
		// The booster lists are rebuilt before the objective tray and score text are set up.
		// ProcessInput, ShowBoosterIcon and the other booster methods iterate
		// gameBoosterButtonList, which exists only after this call.
		UpdateBoosterDataAndGui();
		
		setupObjectivetray();

		setupGUI();
	}
	/// <summary>
	/// Fills the description bar with the item's icon and text, slides it in, and flies the bottom
	/// bar out so the two do not overlap. HideItemDescription reverses both steps.
	/// </summary>
	public void ShowItemDescription(Inventory.Item item)
	{
		var sprite = stuffDescription.Find("Anim/StuffGrp/Anim/StuffSprite");
		sprite.GetComponent<SpriteRenderer>().sprite = SpriteManager.GetSpriteByKey(item.IconSprite, SpriteManager.Category.Item);
		var text = stuffDescription.Find("Anim/Text");
		text.GetComponent<TextCtrl>().Text = item.Description;

		stuffDescriptionAnimation.Play("BARbottom-In");

		SetGuiMainState(GUIMainState.FlyOut, _buttomGuiAnimator);
	}

	/// <summary>
	/// Splits the slot highlight animations. Slot 0 goes to stickHighlightAnim and the rest are
	/// appended in order, giving the slot-minus-one mapping that PlayGizmoHighLight relies on. It
	/// needs itemSlotButtons, so it runs at the end of SetupItemButtons.
	/// </summary>
	void setupHighLightAnim() {
		stuffHighlightAnim = new List<Animation>();
		for (int i = 0; i < itemSlotButtons.Count(); i++) {
			if (i == 0) {
				stickHighlightAnim = itemSlotButtons[i].transform.Find("Anim/Sprite").GetComponent<Animation>();
			}
			else {
				Animation anim = itemSlotButtons[i].transform.Find("Anim/Sprite").GetComponent<Animation>();
				stuffHighlightAnim.Add(anim);
			}
		}
	}
	
	public void HideItemDescription()
	{
		stuffDescriptionAnimation.Play("BARbottom-Out");

		SetGuiMainState(GUIMainState.FlyIn, _buttomGuiAnimator);
	}

	public Vector3 GetMoveTextWorldPos()
	{
		// World position of the move counter text, looked up fresh on each call.
		return topGUI.FindChild("RightPanel/MoveDisplay/Anim/Text").position;
	}
	
	public Transform PlaySmallBatteryFx()
	{
		// Switching the object off before switching it on restarts it even when the previous play
		// is still active. The transform is returned so the caller can position or follow the
		// effect.
		if (SmallBatteryObj.activeInHierarchy) 
		{
			SmallBatteryObj.SetActive(false);		
		}

		SmallBatteryObj.SetActive(true);
		return SmallBatteryObj.transform;
	}
	
	public Transform PlayLargeBatteryFx()
	{
		if (LargeBatteryObj.activeInHierarchy) 
		{
			LargeBatteryObj.SetActive(false);
		}

		LargeBatteryObj.SetActive(true);
		return LargeBatteryObj.transform;
	}
	/// <summary>
	/// Writes an item's icon and state into a slot and records it in itemsInSlots. The charge
	/// readout is then refreshed from slot 0 when that slot holds a Stick.
	/// </summary>
	void SetItemToSlot( int slotIndex, Inventory.Item item )
	{
		//  set icon of item
		Transform spriteTr = itemSlotButtons[slotIndex].transform.Find("Anim/Sprite/Image");
		var spriteRen = spriteTr.GetComponent<SpriteRenderer>();
		spriteRen.sprite = SpriteManager.GetSpriteByKey(item.IconSprite, SpriteManager.Category.Item);
		spriteRen.gameObject.SetActive(true);

		//  in case SetLockedSlot has been called
		Transform lockTr = itemSlotButtons[slotIndex].transform.Find("Anim/Sprite/Locked");
		lockTr.gameObject.SetActive(false);

		// Rechargeable items show the charge stack on their slot and refresh the charge panel's
		// text.
		if (item.IsRechargable)
		{
			Transform chargeStackTr = itemSlotButtons[slotIndex].transform.Find("Anim/Sprite/ChargeStack");
			chargeStackTr.gameObject.SetActive(true);
			ChargePanel.setText();
			
		}

		itemsInSlots[slotIndex] = item;
		// Slot 0 is read as the stick. Whenever any slot is filled and slot 0 is already set, its
		// activation cost updates the price text, charge bar and status panel. SetupItemButtons
		// fills slot 0 first, so consumables set later see either the stick or a locked, empty
		// slot 0.
		if(ChargePriceText!=null)
		{
			if(itemsInSlots!=null && itemsInSlots[0]!=null)
			{
				ChargePriceText.Text = ((Stick)itemsInSlots[0]).RequiredChargesToActivate.ToString();

				ChargePanel.updateChargeBar();
				ChargePanel.SetStatusPanel(((Stick)itemsInSlots[0]).RequiredChargesToActivate);
			}
			
		}
	}

	/// <summary>
	/// Marks a slot empty. It hides the icon, shows the lock and hides any charge stack. Because
	/// the button comes from GetItemButton, it also works for EXTRA_SLOT_INDEX, which clears
	/// extraSlotItem instead of the array. ConsumeStuff uses it to empty the slot of a used item.
	/// </summary>
	void SetLockedSlot( int slotIndex )
	{
		TALLANOR.Button2D slotButton = GetItemButton(slotIndex);
		Transform spriteTr = slotButton.transform.Find("Anim/Sprite/Image");
		spriteTr.gameObject.SetActive(false);

		Transform lockTr = slotButton.transform.Find("Anim/Sprite/Locked");
		lockTr.gameObject.SetActive(true);

		//  set charge stack to false
		Transform chargeStackTr = slotButton.transform.Find("Anim/Sprite/ChargeStack");
		if( chargeStackTr )
		{
			chargeStackTr.gameObject.SetActive(false);
		}

		if( slotIndex == EXTRA_SLOT_INDEX )
		{
			extraSlotItem = null;
		}
		else
		{
			itemsInSlots[slotIndex] = null;
		}
	}

	/// <summary>
	/// extraSlotItem is null when the extra slot is empty; ProcessInput and PlayHighlightExtraSlot
	/// do nothing then. extraSlotButton is cached lazily by GetExtraItemSlot. GetItemButton returns
	/// the field directly, so it is non-null only after GetExtraItemSlot has run at least once.
	/// </summary>
	Inventory.Item extraSlotItem = null;
	TALLANOR.Button2D extraSlotButton = null;

	/// <summary>
	/// Stores the item, shows the extra slot with the item's icon, and plays the button highlight
	/// to draw attention to it.
	/// </summary>
	public void EnableExtraItemSlot( Inventory.Item item )
	{
		extraSlotItem = item;

		var slotButton = GetExtraItemSlot();
		slotButton.gameObject.SetActive( true );

		Transform spriteTr = slotButton.transform.GetChild(0).Find("Sprite");
		Transform imageTr = spriteTr.Find("Image");
		imageTr.gameObject.SetActive( true );
		var spriteRen = imageTr.GetComponent<SpriteRenderer>();
		spriteRen.sprite = SpriteManager.GetSpriteByKey( item.IconSprite, SpriteManager.Category.Item );

		spriteTr.GetComponent<Animation>().Play("effect_gizmo_buttonAnimation");
	}

	public void PlayHighlightExtraSlot()
	{
		if (extraSlotItem == null) {
			return;
		}

		var slotButton = GetExtraItemSlot();
		Transform spriteTr = slotButton.transform.GetChild(0).Find("Sprite");
		spriteTr.GetComponent<Animation>().Play("effect_gizmo_buttonAnimation");
	}

	public TALLANOR.Button2D GetExtraItemSlot()
	{
		if( extraSlotButton == null )
		{
			extraSlotButton = transform.Find( "BottomGUI/Anim/ExtraSlotHolder" ).GetComponent<TALLANOR.Button2D>();
		}

		return extraSlotButton;
	}

	/// <summary>
	/// Rebuilds all item slots from the inventory. For example, with five buttons, an equipped
	/// stick and two equipped consumables, slot 0 gets the stick, slots 1 and 2 the consumables,
	/// and slots 3 and 4 are locked. With no equipped stick, slot 0 is locked and the consumables
	/// still start at slot 1.
	/// </summary>
	public void SetupItemButtons()
	{
		// -- reset extra slot
		var extraSlot = GetExtraItemSlot();
		extraSlot.gameObject.SetActive( false );
		extraSlotItem = null;

		var itemSlotHoldTr = transform.Find("BottomGUI/Anim/ItemGrp");

		//  look for total button count
		itemSlotButtons = itemSlotHoldTr.GetComponentsInChildren<TALLANOR.Button2D>();

		//  initialize item itemsInSlots array
		if( itemsInSlots==null || itemSlotButtons.Length != itemsInSlots.Length )
		{
			// The array is reallocated only when the button count changes; otherwise it is cleared
			// in place.
			itemsInSlots = new Inventory.Item[itemSlotButtons.Length];
		}
		else //  or just reset values
		{
			for( int i=0; i<itemsInSlots.Length; i++ )
			{
				itemsInSlots[i] = null;
			}
		}

		foreach (var btn in itemSlotButtons) {
			btn.EnableButton( true );
			btn.Initialize(); //  just to remove highlight
		}

		//  get charge amount of main battery
		stickCharges = InventoryManager.Instance.MainBatteryCharges;

		//  int counter
		int foundItemCount = 0;

		foreach( var anItem in InventoryManager.Instance.PlayerInventory.RechargableItems() )
		{
			if( !anItem.IsEquipped )
			{
				continue;
			}
			Stick stick = (Stick)anItem;

			// Offers the emergency battery icon when the stored charges cannot pay the stick's
			// activation cost. SetShowEmergencyBatteryIcon can still force it hidden. It finds the
			// icon under itemSlotButtons[0], which is already assigned at this point.
			if (stickCharges < stick.RequiredChargesToActivate) {
				inst.SetShowEmergencyBatteryIcon(true);
			}

			SetItemToSlot( foundItemCount, stick );
			foundItemCount++;
			break; //  only one stick!

		}//  end of rechargable item iteration

		// A locked slot 0 still advances the counter, so consumables never land in the stick slot.
		if( foundItemCount==0 )
		{
			SetLockedSlot( 0 );
			foundItemCount++;
		}

		// Equipped consumables fill slots from 1 upward with no bound check against
		// itemSlotButtons, so their number has to fit the remaining buttons.
		foreach( var anItem in InventoryManager.Instance.PlayerInventory.ConsumableItems() )
		{
			if( !anItem.IsEquipped )
			{
				continue;
			}
			
			SetItemToSlot( foundItemCount, anItem );
			foundItemCount++;
		}

		//  lock the rest of the slots
		for (int i = foundItemCount; i < itemSlotButtons.Length; i++ )
		{
			SetLockedSlot(i);
		}

		if( itemsInSlots[0] != null )
			ChargePanel.SetStatusPanel(((Stick)itemsInSlots[0]).RequiredChargesToActivate);

		// -- setup highlight anim
		setupHighLightAnim();
	}

	// Update is called once per frame
	void Update()
	{
		// While the game runs, each frame refreshes score, stars, the constraint counter and
		// objective counts. Otherwise, only an open emergency battery popup gets its countdown
		// refreshed.
		if (GameScenes.GameSceneManager.IsRunning)
		{
			if(scoreText!=null)
			{
				scoreText.Text = GameScenes.GameSceneManager.Score.ToString("N0",Localization.ci);
				float barScore = (float)GameScenes.GameSceneManager.Score / (float)(selectedLevelData.scoreTarget[2]);
				if(barScore>1)barScore=1;
				
				// The star gauge receives the raw score and handles its own scaling against the
				// thresholds passed to Init.
				starGauge.SetPercent(GameScenes.GameSceneManager.Score);
			}
			if(moveText!=null)
			{
				float barpercent = 0;

				// Fraction of the constraint left. For example, 30 remaining of an objConfig of 60
				// gives 0.5.
				barpercent = GameScenes.GameSceneManager.GameConstraint / (float)selectedLevelData.objConfig;

				if(selectedLevelData.constraint == TALRORALevelData.CONSTRAINT.TimeAttack && GameScenes.GameSceneManager.GameConstraint != 0)
				{
					// Seconds are derived from the smoothed lastBarpercent, rounded up, so the
					// clock follows the bar. When the constraint exceeds objConfig (more time than
					// the level started with), the raw value is used. For example, 125 seconds
					// gives minutes 2.08 and shows "02:05".
					float secondLeft = Mathf.Ceil(lastBarpercent * selectedLevelData.objConfig);
					if(GameScenes.GameSceneManager.GameConstraint > selectedLevelData.objConfig)
					{
						secondLeft = Mathf.Ceil(GameScenes.GameSceneManager.GameConstraint);
					}
					if(secondLeft <= 0)
						secondLeft = 0;
					float minutes = secondLeft / 60;
					
					// Skipped during PlayBonusGameConstraint so that its count-up text is not
					// overwritten every frame.
					if(!isPlayingBonus)
						moveText.Text = string.Format("{0:00}:{1:00}",(int)minutes,((int)secondLeft)%60);
					if(secondLeft <= 5 && !timeTick)
					{
						timeTick = true;
					}
				}
				else if(selectedLevelData.constraint == TALRORALevelData.CONSTRAINT.MoveCount)
				{
					int step = (int)GameScenes.GameSceneManager.GameConstraint;
					
					if(!isPlayingBonus)
						moveText.Text = Mathf.Ceil(GameScenes.GameSceneManager.GameConstraint).ToString();
				}

				// For levels with the TimeLimitation move limitation, the fraction is recomputed
				// from the same two values while a scene manager instance exists.
				if(GameScenes.GameSceneManager.inst != null && selectedLevelData.moveLimitation == TALRORALevelData.LIMITATION_CONSTRAINT.TimeLimitation)
				{
					barpercent = GameScenes.GameSceneManager.GameConstraint / selectedLevelData.objConfig;
				}

				if(barpercent > 1)
					barpercent = 1;

				// Upward changes are eased at 1.0 per second; downward ones apply at once. For
				// example, going from 0.4 to 0.9 at 60 frames per second adds about 0.0167 per
				// frame, taking about 30 frames.
				if(lastBarpercent < barpercent)
				{
					lastBarpercent = lastBarpercent + 1 * Time.deltaTime;	
				}
				else
				{
					lastBarpercent = barpercent;
				}
			}
			
			if(selectedLevelData.objective == TALRORALevelData.OBJECTIVE.DestroyGel)
			{
				// The gel count is shown directly. The check mark bool is set when the count
				// reaches zero and cleared only if it is currently set, so the animator is not
				// written every frame.
				int jellyCount = GameScenes.GameSceneManager.JellyCount;
				targetText[0].Text = string.Empty + jellyCount;
				if(jellyCount == 0)
				{
					objAnimator[0].SetBool("AnimateCheckMark", true);
				}
				else if(objAnimator[0].GetBool("AnimateCheckMark"))
				{
					objAnimator[0].SetBool("AnimateCheckMark", false);
				}
			}

			else if(selectedLevelData.objective == TALRORALevelData.OBJECTIVE.ReachScore)
			{
				for(int i = 0 ; i < GameScenes.GameSceneManager.GameTarget.Count ; i++)
				{
					// Shows progress as "collected/target" per target.
					targetText[i].Text = string.Empty + GameScenes.GameSceneManager.GameTarget[i] + "/" + selectedLevelData.targetNumber[i];
				}
			}
			else if(selectedLevelData.objective == TALRORALevelData.OBJECTIVE.DropToBottom)
			{
				for(int i = 0 ; i < GameScenes.GameSceneManager.GameTarget.Count ; i++)
				{
					// Remaining count, clamped so overshooting does not go negative. For example,
					// a target of 20 with 23 dropped shows 0.
					int cubeCount = selectedLevelData.targetNumber[i] - GameScenes.GameSceneManager.GameTarget[i];
					
					if(cubeCount < 0){
						cubeCount = 0;
					}
					targetText[i].Text = cubeCount.ToString();
					
					
				}
			}
			else if(selectedLevelData.objective == TALRORALevelData.OBJECTIVE.Multiple)
			{
				// Multiple levels mix target kinds. TargetTile1 entries show the level's gel count
				// with a check mark, and gem entries show the remaining count.
				// UpdateTargetPanelNumber below also handles Multiple, animating entries whose
				// display and target values differ.
				for(int i = 0 ; i < selectedLevelData.targetType.Count ; i++)
				{
					if(selectedLevelData.targetType[i] == TALRORALevelData.TARGET_TYPE.TargetTile1)
					{
						int jellyCount = GameScenes.GameSceneManager.JellyCount;
						targetText[i].Text = string.Empty + jellyCount;
						if(jellyCount == 0)
						{
							objAnimator[i].SetBool("AnimateCheckMark", true);
						}
						else if(objAnimator[i].GetBool("AnimateCheckMark"))
						{
							objAnimator[i].SetBool("AnimateCheckMark", false);
						}
						
					}
					else if(selectedLevelData.targetType[i] == TALRORALevelData.TARGET_TYPE.ObjectiveGem1 || 
						selectedLevelData.targetType[i] == TALRORALevelData.TARGET_TYPE.ObjectiveGem2)
					{
						int cubeCount = selectedLevelData.targetNumber[i] - GameScenes.GameSceneManager.GameTarget[i];
						
						if(cubeCount < 0){
							cubeCount = 0;
						}
						targetText[i].Text = cubeCount.ToString();
					}
				}
			}
			UpdateTargetPanelNumber();

			// Set by PlayNoMove. While noMoveTrans is null, the next running frame pushes a
			// TranstopBlockMapChanger message to the game scene once and clears the flag.
			if(isPlayingReset)
			{
				if(noMoveTrans == null)
				{
					MessageData md = new MessageData();
					md.To = (int)SceneName.GameScene;
					md.From = (int)SceneName.GameScene;
					md.EventType = (int)GameEvent.TranstopBlockMapChanger;
					SceneManager.inst.PushMessageData(md);
					
					isPlayingReset = false;
				}
			}
		}
		else if (emergencyBatteryPopup != null)
		{
			// The cooldown is stored as a Windows file time in UTC. While it lies in the future,
			// the popup shows the time left as HH:MM:SS. For example, 3 h 5 min 9 s left shows
			// "03:05:09". Whole days are not part of the text.
			if (InventoryManager.Instance.PlayerInventory.TimeStampEmergencyBattery > DateTime.UtcNow.ToFileTime()) {
				DateTime date = DateTime.FromFileTimeUtc(InventoryManager.Instance.PlayerInventory.TimeStampEmergencyBattery);
				TimeSpan dt = date - DateTime.UtcNow;
				emergencyBatteryPopup.SetTimerText(dt.Hours.ToString("00") + ":" + dt.Minutes.ToString("00") + ":" + dt.Seconds.ToString("00"));
			}
		}
	}
	#endregion//monobehaviour methods

	#region PublicMethods
	/// <summary>
	/// Rebuilds the booster setup for this level. It reloads statuses, asks for the booster types
	/// allowed by the objective, creates their status entries, and registers updateBoosterButtonGUI
	/// as the refresh callback. Then it binds those types to the bar's buttons. It also starts
	/// fresh target count lists for SetupDisplayTargetPanelNumber.
	/// </summary>
	public void UpdateBoosterDataAndGui()
	{
		gameBoosterButtonList = new List<TALLANOR.ButtonBooster>();

		gameplayBoosterList = new List<BoosterTypeDef>();
		
		BoosterManager.inst.ReloadAllBoosterStatus();
		
		gameplayBoosterList = BoosterManager.inst.GetAvaliableBoosterTypeFromLevelType(selectedLevelData.objective);
		
		BoosterManager.inst.CreateBoosterStatusList(gameplayBoosterList); 
		
		BoosterManager.inst.SetupBoosterGuiUpdater(updateBoosterButtonGUI);
		setupBoosterIcon();
		
		showTargetCubeCountList = new List<int>();
		showTargetCubeDecuctList = new List<int>();
	}

	public void PlayNoMove()
	{
		isPlayingReset = true;
	}

	public void DisplayMoveCountInGuage1()
	{
		if(moveText != null)
		{
			if(selectedLevelData.constraint == TALRORALevelData.CONSTRAINT.MoveCount)
			{
				moveText.Text = Mathf.Ceil(GameScenes.GameSceneManager.GameConstraint).ToString();
			}
		}

	}
	
	public void UnSelectAllBooster()
	{
		BoosterManager.inst.EnableAllBooster();
	}	

	/// <summary>
	/// Clears the flag set by ForceHideBoosterIcon, so pause and gold presses again unselect
	/// boosters. It also resets every bound booster button.
	/// </summary>
	public void ResetDefaultValue()
	{
		isDisableBoosterButton = false;
		foreach(TALLANOR.ButtonBooster btn in gameBoosterButtonList)
		{
			btn.ResetBoosterButtonDefaultValue();
		}
	}
	
	public void ResetStarGaugeVariables()
	{
		starGauge.ResetVariables();
	}

	#endregion//public methods
	
	#region Input

	/// <summary>
	/// Activation cost recorded by UseItem when a stick activates. DischargedStick subtracts it
	/// later, so the charge drops only once the activation has played out.
	/// </summary>
	int chargesToDischarge = 0;
	public void DischargedStick() {
		// The drain animation plays only when the result stays non-negative, but the subtraction
		// always happens. For example, 7 charges with a cost of 3 animate from 7 to 4.
		if (stickCharges - chargesToDischarge >= 0) {
			ChargePanel.PlayUsingBattery( stickCharges, stickCharges - chargesToDischarge );
		}

		stickCharges -= chargesToDischarge;
		ChargePanel.setText();
		ChargePanel.SetStatusPanel( chargesToDischarge );
	}

	/// <summary>
	/// Slot of the item activated last, possibly EXTRA_SLOT_INDEX. ConsumeStuff locks it, and
	/// CancelButtonSelection stops its selection effect.
	/// </summary>
	int stuffIndexToConsume = 0;

	public void ConsumeStuff() {
		SetLockedSlot( stuffIndexToConsume );
	}

	//  used for popup to identify target selection
	public TALLANOR.Button2D GetItemButton(int index)
	{
		return (index == EXTRA_SLOT_INDEX) ? extraSlotButton : itemSlotButtons[index];
	}

	public void CancelButtonSelection()
	{
		TALLANOR.Button2D slotButton = GetItemButton(stuffIndexToConsume);
		Transform paricleTr = slotButton.transform.Find("Anim/SelectionSlot/StuffsSelectionFx");
		paricleTr.particleSystem.Stop();
	}

	/// <summary>
	/// Routes one input event through the GUI in priority order: pause, gold shop, tutorial booster
	/// buttons, boosters, item slots, then the extra slot. It returns true only when the gold
	/// button or a booster handled the event. Tutorial display, a boss attack or the stuff overlay
	/// block everything and return false.
	/// </summary>
	public bool ProcessInput(bool pressed, bool hold, bool released, Ray ray)
	{
		if (TutorialManager.inst.IsOn() || GameScenes.GameSceneManager.boardManager.IsBossAttacking()) {
			return false;
		}

		if (IsOnStuffOverlay) {
			return false;
		}

		// The button is processed only if the tutorial allows it by name. A second check, passing
		// true as the cleanTrigger argument, must also pass before the pause runs. A pause press
		// does not return, so the checks below still run for the same event.
		if(ButtonPause!=null && TutorialEventManager.Instance.IsInputButtonValid(ButtonPause.name) && ButtonPause.ProcessInput(pressed, hold, released, ray))
		{
			if(!TutorialEventManager.Instance.IsInputButtonValid(ButtonPause.name,true))
				return false;
			
			if(!isDisableBoosterButton)
				UnSelectAllBooster();

			if(PopupInSceneManager.inst.CheckIsGameCanPause("OptionPopup"))
			{
				GameScenes.GameSceneManager.inst.Pause();
				// The popup receives the pause button's world position as "x|y", for example
				// "120.5|900".
				string param = ButtonPause.transform.position.x.ToString() + "|" + ButtonPause.transform.position.y.ToString();
				PopupInSceneManager.inst.SpawnSpecialPopup("OptionPopup", param);	
			}
		}
		
		if(goldButton != null && TutorialEventManager.Instance.IsInputButtonValid(goldButton.name) && goldButton.ProcessInput(pressed, hold, released, ray))
		{
			if(!isDisableBoosterButton)
				UnSelectAllBooster();
			
			if(!TutorialEventManager.Instance.IsInputButtonValid(goldButton.name,true))
				return false;
			
			PopupInSceneManager.inst.SpawnPopup(PopupType.GoldShopPopup, string.Empty, (param)=>{
				if(param!=null)
				{

				}
			});
			return true;
		}
		
		bool isTutorialMode = false;
		foreach(TALLANOR.ButtonBooster BoosterBtn in gameBoosterButtonList)
		{
			// Buttons whose booster is missing or still locked are skipped. The tutorial pass is
			// checked first so that a tutorial highlight takes precedence over normal booster
			// handling.
			bool isUnlockBooster = BoosterManager.inst.GetBooster(BoosterBtn.BoosterType) != null && BoosterManager.inst.GetBooster(BoosterBtn.BoosterType).UnlockBooster;
			if(BoosterBtn.ButtonTutorial != null && isUnlockBooster && BoosterBtn.ProcessInputTutorialButton(pressed, hold, released, ray))
			{
				isTutorialMode = true;
				return true;
			}
		}
		
		if(!isTutorialMode)
		{
			// Regular booster presses are ignored while a cube is held on the board.
			if(GameScenes.GameSceneManager.boardManager.IsHoldingCubeExist() == false)
			{
				foreach(TALLANOR.ButtonBooster BoosterBtn in gameBoosterButtonList)
				{
					bool isUnlockBooster = BoosterManager.inst.GetBooster(BoosterBtn.BoosterType) != null && BoosterManager.inst.GetBooster(BoosterBtn.BoosterType).UnlockBooster;
					if (BoosterBtn != null && isUnlockBooster && BoosterBtn.ProcessInput(pressed, hold, released, ray))
					{
						return true;
					}
				}
			}
		}

		for( int i=0; i<itemSlotButtons.Length; i++ )
		{
			var item = itemsInSlots[i];
			if( item == null )
			{
				continue;
			}

			// - default for gizmo
			string nameOfItem = "Gizmo";
			// Slot 0 is checked under the tutorial name "Stick" and every other slot under
			// "Gizmo", so a tutorial step can allow one kind of item without the other.
			if( i==0 ) // there can be only one stick!
			{
				nameOfItem = "Stick";
			}

			//  tutorial process
			if( TutorialEventManager.Instance.IsInputButtonValid(nameOfItem) &&  itemSlotButtons[i].ProcessInput(pressed, hold, released, ray) )
			{
				if( !TutorialEventManager.Instance.IsInputButtonValid(nameOfItem, cleanTrigger: true) )
				{
					return false;
				}

				UseItem( item, i );
			}
		}

		if( extraSlotItem != null )
		{
			var slotButton = GetExtraItemSlot();
			if( slotButton.ProcessInput(pressed, hold, released, ray) )
			{
				UseExtraSlotItem();
			}
		}

		// The W and L keys push the final win or lose event to the game scene, and R starts a
		// board shuffle coroutine.
		if (Input.GetKeyDown(KeyCode.W)) {
			MessageData md = new MessageData();
			md.To = (int)SceneName.GameScene;
			md.From = (int)SceneName.GameScene;
			md.EventType = (int)GameEvent.FinallyWin;
			SceneManager.inst.PushMessageData(md);
		}

		if (Input.GetKeyDown(KeyCode.L)) {
			MessageData md = new MessageData();
			md.To = (int)SceneName.GameScene;
			md.From = (int)SceneName.GameScene;
			md.EventType = (int)GameEvent.FinallyLose;
			SceneManager.inst.PushMessageData(md);
		}

		if( Input.GetKeyDown(KeyCode.R) )
		{
			StartCoroutine(GameScenes.GameSceneManager.boardManager.ShuffleCubesInBoard());
		}

		return false;
	}

	/// <summary>
	/// Adds charges up to the main battery maximum. The fill animation is clamped too. For example,
	/// with a maximum of 20, adding 10 to 15 animates from 15 to 20 and stores 20. Slot 0 must hold
	/// the stick, because its activation cost decides whether the emergency icon can be hidden.
	/// </summary>
	public void AddStickCharges(int charges) {
		if (stickCharges + charges <= InventoryManager.Instance.MainBatteryMaxCharge) {
			ChargePanel.PlayChargingBattery( stickCharges, stickCharges + charges, 0.1f );
		}
		else {
			ChargePanel.PlayChargingBattery( stickCharges, InventoryManager.Instance.MainBatteryMaxCharge, 0.1f );
		}

		stickCharges += charges;
		int maxChargeAvailable = InventoryManager.Instance.MainBatteryMaxCharge;
		if ( stickCharges > maxChargeAvailable )
		{
			stickCharges = maxChargeAvailable;
		}

		if (stickCharges >= ((Stick)itemsInSlots[0]).RequiredChargesToActivate) {
			SetShowEmergencyBatteryIcon(false);
		}

		ChargePanel.setText();
		ChargePanel.SetStatusPanel(((Stick)itemsInSlots[0]).RequiredChargesToActivate);
	}

	/// <summary>
	/// Activates the first slot holding an item of type T, without a press. If the item's flow uses
	/// a confirmation popup, SkipDialog is set first so the dialog is bypassed. Later matching
	/// slots are ignored.
	/// </summary>
	public void AutoUseItem<T>() where T : Inventory.Item {
		for( int i = 0; i < itemSlotButtons.Length; i++ )
		{
			Inventory.Item item = itemsInSlots[i];
			if (!(item is T)) {
				continue;
			}

			var itemWithConfirmPopupFlow = ((ItemWithFlow)item).flow as ItemWithConfirmPopupFlow;
			if (itemWithConfirmPopupFlow != null) {
				itemWithConfirmPopupFlow.SkipDialog = true;
			}
			
			UseItem( item, i );
			break;
		}
	}

	/// <summary>
	/// A stick needs at least its activation cost in stickCharges. For example, 2 charges against a
	/// cost of 3 opens the emergency battery popup instead. On a successful Activate, the selection
	/// effect plays and the cost and slot are stored for DischargedStick and ConsumeStuff.
	/// Consumables record the slot the same way. Nothing is deducted here.
	/// </summary>
	void UseItem( Inventory.Item item, int slotIndex )
	{
		if( item.IsRechargable && item is Stick )
		{
			if( stickCharges >= ((Stick)item).RequiredChargesToActivate )
			{
				Stick st = (Stick)item;
				if( st.Activate() )
				{
					Transform paricleTr = itemSlotButtons[slotIndex].transform.Find("Anim/SelectionSlot/StuffsSelectionFx");
					paricleTr.particleSystem.Play();
					//  set local values for processing after timeout
					chargesToDischarge = st.RequiredChargesToActivate;
					stuffIndexToConsume = slotIndex;
					DefineReadyChargeAndUseChargeAnalytic(st.Id, st.RequiredChargesToActivate, true);
				}
			}
			else
			{
				TriggerEmergencyBattery();
			}
		}
		else if (item.IsConsumable)
		{
			Stuff st = (Stuff)item;
			if (st.Activate())
			{
				Transform paricleTr = itemSlotButtons[slotIndex].transform.Find("Anim/SelectionSlot/StuffsSelectionFx");
				paricleTr.particleSystem.Play();
				DefineReadyStuff(st.Id, true);
				//  set local values for processing after timeout
				stuffIndexToConsume = slotIndex;
			}
		}
	}

	/// <summary>
	/// Same flow as a consumable in UseItem, but for extraSlotItem. The stored index is
	/// EXTRA_SLOT_INDEX, so the later ConsumeStuff call empties the extra slot.
	/// </summary>
	void UseExtraSlotItem()
	{
		Stuff st = (Stuff)extraSlotItem;
		if (st.Activate())
		{
			Transform paricleTr = extraSlotButton.transform.Find("Anim/SelectionSlot/StuffsSelectionFx");
			paricleTr.particleSystem.Play();
			DefineReadyStuff(st.Id, true);
			//  set local values for processing after timeout
			stuffIndexToConsume = EXTRA_SLOT_INDEX;
		}
	}
	
	/// <summary>
	/// Same pause path as the pause button in ProcessInput, but boosters are always unselected
	/// first and no tutorial check is made.
	/// </summary>
	public void ShowPausePopup()
	{
		UnSelectAllBooster();
		
		if(PopupInSceneManager.inst.CheckIsGameCanPause("OptionPopup"))
		{
			GameScenes.GameSceneManager.inst.Pause();
			string param = ButtonPause.transform.position.x.ToString() + "|" + ButtonPause.transform.position.y.ToString();
			if(PopupInSceneManager.inst.CheckIsGameCanPause("OptionPopup"))
			{
				PopupInSceneManager.inst.SpawnSpecialPopup("OptionPopup", param);	
			}
		}
	}
	#endregion //input
	
#region CoroutineMethods

	public void SetBlenderSprite(float percent)
	{
	}

	/// <summary>
	/// Coroutine that counts the constraint display up from its value before the bonus. Progress
	/// grows by 0.03 per frame, which takes 34 frames. For example, a constraint of 15 after a
	/// bonus of 5 has a base of 10; the first frame shows floor(10.15) = 10 and the last shows
	/// floor(15.1) = 15. The plus button and Update's text writes are held off until it ends.
	/// </summary>
	public IEnumerator PlayBonusGameConstraint(int bonus)
	{
		if(plusButton != null)
			plusButton._disabled = true;
		
		isPlayingBonus = true;
		float whiteBarpercent = 0;
		float percent = 1;
		
		int baseConstraint = (int)GameScenes.GameSceneManager.GameConstraint - bonus;
		while(whiteBarpercent < percent)
		{
			whiteBarpercent += 0.03f;
			if(selectedLevelData.constraint == TALRORALevelData.CONSTRAINT.MoveCount)
			{
				moveText.Text = Mathf.Floor(baseConstraint + (whiteBarpercent*(GameScenes.GameSceneManager.GameConstraint - baseConstraint))).ToString();
				
			}
			else if(selectedLevelData.constraint == TALRORALevelData.CONSTRAINT.TimeAttack)
			{
				float secondLeft = Mathf.Ceil(baseConstraint + (whiteBarpercent*(GameScenes.GameSceneManager.GameConstraint - baseConstraint)));
				if(secondLeft <= 0)
					secondLeft = 0;
				float minutes = secondLeft / 60;
				moveText.Text = string.Format("{0:00}:{1:00}",(int)minutes,((int)secondLeft)%60);
				
			}	
			yield return 0;
		}
		
		isPlayingBonus = false;
		if(plusButton != null)
			plusButton._disabled = false;
	}

	public void PlayTargetCubeRunnintText(int indexInTargetList)
	{
		// Records the new remaining count for a target. The next UpdateTargetPanelNumber call,
		// made from Update, animates the text toward it. The list must already be seeded by
		// SetupDisplayTargetPanelNumber.
		int cubeCount = selectedLevelData.targetNumber[indexInTargetList] - GameScenes.GameSceneManager.GameTarget[indexInTargetList];
		
		showTargetCubeDecuctList[indexInTargetList] = cubeCount;	
	}
	
	public void PlayTargetCubeCollectAnim(int index)
	{
		// Plays the "Collected" state on animator layer 2 and fires the icon's firework particles.
		objAnimator[index].Play(collectStateHash, 2);	
		objParticle[index].Play();
	}

	/// <summary>
	/// For each target whose displayed count differs from its pending one, runs a 0.1-second text
	/// count formatted with "0". For example, it goes 5 to 3. Then it marks the new value as shown,
	/// so each change animates once. The check mark follows the remaining count computed from
	/// GameTarget, not the pending value, and is never set in boss levels.
	/// </summary>
	public void UpdateTargetPanelNumber()
	{
		if((selectedLevelData.objective == TALRORALevelData.OBJECTIVE.DestroyCube || selectedLevelData.objective == TALRORALevelData.OBJECTIVE.DefeatBoss || selectedLevelData.objective == TALRORALevelData.OBJECTIVE.Multiple))
		{
			if(GameScenes.GameSceneManager.GameTarget.Count > 0)
			{
				for(int i = 0 ; i < GameScenes.GameSceneManager.GameTarget.Count ; i++)
				{
					int cubeCount = selectedLevelData.targetNumber[i] - GameScenes.GameSceneManager.GameTarget[i];
					if(showTargetCubeCountList[i] != showTargetCubeDecuctList[i])
					{
						AnimationDriver.SetupRunningTextForTextCtrl(targetText[i].gameObject, showTargetCubeCountList[i], showTargetCubeDecuctList[i], 0.1f, "0");
						
						if(cubeCount == 0 && selectedLevelData.objective != TALRORALevelData.OBJECTIVE.DefeatBoss)
						{
							objAnimator[i].SetBool("AnimateCheckMark", true);
						}
						else if(objAnimator[i].GetBool("AnimateCheckMark"))
						{
							objAnimator[i].SetBool("AnimateCheckMark", false);
						}
						showTargetCubeCountList[i] = showTargetCubeDecuctList[i];
					}
				}
			}
		}
	}

	public void SetupDisplayTargetPanelNumber()
	{
		// Seeds both count lists with the current remaining values so no animation runs at start.
		// TargetTile1 entries use the gel count; other entries use target minus collected.
		showTargetCubeCountList = new List<int>();
		if((selectedLevelData.objective == TALRORALevelData.OBJECTIVE.DestroyCube || selectedLevelData.objective == TALRORALevelData.OBJECTIVE.DefeatBoss || selectedLevelData.objective == TALRORALevelData.OBJECTIVE.Multiple))
		{
			if(GameScenes.GameSceneManager.GameTarget.Count > 0)
			{
				for(int i = 0 ; i < GameScenes.GameSceneManager.GameTarget.Count ; i++)
				{
					int cubeCount = 0;
					if(selectedLevelData.targetType[i] == TALRORALevelData.TARGET_TYPE.TargetTile1)
					{
						cubeCount = GameScenes.GameSceneManager.JellyCount;
					}
					else
					{
						cubeCount = selectedLevelData.targetNumber[i] - GameScenes.GameSceneManager.GameTarget[i];
					}
					targetText[i].Text = string.Empty + cubeCount;
					
					showTargetCubeCountList.Add(cubeCount);
					showTargetCubeDecuctList.Add(cubeCount);
						
					if(cubeCount == 0 && selectedLevelData.objective != TALRORALevelData.OBJECTIVE.DefeatBoss)
					{
						objAnimator[i].SetBool("AnimateCheckMark", true);
					}
					else if(objAnimator[i].GetBool("AnimateCheckMark"))
					{
						objAnimator[i].SetBool("AnimateCheckMark", false);
					}
				}
			}
		}
		else if(selectedLevelData.objective == TALRORALevelData.OBJECTIVE.DestroyGel)
		{
			int jellyCount = GameScenes.GameSceneManager.JellyCount;
			targetText[0].Text = string.Empty + jellyCount;
			if(jellyCount == 0)
			{
				objAnimator[0].SetBool("AnimateCheckMark", true);
			}
			else if(objAnimator[0].GetBool("AnimateCheckMark"))
			{
				objAnimator[0].SetBool("AnimateCheckMark", false);
			}
		}
	}
	
	/// <summary>
	/// With no data, every visible objective icon enters the goal reminder state. With data, only
	/// icons whose cube type appears in ObjectiveType do. The type comes from the icon's sprite
	/// name through Enum.Parse, which throws when the name is not a CubeType member.
	/// </summary>
	public void ShowGoalReminder(GoalObjectiveData goalObjectiveData = null)
	{
		if (goalObjectiveData != null)
		{
			foreach (SwitchSprite switchSprite in _goalObjectiveSpriteList)
			{
				CubeType cubeType = getCubeTypeFromSprite(switchSprite);
				
				if (!goalObjectiveData.ObjectiveType.Contains(cubeType) || !switchSprite.gameObject.activeInHierarchy)
				{
					continue;
				}
				
				switchSprite.SetGuiMainState(GUIMainState.ActiveIdle);
				switchSprite.SetGuiSubState(GUISubState.GoalReminder);
			}
		}
		else
		{
			foreach (SwitchSprite switchSprite in _goalObjectiveSpriteList)
			{	
				if (!switchSprite.gameObject.activeInHierarchy)
				{
					continue;	
				}
				switchSprite.SetGuiMainState(GUIMainState.ActiveIdle);
				switchSprite.SetGuiSubState(GUISubState.GoalReminder);
			}
		}
	}
	
	public void PlaySpingingHourGlass(int totalSeconds)
	{
		if (EvilHourGlass != null)
		{
			// Drag animations start only from one of the three idle states, so a running animation
			// is not restarted. Only 1, 2 and 3 seconds have triggers; other values do nothing.
			if (EvilHourGlass.GetCurrentAnimatorStateInfo(0).IsName("Idle") ||
			    EvilHourGlass.GetCurrentAnimatorStateInfo(0).IsName("Idle Angry") ||
			    EvilHourGlass.GetCurrentAnimatorStateInfo(0).IsName("Idle Most Angry"))
			{
				switch(totalSeconds)
				{
				case 1:
					EvilHourGlass.SetTrigger("StartDragging");
					break;
				case 2:
					EvilHourGlass.SetTrigger("StartDragging2Sec");
					break;
				case 3:
					EvilHourGlass.SetTrigger("StartDragging3Sec");	
					break;
				}
					
			}
		}
	}

	public void StopHourGlass(float currentGameConstrainPercent)
	{
		if (EvilHourGlass != null)
		{
			// Picks the idle mood from the percent of constraint left. From 25 up to below 50
			// gives 1, from 0 up to below 25 gives 2, and anything else gives 0, including 50 and
			// above or negative values. For example, 30 gives 1. The Drop trigger then fires.
			if (currentGameConstrainPercent < 50 && currentGameConstrainPercent >= 25)
			{
				EvilHourGlass.SetInteger("IdleState",1);
			}
			else if (currentGameConstrainPercent < 25 && currentGameConstrainPercent >= 0)
			{
				EvilHourGlass.SetInteger("IdleState",2);	
			}
			else
			{
				EvilHourGlass.SetInteger("IdleState",0);
			}
			EvilHourGlass.SetTrigger("Drop");
		}
	}
	
	public void ForceStopHourGlass()
	{
		if (EvilHourGlass != null)
		{
			// Returns to the calm idle with no regard to the constraint, then drops.
			EvilHourGlass.SetInteger("IdleState",0);
			EvilHourGlass.SetTrigger("Drop");
		}
	}
#endregion//coroutine methods

#region helpermethods

	
	private CubeType getCubeTypeFromSprite(SwitchSprite switchSprite)
	{
		if (switchSprite.SpriteName == "Mud")
		{
			return CubeType.TargetTile1;
		}
		
		return (CubeType)Enum.Parse(typeof(CubeType), switchSprite.SpriteName);
	}
	
	private string getSpriteFromTargetType(TALRORALevelData.TARGET_TYPE type)
	{
		if (type == TALRORALevelData.TARGET_TYPE.TargetTile1)
		{
			return "Mud";
		}
		
		return type.ToString();
	}
	
	public GUIMainState GetObjectivePanelMainState(int objNumber)
	{
		// objNumber is 1-based: 1 reads the first icon. Out-of-range numbers such as 0 return
		// ActiveIdle instead of failing.
		if (_goalObjectiveSpriteList.Count > (objNumber - 1) && (objNumber - 1) >= 0)
		{
			return _goalObjectiveSpriteList[(objNumber - 1)].MainState;
		}
		
		return GUIMainState.ActiveIdle; 
	}
	
	public GUISubState GetObjectivePanelSubState(int objNumber)
	{
		// Same 1-based lookup; out-of-range numbers return None.
		if (_goalObjectiveSpriteList.Count > (objNumber - 1) && (objNumber - 1) >= 0)
		{
			return _goalObjectiveSpriteList[(objNumber - 1)].SubState;
		}
		
		return GUISubState.None;
	}
	
	public void SetShowGUI(bool show)
	{
		if (show)
		{
			// Before flying the bars in, the objective panel is taken out of the overlay layer and
			// moved back to z = 0.
			inst.ShowObjectiveDisplayOnBlackOverlay(false);
			
			if (_topGuiAnimator != null)
			{
				SetGuiMainState(GUIMainState.FlyIn, _topGuiAnimator);	
			}
			
			if (_buttomGuiAnimator != null)
			{
				SetGuiMainState(GUIMainState.FlyIn, _buttomGuiAnimator);	
			}
		}
		else
		{
			if (_topGuiAnimator != null)
			{
				SetGuiMainState(GUIMainState.FlyOut, _topGuiAnimator);	
			}
			
			if (_buttomGuiAnimator != null)
			{
				SetGuiMainState(GUIMainState.FlyOut, _buttomGuiAnimator);	
			}
		}
		
	}

	public void DisplayHourGlass(bool isShow)
	{
		if (HourGlassObj != null)
		{
		}
	}
	
	public bool IsTopGuiPlayAnimation()
	{	
		if (_topGuiAnimator != null)
		{	
			// Reports only whether base layer 0 is mid-transition.
			return _topGuiAnimator.IsInTransition(0);
		}
		
		return false;
	}
	
	public bool IsButtomGuiPlayAnimation()
	{
		if (_buttomGuiAnimator != null)
		{
			return _buttomGuiAnimator.IsInTransition(0);
		}
		
		return false;
	}
	
	/// <summary>
	/// Returns true as soon as the check coroutine starts. TopGUIMainState or ButtomGUIMainState
	/// changes only a frame later, and only if the animator is then in a transition. SetGuiSubState
	/// below returns true even when anim is null.
	/// </summary>
	public bool SetGuiMainState(GUIMainState mainState, Animator anim)
	{	
		if (anim != null)
		{
			StartCoroutine(CheckTransitionIsAvaliableForMainState(mainState, anim));
			return true;
		}
		
		return false;
	}

	public bool SetGuiSubState(GUISubState subState, Animator anim)
	{
		if (anim != null)
		{
			StartCoroutine(CheckTransitionIsAvaliableForSubState(subState, anim));
		}
		
		return true;
	}
	
	public void PlayGuageTimeout()
	{
		if (_topGuiGuage1 != null)
		{
			_topGuiGuage1.SetTrigger("TimeOut");
		}
	}
	
	public void ShowFreezeTimeBar(bool isShow)
	{
		if (_topGuiGuage1 != null)
		{
			_topGuiGuage1.SetBool("FreezeBar", isShow);
		}
	}
	
	public void ShowPlusFiveMoveAnimation()
	{
		if (_topGuiGuage1 != null)
		{
			_topGuiGuage1.SetTrigger("PlusMove");
		}
	}
	
	/// <summary>
	/// objectiveNumber is 0-based here, so 0 finds "Objective1". The icon's world position is
	/// raised by 23 scaled units, for example 46 with APP_SCALE 2. Without the panel, the zero
	/// vector is returned.
	/// </summary>
	public Vector3? GetObjectCubePositionInPanel(int objectiveNumber)
	{
		Transform objectPanel = topGUI.FindChild("MidPanel/ObjectiveDisplay");
		Vector3 position = new Vector3();
		
		if (objectPanel != null)
		{
			if (objectPanel.FindChild("Objective" + (objectiveNumber + 1)).FindChild("Anim").FindChild("Sprite").GetComponent<SwitchSprite>() == null)
			{
				return null;	
			}
			SwitchSprite sprite = objectPanel.FindChild("Objective" + (objectiveNumber + 1)).FindChild("Anim").FindChild("Sprite").GetComponent<SwitchSprite>();
			position = sprite.gameObject.transform.position;
			position += new Vector3(0.0f ,23.0f * Main.APP_SCALE, 0.0f);
		}
		
		return position;
	}
	
	public float GetScaleForCurrentTranstform()
	{
		return 0.3f;
	}
	
	/// <summary>
	/// Sets the animator's MainState integer and waits one frame so the animator can react. A
	/// transition on layer 0 counts as acceptance: the recorded main state is updated and the sub
	/// state reset to None. Any animator other than the top one is booked as the bottom bar.
	/// </summary>
	IEnumerator CheckTransitionIsAvaliableForMainState(GUIMainState newState, Animator anim)
	{
		if (anim != null)
		{
			anim.SetInteger("MainState", (int)newState);
			
			yield return 0;
			
			if (anim.IsInTransition(0))
			{
				if (anim == _topGuiAnimator)
				{
					TopGUIMainState = newState;
					TopGUISubState = GUISubState.None;
				}
				else
				{
					ButtomGUIMainState = newState;
					ButtomGUISubState = GUISubState.None;
				}
			}
		}
	}
	
	/// <summary>
	/// Sets SubState and waits one frame. The recorded sub state becomes the new value if the
	/// animator is in a transition, and None otherwise.
	/// </summary>
	IEnumerator CheckTransitionIsAvaliableForSubState(GUISubState newSubState, Animator anim)
	{
		if (anim != null)
		{
			anim.SetInteger("SubState", (int)newSubState);
			
			yield return 0;
			
			if (anim.IsInTransition(0))
			{
				if (anim == _topGuiAnimator)
				{
					TopGUISubState = newSubState;
				}
				else
				{
					ButtomGUISubState = newSubState;
				}
			}
			else
			{
				if (anim == _topGuiAnimator)
				{
					TopGUISubState = GUISubState.None;
				}
				else
				{
					ButtomGUISubState = GUISubState.None;
				}
			}
		}
	}
	
	/// <summary>
	/// Lifts the objective panel to z = -350 and moves it and every child transform, since
	/// GetComponentsInChildren includes the panel itself, to the "2nd_pass" layer so it stays
	/// visible above a dark overlay. Passing false restores z = 0 and "Default".
	/// </summary>
	public void ShowObjectiveDisplayOnBlackOverlay(bool isShow)
	{
		Transform objectPanel = topGUI.FindChild("MidPanel/ObjectiveDisplay");

		if(objectPanel == null)return;

		objectPanel.localPosition = new Vector3(objectPanel.localPosition.x, objectPanel.localPosition.y, isShow ? -350 : 0);

		Transform[] allObjectives = objectPanel.GetComponentsInChildren<Transform>();
		
		foreach (Transform sprite in allObjectives)
		{
			sprite.gameObject.layer = 
				LayerMask.NameToLayer(isShow ? "2nd_pass" : "Default");
		}
	}
	
	/// <summary>
	/// The disable flag is written inside the loop, so it changes only when at least one booster
	/// button is bound. ForceHideBoosterIcon below works the same way with the opposite value.
	/// </summary>
	public void ShowBoosterIcon()
	{
		foreach(TALLANOR.ButtonBooster Btn in gameBoosterButtonList)
		{
			Btn.PlayInitialAnimation(true);
			isDisableBoosterButton = false;	
		}
	}
	
	public void UpdateBoosterAmount()
	{
		foreach(TALLANOR.ButtonBooster Btn in gameBoosterButtonList)
		{
			Btn.SetupSprite();
		}
	}
	
	public void ForceHideBoosterIcon()
	{
		foreach(TALLANOR.ButtonBooster Btn in gameBoosterButtonList)
		{
			Btn.HideBoosterIcon();
			isDisableBoosterButton = true;
		}
	}
	
	public void ForceShowBoosterIcon()
	{
		foreach(TALLANOR.ButtonBooster Btn in gameBoosterButtonList)
		{
			Btn.DisplayBoosterIcon();
		}
	}
	
	public void HideAllIdolBoosterIcon()
	{
		// Both icons are hidden only when both are assigned.
		if(GoldIdolIcon!=null && DiamondIdolIcon != null)
		{
			GoldIdolIcon.gameObject.SetActive(false);
			DiamondIdolIcon.gameObject.SetActive(false);	
			
		}
	}
		
	public void ShowGoldIdolBoosterIcon()
	{
		GoldIdolIcon.gameObject.SetActive(true);	
	}
	
	public void ShowDiamondIdolBoosterIcon()
	{
		DiamondIdolIcon.gameObject.SetActive(true);
	}
	
	void setupBoosterIcon()
	{
		// The bar's buttons take the level's boosters in order.
		TALLANOR.ButtonBooster[] boosterButtons = GetComponentsInChildren<TALLANOR.ButtonBooster>(true);
		// Buttons are found under this object including inactive ones. Only the shorter of the two
		// counts is bound, and extra buttons are left untouched.
		for(int i = 0; i < gameplayBoosterList.Count && i < boosterButtons.Length; i++)
		{
			boosterButtons[i].BoosterType = gameplayBoosterList[i];
			boosterButtons[i].SetupSprite();
			gameBoosterButtonList.Add(boosterButtons[i]);
		}
	}
	
	/// <summary>
	/// Callback registered with BoosterManager. Each status updates the first button bound to its
	/// type; statuses for types with no button are ignored.
	/// </summary>
	void updateBoosterButtonGUI(List<BoosterStatus> boosterStatusList)
	{
		foreach(BoosterStatus newBoosterStatus in boosterStatusList)
		{
			TALLANOR.ButtonBooster boosterWithMatchingType = null;
			
			boosterWithMatchingType = gameBoosterButtonList.FirstOrDefault(b => b.BoosterType == newBoosterStatus.BoosterType);
			
			
			if (boosterWithMatchingType != null)
			{
				boosterWithMatchingType.CurrentState = newBoosterStatus.CurrentState;
				boosterWithMatchingType.DisplayAnimationfromBoosterState();
			}
		}
	}
	
	void setupObjectivetray()
	{
		if(ObjectiveDisplay != null && TargetScoreDisplay != null)
		{
			// Score levels show the first score threshold in the target score display instead of
			// the objective tray.
			if(selectedLevelData.objective == TALRORALevelData.OBJECTIVE.ReachScore)
			{
				ObjectiveDisplay.gameObject.SetActive(false);
				TargetScoreDisplay.gameObject.SetActive(true);
				TextCtrl scoreText = TargetScoreDisplay.FindChild("Score").GetComponent<TextCtrl>();
				scoreText.Text =  selectedLevelData.scoreTarget[0].ToString();
			}
			else
			{
				ObjectiveDisplay.gameObject.SetActive(true);
				TargetScoreDisplay.gameObject.SetActive(false);	
			}
		}
	}
	
	void setupGUI()
	{
		if(scoreText != null)
		{
			scoreText.Text = GameScenes.GameSceneManager.Score.ToString("N0",Localization.ci);
		}
	}
	
	public void SetUIValidTargetMode(bool enable)
	{
	}

	/// <summary>
	/// Gathers the values sent with stick analytics. The total comes from the inventory's main
	/// battery, not the local stickCharges copy. Two counts come from CollectiveManager lookups.
	/// The flag chooses between the ready event and the used event.
	/// </summary>
	public void DefineReadyChargeAndUseChargeAnalytic(string stickId, int chargeCost, bool sendAsReadyChargeEvent)
	{
		int currentLevel = selectedLevelData.id;
		
		int totalCharges = InventoryManager.Instance.MainBatteryCharges;
		
		int numberOfReporters = CollectiveManager.CountCollectionDataById("CDID0029", stickId);
		int totalNumberOfReporters = CollectiveManager.CountCollectionDataById("CDID0062", null);

		if (sendAsReadyChargeEvent)
		{
			AnalyticsHelper.getInstance().ReadyCharge(currentLevel, stickId, chargeCost, totalCharges, numberOfReporters, totalNumberOfReporters);
		}
		else
		{
			AnalyticsHelper.getInstance().UsedCharge(currentLevel, stickId, chargeCost, totalCharges, numberOfReporters, totalNumberOfReporters);
		}
	}
	
	/// <summary>
	/// Same pattern for consumables: one count for this item id and one total, then the ready or
	/// used event.
	/// </summary>
	public void DefineReadyStuff(string stuffId, bool sendAsReadyStuffEvent)
	{
		int currentLevel = selectedLevelData.id;
		
		int numberOfGizmos = CollectiveManager.CountCollectionDataById("CDID0017", stuffId);
		int totalNumberOfGizmos = CollectiveManager.CountCollectionDataById("CDID0063", null);
		
		if (sendAsReadyStuffEvent)
		{
			AnalyticsHelper.getInstance().ReadyStuff(currentLevel, stuffId, numberOfGizmos, totalNumberOfGizmos);
		}
		else
		{
			AnalyticsHelper.getInstance().UsedStuff(currentLevel, stuffId, numberOfGizmos, totalNumberOfGizmos);	
		}
	}
	#endregion //HELPER METHODS

	public void ShowObjective(int index)
	{
		// Indexes 0 to 3 reveal objective1 to objective4; any other index does nothing.
		switch (index) {
				
		case 0:
			objective1.gameObject.SetActive(true);
			break;
			
		case 1:
			objective2.gameObject.SetActive(true);
			break;
			
		case 2:
			objective3.gameObject.SetActive(true);
			break;
			
		case 3:
			objective4.gameObject.SetActive(true);
			break;
		}	
	}
	
	public void HideAllObjective()
	{
		objective1.gameObject.SetActive(false);
		objective2.gameObject.SetActive(false);
		objective3.gameObject.SetActive(false);
		objective4.gameObject.SetActive(false);
	}

	public void PlayLowMoveReminder(bool play = true)
	{
		// PingPong keeps the low-moves clip looping back and forth. Stopping switches it to Once,
		// so the clip halts at the end of its current pass instead of being cut off.
		if (play) {
			MoveReminderAnimation["low_moves"].wrapMode = WrapMode.PingPong;
			MoveReminderAnimation.Play();
		}
		else {
			MoveReminderAnimation["low_moves"].wrapMode = WrapMode.Once;	
		}
	}

	public void PlayStickHighLight() {
		if (stickHighlightAnim == null) {
			return;
		}

		stickHighlightAnim.Play("effect_gizmo_buttonAnimation");
	}

	/// <summary>
	/// Collects the filled slots from 1 upward and plays the highlight on one of them. rand.Next(0,
	/// n) returns 0 to n - 1, picking a random slot. stuffHighlightAnim is indexed by slot minus
	/// one. With no filled consumable slots, nothing plays.
	/// </summary>
	public void PlayGizmoHighLight() {
		List<int> indexArr = new List<int>();
		for (int i = 1; i < itemSlotButtons.Count(); i++)
		{
			Inventory.Item item = itemsInSlots[i];
			if( item == null )
			{
				continue;
			}

			indexArr.Add(i);
		}

		if (indexArr.Count >= 2) {
			int index = rand.Next(0, indexArr.Count);
			int itemSlotIndex = indexArr[index];
			stuffHighlightAnim[itemSlotIndex - 1].Play("effect_gizmo_buttonAnimation");
		}
		else if (indexArr.Count == 1) {
			int itemSlotIndex = indexArr[0];
			stuffHighlightAnim[itemSlotIndex - 1].Play("effect_gizmo_buttonAnimation");
		}
	}

	public void TriggerEmergencyBattery() {
		// The battery instance is used only for its Id on the popup button.
		LargeBattery item = new LargeBattery();

		emergencyBatteryPopup = (FailConfirmationPopup)PopupManager_uGUI.inst.SpawnPopup("FailConfirmationPopup");
		emergencyBatteryPopup.RemoveChoices();
		emergencyBatteryPopup.SetTitleText(Localization.T("EmergencyBatteryTitle"));
		emergencyBatteryPopup.SetCloseButtonForBattery();
		emergencyBatteryPopup.SetPopupUseType(FailConfirmationPopup.UseCaseType.EmergencyBattery);
		// The game is paused while the popup is open. RefillBattery or OnCloseButtonForBattery
		// resumes it.
		GameScenes.GameSceneManager.inst.Pause();

		bool isAvailable = true;
		string itemTextId = string.Empty;
		// The battery counts as unavailable when the board's ready flag is off or the cooldown
		// timestamp is still in the future. The popup then shows the already-used text and a
		// timer; otherwise it shows the offer.
		if (!GameScenes.GameSceneManager.boardManager.EmergencyBatteryReady || InventoryManager.Instance.PlayerInventory.TimeStampEmergencyBattery > DateTime.UtcNow.ToFileTime())
		{
			itemTextId = "EmergencyBatteryAlreadyUsed";
			emergencyBatteryPopup.ShowBatteryTimerText(GameScenes.GameSceneManager.boardManager.EmergencyBatteryReady);
			isAvailable = false;
		}
		else {
			itemTextId = "EmergencyBatteryGrabThis";
			emergencyBatteryPopup.ShowBatteryTimerText(false);
		}

		emergencyBatteryPopup.AddBatteryButton(item.Id, itemTextId, isAvailable, BoosterManager.inst.GetCostFromBoosterType(BoosterTypeDef.EmergencyBattery), "STUT6004");
		emergencyBatteryPopup.SendAnalyticOfferShown("STUT6004", "STUT6004", String.Empty);
	}

	/// <summary>
	/// Adds 10 charges to both the stored battery and the local copy, and starts a 24-hour
	/// cooldown. It closes the popup, clears the board's ready flag and resumes play. Clearing
	/// emergencyBatteryPopup stops Update's timer refresh.
	/// </summary>
	public void RefillBattery() {
		InventoryManager.Instance.AddChargesToMainBattery(10);
		AddStickCharges(10);
		InventoryManager.Instance.PlayerInventory.TimeStampEmergencyBattery = DateTime.UtcNow.AddHours(24).ToFileTime();

		PopupManager_uGUI.inst.DespawnPopup("FailConfirmationPopup");
		PopupManager_uGUI.inst.ClearHideStacks();
		GameScenes.GameSceneManager.inst.SetShowGoalReminder();
		GameScenes.GameSceneManager.boardManager.EmergencyBatteryReady = false;
		GameScenes.GameSceneManager.inst.Resume();
		emergencyBatteryPopup = null;
	}

	void OnCloseButtonForBattery() {
		GameScenes.GameSceneManager.inst.Resume();
		emergencyBatteryPopup = null;
	}

	public void SetShowEmergencyBatteryIcon(bool show) {
		Transform emergencyBatteryIcon = GetEmergencyBatteryIcon();

		// Whatever the caller asks, the icon stays hidden while the battery is unavailable for
		// either reason.
		if (!GameScenes.GameSceneManager.boardManager.EmergencyBatteryReady || InventoryManager.Instance.PlayerInventory.TimeStampEmergencyBattery > DateTime.UtcNow.ToFileTime()) {
			show = false;
		}
        emergencyBatteryIcon.gameObject.SetActive(show);
	}

	public Transform GetEmergencyBatteryIcon() {
		// Cached on first use from slot 0's button, so itemSlotButtons must already be set.
		if (emergencyBatteryIcon == null) {
			emergencyBatteryIcon = itemSlotButtons[0].transform.Find("Anim/EmergencyIndicator");
		}

		return emergencyBatteryIcon;
	}
}

using System.Collections.Generic;
using GameScenes;
using GameScenes.Data.Board;
using PathologicalGames;
using UnityEngine;

/// <summary>
/// Plays the board's visual effects. Each effect prefab is loaded once by name from Resources/FX,
/// spawned from the "SFXPool" pool, wrapped in its AbstractGameSFXObject and kept in the play
/// list until it reports finished; it is then despawned. The callbacks set here are handed the
/// results of effects that end in game work (a collected cube, a bomb to spawn, a boss hit).
/// </summary>
public class SFXManager : MonoBehaviour
{
	public static SFXManager inst;

	public delegate void StuffFxObjectIsDestroyDelegate(STUFF_FX_TYPE type, Vector2 positionInBoard, CubeType cubeType);
	public delegate void CreateBombFXDelegate(Vector2 positionInBoard);
	public delegate void CreateBombFXCompensationDelegate(Vector2 positionInBoard, CubeType type);
	public delegate void BossAttackFXDelegate(Vector2 positionInBoard);
	public delegate void FireballFXHitBossDelegate(CubeType type, string fireColour, int damage);
	public delegate void CollectCubeDestroyDelegate(CubeType type, int cubeStack);
	public delegate void MiddleStateBoosterDelegate(BOOSTER_FX_TYPE boosterType, Vector2 positionInBoard, CubeType cubeType, int cubeStack, object userData);

	const string POOL_NAME = "SFXPool";
	const string PREFAB_FOLDER = "FX/";
	// An Animator-driven effect ends at the latest this long after it starts, in case its
	// controller never reaches its end state.
	const float MAX_ANIMATOR_FX_TIME = 2f;
	// A booster effect whose Animator does not report "State2" counts as in its middle state
	// after this long.
	const float BOOSTER_MIDDLE_STATE_TIME = 0.5f;
	// A stuff effect delivers its strike at this time if its animation has not already done so.
	const float STUFF_STRIKE_TIME = 0.5f;
	const float STUFF_FX_TIME = 1f;
	const float TEXT_FX_TIME = 0.8f;
	const float SMALL_FX_TIME = 0.6f;
	// Effects are drawn in front of the board's cubes.
	const float FX_Z = -50f;
	// The first range of TotalCombinationFXObject starts at this combo.
	const int MIN_TOTAL_COMBO_FX = 4;

	public Material GrayscaleMaterial;

	private readonly Dictionary<string, Transform> prefabs = new Dictionary<string, Transform>();
	private readonly List<PlayingFX> playList = new List<PlayingFX>();

	private StuffFxObjectIsDestroyDelegate stuffFxStrikeCallback;
	private CreateBombFXDelegate bombCreateCallback;
	private CreateBombFXCompensationDelegate compensationBombCreateCallback;
	private BossAttackFXDelegate bossAttackCallback;
	private FireballFXHitBossDelegate fireballHitCallback;
	private CollectCubeDestroyDelegate collectCubeDestroyCallback;
	private MiddleStateBoosterDelegate middleStateBoosterCallback;

	private PlayingFX prismPowderFX;

	/// <summary>
	/// One effect in the play list.
	/// </summary>
	class PlayingFX
	{
		public AbstractGameSFXObject Fx;
		public float Delay;
		public float Age;
		public bool Started;
		public bool MiddleStateSent;
		public bool Endless;
		// Runs once when the effect is started, when it reaches its strike, and when it ends.
		public System.Action OnStart;
		public float StrikeTime = -1f;
		public System.Action OnStrike;
		public System.Action OnEnd;
	}

	/// <summary>
	/// An effect with no animation of its own to follow: it plays for a fixed time.
	/// </summary>
	class TimedFXObject : AbstractGameSFXObject
	{
		private readonly float duration;
		private float startTime;

		public TimedFXObject(Transform sfxTransformObject, float duration)
		{
			SFXObject = sfxTransformObject;
			this.duration = duration;
			IsPlayEffectTrigger = false;
		}

		public override void PlaySFX()
		{
			IsPlayEffectTrigger = true;
			startTime = Time.time;
			Animation legacy = SFXObject.GetComponentInChildren<Animation>();
			if (legacy != null)
			{
				legacy.Play();
			}
		}

		public override bool IsSFXPlaying()
		{
			return Time.time - startTime < duration;
		}
	}

	void Awake()
	{
		inst = this;
	}

	void OnDestroy()
	{
		if (inst == this)
		{
			inst = null;
		}
	}

	void Update()
	{
		float deltaTime = Time.deltaTime;
		foreach (PlayingFX entry in playList.ToArray())
		{
			if (!playList.Contains(entry))
			{
				continue;
			}
			if (entry.Fx.SFXObject == null)
			{
				// The effect's object went with its scene.
				playList.Remove(entry);
				continue;
			}
			if (!entry.Started)
			{
				if (entry.Delay > 0f)
				{
					entry.Delay -= deltaTime;
					continue;
				}
				StartEffect(entry);
			}
			else
			{
				entry.Age += deltaTime;
			}

			if (entry.OnStrike != null && entry.Age >= entry.StrikeTime)
			{
				System.Action strike = entry.OnStrike;
				entry.OnStrike = null;
				strike();
			}

			BoosterFXObject booster = entry.Fx as BoosterFXObject;
			if (booster != null && !entry.MiddleStateSent && IsInMiddleState(entry, booster))
			{
				entry.MiddleStateSent = true;
				if (middleStateBoosterCallback != null)
				{
					middleStateBoosterCallback(booster.SfxType, booster.PositionInBoard, booster.AttachCubeType, booster.AttachCubeStack, booster.UserData);
				}
			}

			if (entry.Endless)
			{
				continue;
			}
			bool playing = entry.Fx.IsSFXPlaying();
			if (entry.Fx.AnimatorTransformObj != null && entry.Age >= MAX_ANIMATOR_FX_TIME)
			{
				playing = false;
			}
			if (!playing)
			{
				EndEffect(entry);
			}
		}
	}

	#region Callbacks

	public void SetupOnStuffFxStrikeCallBack(StuffFxObjectIsDestroyDelegate callback)
	{
		stuffFxStrikeCallback = callback;
	}

	public void TriggerOnStuffFxStrikeCallback(STUFF_FX_TYPE type, Vector2 positionInBoard, CubeType cubeType)
	{
		if (stuffFxStrikeCallback != null)
		{
			stuffFxStrikeCallback(type, positionInBoard, cubeType);
		}
	}

	/// <summary>
	/// The effect reports this board position to the strike callback when its animation strikes.
	/// </summary>
	public void RegisterStuffFXTileData(Transform sfx, STUFF_FX_TYPE type, Vector2 positionInBoard, CubeType attachCubeType = CubeType.None)
	{
		if (sfx == null)
		{
			return;
		}
		StuffAnimationCallback callback = sfx.GetComponent<StuffAnimationCallback>();
		if (callback == null)
		{
			callback = sfx.gameObject.AddComponent<StuffAnimationCallback>();
		}
		callback.AddData(type, positionInBoard, attachCubeType);
	}

	public void SetupBombCreateCallBack(CreateBombFXDelegate callback)
	{
		bombCreateCallback = callback;
	}

	public void SetupCompensationBombCreateCallBack(CreateBombFXCompensationDelegate callback)
	{
		compensationBombCreateCallback = callback;
	}

	public void SetupBossAttackFxCallback(BossAttackFXDelegate callback)
	{
		bossAttackCallback = callback;
	}

	public void SetupFireballHitCallBack(FireballFXHitBossDelegate callback)
	{
		fireballHitCallback = callback;
	}

	public void SetupCollectCubeDestroyCallBack(CollectCubeDestroyDelegate callback)
	{
		collectCubeDestroyCallback = callback;
	}

	/// <summary>
	/// Called once for each booster effect when its animation reaches the middle state ("State2").
	/// </summary>
	public void SetupMiddleStateBoosterCallBack(MiddleStateBoosterDelegate callback)
	{
		middleStateBoosterCallback = callback;
	}

	/// <summary>
	/// Drops the callbacks of the booster or item in use; the board's own callbacks stay.
	/// </summary>
	public void UnbindAllCallBack()
	{
		middleStateBoosterCallback = null;
		stuffFxStrikeCallback = null;
	}

	#endregion

	#region Boosters

	public void PlayBoosterFX(BOOSTER_FX_TYPE type, float x, float y, Vector2 positionInBoard, float scale = 1f,
		CubeType attachCubeType = CubeType.None, int attachCubeStack = 1, object userData = null)
	{
		Transform sfx = Spawn("BoosterFX_" + type, new Vector3(x, y, FX_Z));
		sfx.localScale = new Vector3(sfx.localScale.x * scale, sfx.localScale.y * scale, sfx.localScale.z);
		BoosterFXObject fx = new BoosterFXObject(sfx);
		fx.SfxType = type;
		fx.BoosterKey = type.ToString();
		fx.PositionInBoard = positionInBoard;
		fx.AttachCubeType = attachCubeType;
		fx.AttachCubeStack = attachCubeStack;
		fx.UserData = userData;
		Add(fx);
	}

	/// <summary>
	/// True once the booster effect on that board position has passed its middle state, or is gone.
	/// </summary>
	public bool IsBoosterEffectIsPlayingInMiddleState(BOOSTER_FX_TYPE type, float boardX, float boardY)
	{
		PlayingFX entry = FindBooster(type, boardX, boardY);
		return entry == null || entry.MiddleStateSent;
	}

	public bool IsBoosterIsExistInPlayList(BOOSTER_FX_TYPE type, float boardX, float boardY)
	{
		return FindBooster(type, boardX, boardY) != null;
	}

	public bool IsAnyBoosterFXStillExistInPlayList(BOOSTER_FX_TYPE type)
	{
		return playList.Exists(e => e.Fx is BoosterFXObject && ((BoosterFXObject)e.Fx).SfxType == type);
	}

	/// <summary>
	/// Fires the "TriggerFX" of every playing effect of that booster at once (the swap plays its
	/// two halves together).
	/// </summary>
	public void SetTriggerBoosterFX(BOOSTER_FX_TYPE type)
	{
		foreach (PlayingFX entry in playList)
		{
			BoosterFXObject booster = entry.Fx as BoosterFXObject;
			if (booster != null && booster.SfxType == type && booster.AnimatorTransformObj != null)
			{
				booster.AnimatorTransformObj.SetTrigger("TriggerFX");
			}
		}
	}

	public void StopBoosterFX()
	{
		foreach (PlayingFX entry in playList.ToArray())
		{
			if (entry.Fx is BoosterFXObject)
			{
				Despawn(entry);
			}
		}
	}

	#endregion

	#region Bombs and blasts

	public void PlayStreakFX(STREAK_FX_TYPE type, float x, float y, float scale = 1f)
	{
		Transform sfx = Spawn("StreakFX_" + type, new Vector3(x, y, FX_Z));
		sfx.localScale = new Vector3(sfx.localScale.x * scale, sfx.localScale.y * scale, sfx.localScale.z);
		StreakFXObject fx = new StreakFXObject(sfx);
		fx.SfxType = type;
		Add(fx);
	}

	public void PlayChargeStreakFX(STREAK_FX_TYPE type, CubeType chargeCubeType, float x, float y, float scale = 1f)
	{
		Transform sfx = Spawn("ChargeStreakFX_" + type, new Vector3(x, y, FX_Z));
		sfx.localScale = new Vector3(sfx.localScale.x * scale, sfx.localScale.y * scale, sfx.localScale.z);
		StreakChargeFXObject fx = new StreakChargeFXObject(sfx);
		fx.SfxType = type;
		fx.ChargeCubeType = chargeCubeType;
		Add(fx);
	}

	public void PlayBombBlastFX(CubeType bombType, CubeType cubeType, float x, float y)
	{
		Add(new BombBlastFXObject(Spawn("BombBlastFX_" + bombType, new Vector3(x, y, FX_Z))));
	}

	/// <summary>
	/// level is the blocker's strength before the hit, 0 to 4.
	/// </summary>
	public void PlayBlockerBreakFX(int level, float x, float y)
	{
		Add(new BlockerBreakFXObject(Spawn("BlockerBreakFX" + level, new Vector3(x, y, FX_Z))));
	}

	public void PlayBlockBlastFX(float x, float y)
	{
		Add(new BlastBlockerFXObject(Spawn("BlockBlastFX", new Vector3(x, y, FX_Z))));
	}

	/// <summary>
	/// A bolt from the colour bomb's tile to a tile of its colour.
	/// </summary>
	public void PlayThunderEffect(CubeType cubeType, float fromX, float fromY, float toX, float toY, Vector2 fromBoard, Vector2 toBoard)
	{
		Transform sfx = Spawn("ThunderFX", new Vector3(fromX, fromY, FX_Z));
		ColorBombBlastFxObject fx = new ColorBombBlastFxObject(sfx);
		fx.AttachCubeType = cubeType;
		fx.TilePos = new Vector3(fromX, fromY, FX_Z);
		fx.FlyTarget = new Vector3(toX, toY, FX_Z);
		Add(fx);
	}

	public void PlayCreateBombExlpode(Vector3 position, CubeType type)
	{
		Transform sfx = Spawn("CreateBombExplodeFX", new Vector3(position.x, position.y, FX_Z));
		CreateBombTileExplodeFxObject fx = new CreateBombTileExplodeFxObject(sfx);
		fx.SpawnPosition = position;
		fx.Type = type;
		Add(fx);
	}

	/// <summary>
	/// A trail from the character to a tile; on arrival the bomb-create callback gets the tile.
	/// </summary>
	public void PlayCreateBombTrail(Vector3 origin, Vector3 target, Vector2 positionInBoard)
	{
		CreateBombTileTrailFxObject fx = NewTrail("CreateBombTrailFX", origin, target, positionInBoard);
		fx.SetupParticleReachTargetCallback(OnBombTrailReached);
		Add(fx);
	}

	public void PlayCreateBombTrailForCompensation(Vector3 origin, Vector3 target, Vector2 positionInBoard, CubeType type)
	{
		CreateBombTileTrailFxObject fx = NewTrail("CreateBombTrailFX", origin, target, positionInBoard);
		fx.Type = type;
		fx.SetupParticleReachTargetCompensationCallback(OnCompensationTrailReached);
		Add(fx);
	}

	public void PlayBossAttackFx(Vector3 bossPosition, Vector3 target, Vector2 positionInBoard)
	{
		CreateBombTileTrailFxObject fx = NewTrail("BossAttackFX", bossPosition, target, positionInBoard);
		fx.dontScaleDownOverTime = true;
		fx.SetupBossAttachCallback(OnBossAttackReached);
		Add(fx);
	}

	#endregion

	#region Collecting and the boss

	public void PlayCollectCubeFX(CubeType type, Vector3 from, Vector2 positionInBoard, Vector3 target)
	{
		PlayCollectCubeFX(type, from, target, 1, false);
	}

	/// <summary>
	/// A cube flying to its goal; on arrival the collect callback gets the cube and its stack.
	/// </summary>
	public void PlayCollectCubeFX(CubeType type, Vector3 from, Vector2 positionInBoard, Vector3 target, int cubeStack)
	{
		PlayCollectCubeFX(type, from, target, cubeStack, true);
	}

	public void PlayCollectMinionFX(CubeType type, Vector3 from, Vector2 positionInBoard, Vector3 target, int cubeStack)
	{
		Transform sfx = Spawn("CollectMinionFX", from);
		CollectMinionFxObject fx = new CollectMinionFxObject(sfx);
		fx.AttachCubeType = type;
		fx.TilePos = from;
		fx.FlyTarget = target;
		fx.cubeStack = cubeStack;
		fx.easeRand = RandomEase(fx.easeListCount);
		PlayingFX entry = Add(fx);
		entry.OnEnd = () => SendCollected(type, cubeStack);
	}

	public void PlayFireBallAttack(string stickName, Vector3 spawnPosition, Vector3 target, CubeType type, int damage)
	{
		Transform sfx = Spawn("FireballTrailFX_" + stickName, spawnPosition);
		FireballTrailFxObject fx = new FireballTrailFxObject(sfx);
		fx.SpawnPosition = spawnPosition;
		fx.FlyTarget = target;
		fx.AttachCubeType = type;
		fx.Damage = damage;
		fx.FireballColor = stickName;
		fx.easeRand = RandomEase(fx.easeListCount);
		fx.SetupFireballHitCallBack(OnFireballHit);
		Add(fx);
	}

	public void PlayFireBallExplode(string fireColour, Vector3 bossPosition, int damage)
	{
		Transform sfx = Spawn("FireballExplodeFX_" + fireColour, bossPosition);
		FireballExplodeFxObject fx = new FireballExplodeFxObject(sfx);
		fx.SpawnPosition = bossPosition;
		fx.FireballColor = fireColour;
		fx.Damage = damage;
		Add(fx);
	}

	#endregion

	#region Items

	public Transform PlayStuffFX(STUFF_FX_TYPE type, float x, float y, float z)
	{
		return AddStuff("StuffFX_" + type, new Vector3(x, y, z), 0f).Fx.SFXObject;
	}

	/// <summary>
	/// The effect on a tile; with registerOnStrike its strike reports that tile.
	/// </summary>
	public Transform PlayStuffFX(STUFF_FX_TYPE type, GameTile<GenericBoardTileData> gameTile, bool registerOnStrike)
	{
		PlayingFX entry = AddStuff("StuffFX_" + type, StuffPosition(gameTile), 0f);
		if (registerOnStrike)
		{
			RegisterStuffFXTileData(entry.Fx.SFXObject, type, new Vector2(gameTile.X, gameTile.Y));
		}
		return entry.Fx.SFXObject;
	}

	/// <summary>
	/// As above, started after a delay (the tile data is registered when it starts).
	/// </summary>
	public void PlayStuffFX(STUFF_FX_TYPE type, GameTile<GenericBoardTileData> gameTile, float delay, bool registerOnStrike)
	{
		Vector2 positionInBoard = new Vector2(gameTile.X, gameTile.Y);
		PlayingFX entry = AddStuff("StuffFX_" + type, StuffPosition(gameTile), delay);
		if (registerOnStrike)
		{
			entry.OnStart = () => RegisterStuffFXTileData(entry.Fx.SFXObject, type, positionInBoard);
		}
	}

	public Transform PlayBossSleepingFX(STUFF_FX_TYPE type, float x, float y, float z)
	{
		return AddStuff("BossSleepingFX_" + type, new Vector3(x, y, z), 0f).Fx.SFXObject;
	}

	/// <summary>
	/// The prism powder's glow over the board, until StopPrismPowderFX.
	/// </summary>
	public void PlayPrismPowderFX()
	{
		if (prismPowderFX != null && playList.Contains(prismPowderFX))
		{
			return;
		}
		prismPowderFX = Add(new TimedFXObject(Spawn("PrismPowderFX", new Vector3(0f, 0f, FX_Z)), 0f));
		prismPowderFX.Endless = true;
	}

	public void StopPrismPowderFX()
	{
		if (prismPowderFX != null && playList.Contains(prismPowderFX))
		{
			Despawn(prismPowderFX);
		}
		prismPowderFX = null;
	}

	#endregion

	#region Small effects

	public void PlayTotalCombinationFX(int totalCombo)
	{
		if (totalCombo < MIN_TOTAL_COMBO_FX)
		{
			return;
		}
		Transform sfx = Spawn("TotalCombinationFX", new Vector3(0f, 0f, FX_Z));
		TotalCombinationFXObject fx = new TotalCombinationFXObject(sfx, totalCombo);
		PlayingFX entry = Add(fx);
		entry.OnEnd = () =>
		{
			if (fx.IsPlayEffectTrigger)
			{
				fx.Reset();
			}
		};
	}

	public void PlayTextFX(TEXT_FX_TYPE type, float x, float y, string text)
	{
		Transform sfx = Spawn("TextFX_" + type, new Vector3(x, y, FX_Z));
		tk2dTextMesh textMesh = sfx.GetComponentInChildren<tk2dTextMesh>();
		if (textMesh != null)
		{
			textMesh.text = text;
			textMesh.Commit();
		}
		Add(new TimedFXObject(sfx, TEXT_FX_TIME));
	}

	/// <summary>
	/// The burst of a collected cube; type is its (int)CubeType.
	/// </summary>
	public void PlayFruitFX(int type, float x, float y)
	{
		PlaySmallFX("FruitFX_" + (CubeType)type, x, y);
	}

	public void PlayMudFX(float x, float y)
	{
		PlaySmallFX("MudFX", x, y);
	}

	public void PlayTarFX(float x, float y)
	{
		PlaySmallFX("TarFX", x, y);
	}

	public void PlayWebBreak(float x, float y)
	{
		PlaySmallFX("WebBreakFX", x, y);
	}

	public void PlayParticleFX(PARTICLE_FX_TYPE type, float x, float y, float z, float rotation, float delay)
	{
		Transform sfx = Spawn("ParticleFX_" + type, new Vector3(x, y, z));
		sfx.rotation = Quaternion.Euler(0f, 0f, rotation);
		PlayingFX entry = Add(new TimedFXObject(sfx, SMALL_FX_TIME));
		SetDelay(entry, delay);
		entry.OnStart = () =>
		{
			foreach (ParticleSystem particle in sfx.GetComponentsInChildren<ParticleSystem>(true))
			{
				particle.Play();
			}
		};
	}

	/// <summary>
	/// Greys out a uGUI button (on) or gives it back its own material (off).
	/// </summary>
	public void SwitchMaterialUGUI(GameObject target, bool grayscale)
	{
		if (target == null)
		{
			return;
		}
		if (grayscale && GrayscaleMaterial == null)
		{
			GrayscaleMaterial = Resources.Load<Material>("Materials/UIGrayscale");
		}
		foreach (UnityEngine.UI.Graphic graphic in target.GetComponentsInChildren<UnityEngine.UI.Graphic>(true))
		{
			graphic.material = grayscale ? GrayscaleMaterial : null;
		}
	}

	#endregion

	#region Play list

	private Transform Spawn(string prefabName, Vector3 position)
	{
		Transform prefab;
		if (!prefabs.TryGetValue(prefabName, out prefab) || prefab == null)
		{
			prefab = Resources.Load<GameObject>(PREFAB_FOLDER + prefabName).transform;
			prefabs[prefabName] = prefab;
		}
		Transform sfx = PoolManager.Pools[POOL_NAME].Spawn(prefab, position, Quaternion.identity);
		// A reused instance may have been scaled or turned by its last flight.
		sfx.localScale = prefab.localScale;
		sfx.localRotation = prefab.localRotation;
		return sfx;
	}

	private PlayingFX Add(AbstractGameSFXObject fx)
	{
		PlayingFX entry = new PlayingFX();
		entry.Fx = fx;
		playList.Add(entry);
		return entry;
	}

	private PlayingFX AddStuff(string prefabName, Vector3 position, float delay)
	{
		Transform sfx = Spawn(prefabName, position);
		PlayingFX entry = Add(new TimedFXObject(sfx, STUFF_FX_TIME));
		SetDelay(entry, delay);
		// The effect's animation calls StrikeCallback at its strike frame; one that has no such
		// event strikes at STUFF_STRIKE_TIME. Either way the registered data is sent once.
		entry.StrikeTime = STUFF_STRIKE_TIME;
		entry.OnStrike = () =>
		{
			StuffAnimationCallback callback = sfx.GetComponent<StuffAnimationCallback>();
			if (callback != null)
			{
				callback.StrikeCallback();
			}
		};
		return entry;
	}

	/// <summary>
	/// A delayed effect stays hidden until it starts.
	/// </summary>
	private void SetDelay(PlayingFX entry, float delay)
	{
		entry.Delay = delay;
		if (delay > 0f)
		{
			entry.Fx.SFXObject.gameObject.SetActive(false);
		}
	}

	private void PlaySmallFX(string prefabName, float x, float y)
	{
		Add(new TimedFXObject(Spawn(prefabName, new Vector3(x, y, FX_Z)), SMALL_FX_TIME));
	}

	private Vector3 StuffPosition(GameTile<GenericBoardTileData> gameTile)
	{
		Vector3 position = gameTile.UserData.TileSceneObject.transform.position;
		return new Vector3(position.x, position.y, FX_Z);
	}

	private CreateBombTileTrailFxObject NewTrail(string prefabName, Vector3 origin, Vector3 target, Vector2 positionInBoard)
	{
		Transform sfx = Spawn(prefabName, origin);
		CreateBombTileTrailFxObject fx = new CreateBombTileTrailFxObject(sfx);
		fx.TilePos = origin;
		fx.FlyTarget = target;
		fx.PositionInBoard = positionInBoard;
		fx.easeRand = RandomEase(fx.easeListCount);
		fx.delayDestroyTime = SMALL_FX_TIME;
		return fx;
	}

	private void PlayCollectCubeFX(CubeType type, Vector3 from, Vector3 target, int cubeStack, bool runCallback)
	{
		Transform sfx = Spawn("CollectCubeFX", from);
		CollectCubeFxObject fx = new CollectCubeFxObject(sfx);
		fx.AttachCubeType = type;
		fx.TilePos = from;
		fx.FlyTarget = target;
		fx.cubeStack = cubeStack;
		fx.ShouldRunCallback = runCallback;
		fx.easeRand = RandomEase(fx.easeListCount);
		PlayingFX entry = Add(fx);
		entry.OnEnd = () =>
		{
			if (fx.ShouldRunCallback)
			{
				SendCollected(type, cubeStack);
			}
		};
	}

	private static Vector2 RandomEase(int count)
	{
		return new Vector2(Random.Range(0, count), Random.Range(0, count));
	}

	private void SendCollected(CubeType type, int cubeStack)
	{
		if (collectCubeDestroyCallback != null)
		{
			collectCubeDestroyCallback(type, cubeStack);
		}
	}

	private void OnBombTrailReached(Vector2 positionInBoard)
	{
		if (bombCreateCallback != null)
		{
			bombCreateCallback(positionInBoard);
		}
	}

	private void OnCompensationTrailReached(Vector2 positionInBoard, CubeType type)
	{
		if (compensationBombCreateCallback != null)
		{
			compensationBombCreateCallback(positionInBoard, type);
		}
	}

	private void OnBossAttackReached(Vector2 positionInBoard)
	{
		if (bossAttackCallback != null)
		{
			bossAttackCallback(positionInBoard);
		}
	}

	private void OnFireballHit(CubeType type, string fireColour, int damage)
	{
		if (fireballHitCallback != null)
		{
			fireballHitCallback(type, fireColour, damage);
		}
	}

	private void StartEffect(PlayingFX entry)
	{
		entry.Started = true;
		if (!entry.Fx.SFXObject.gameObject.activeSelf)
		{
			entry.Fx.SFXObject.gameObject.SetActive(true);
		}
		if (entry.OnStart != null)
		{
			entry.OnStart();
		}
		entry.Fx.PlaySFX();
	}

	private bool IsInMiddleState(PlayingFX entry, BoosterFXObject booster)
	{
		if (booster.AnimatorTransformObj != null && booster.IsReachState2())
		{
			return true;
		}
		return entry.Age >= BOOSTER_MIDDLE_STATE_TIME;
	}

	private PlayingFX FindBooster(BOOSTER_FX_TYPE type, float boardX, float boardY)
	{
		return playList.Find(e =>
		{
			BoosterFXObject booster = e.Fx as BoosterFXObject;
			return booster != null && booster.SfxType == type
				&& Mathf.Approximately(booster.PositionInBoard.x, boardX) && Mathf.Approximately(booster.PositionInBoard.y, boardY);
		});
	}

	private void EndEffect(PlayingFX entry)
	{
		// A strike still owed is sent before the effect goes.
		if (entry.OnStrike != null)
		{
			System.Action strike = entry.OnStrike;
			entry.OnStrike = null;
			strike();
		}
		Despawn(entry);
		if (entry.OnEnd != null)
		{
			entry.OnEnd();
		}
	}

	private void Despawn(PlayingFX entry)
	{
		playList.Remove(entry);
		Transform sfx = entry.Fx.SFXObject;
		if (sfx == null)
		{
			return;
		}
		Transition transition = sfx.GetComponent<Transition>();
		if (transition != null)
		{
			transition.Stop();
		}
		SpawnPool pool;
		if (PoolManager.Pools.TryGetValue(POOL_NAME, out pool) && pool.IsSpawned(sfx))
		{
			pool.Despawn(sfx);
		}
		else
		{
			Destroy(sfx.gameObject);
		}
	}

	#endregion
}

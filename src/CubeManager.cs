using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using PathologicalGames;
using GameScenes.Data.Board;
using GameScenes.Data.GameObject.Cubes;

/// <summary>
/// Owns the cube config and the scene objects of everything placed on the board: cubes, tile bombs,
/// walls and the selection indicator, all spawned from the "CubePool" under this object (the board's
/// cubes layer). Also keeps the time bomb counters and the cube type classifiers.
/// </summary>
public class CubeManager : MonoBehaviour
{
	private const string CUBE_CONFIG_FILE = "CubesConfig.xml";
	private const string CUBE_POOL_NAME = "CubePool";
	// A wall that never reaches its finish state is despawned after this many seconds anyway.
	private const float WALL_DESTROY_TIMEOUT = 1f;

	public static CubeManager inst;

	/// <summary>
	/// Cube and wall prefabs, each named after its CubeType; a type without one uses
	/// defaultCubePrefab.
	/// </summary>
	public Transform[] cubePrefabs;
	public Transform defaultCubePrefab;
	public Transform selectCubeIndicatorPrefab;

	public Dictionary<CubeType, CubeConfig> cubeConfigList;
	public Dictionary<GenericCube, int> timeBombList = new Dictionary<GenericCube, int>();

	/// <summary>
	/// The count a newly spawned time bomb starts from; the board file sets it on each load.
	/// </summary>
	public int TimeBombCountDown { get; set; }

	private SpawnPool cubePool;
	private Transform selectCubeIndicator;

	void Awake()
	{
		inst = this;
		LoadCubeConfig();
	}

	void OnDestroy()
	{
		if (inst == this)
		{
			inst = null;
		}
	}

	private void LoadCubeConfig()
	{
		cubeConfigList = new Dictionary<CubeType, CubeConfig>();
		string xml = FileManager.LoadAppFile(CUBE_CONFIG_FILE);
		if (string.IsNullOrEmpty(xml))
		{
			Debug.LogError("CubeManager: no cube config " + CUBE_CONFIG_FILE);
			return;
		}

		CubesConfigData data = XML.DeserializeObject<CubesConfigData>(xml);
		foreach (CubeConfig config in data.cubesConfig)
		{
			CubeType type = (CubeType)Enum.Parse(typeof(CubeType), config.Name);
			cubeConfigList[type] = config;
		}
	}

	/// <summary>
	/// The pool is made on first use, and again after the board destroyed it.
	/// </summary>
	private SpawnPool CubePool
	{
		get
		{
			if (cubePool == null)
			{
				cubePool = PoolManager.Pools[CUBE_POOL_NAME];
				cubePool.transform.parent = transform;
				cubePool.transform.localPosition = Vector3.zero;
				cubePool.transform.localScale = Vector3.one;
			}
			return cubePool;
		}
	}

	private Transform GetPrefab(CubeType type)
	{
		string name = type.ToString();
		if (cubePrefabs != null)
		{
			foreach (Transform prefab in cubePrefabs)
			{
				if (prefab != null && prefab.name == name)
				{
					return prefab;
				}
			}
		}
		return defaultCubePrefab;
	}

	private Transform SpawnSceneObject(CubeType type, Vector3 localPosition)
	{
		Transform sceneObject = CubePool.Spawn(GetPrefab(type), transform.position, Quaternion.identity);
		sceneObject.name = type.ToString();
		sceneObject.localPosition = localPosition;
		sceneObject.localScale = Vector3.one;
		// Cubes are moved by the tween driver, which keeps its state on the object.
		if (sceneObject.GetComponent<Transition>() == null)
		{
			sceneObject.gameObject.AddComponent<Transition>();
		}
		return sceneObject;
	}

	private void DespawnSceneObject(Transform sceneObject)
	{
		if (sceneObject == null)
		{
			return;
		}

		// An object despawned already (or whose pool is gone) is left alone.
		if (cubePool != null && cubePool.IsSpawned(sceneObject))
		{
			cubePool.Despawn(sceneObject);
		}
	}

	/// <summary>
	/// A cube at its tile position with its scene object; placed in no tile.
	/// </summary>
	private GenericCube CreateCube(CubeType type, Vector2 positionInBoard)
	{
		GenericCube cube = new GenericCube();
		cube.Type = type;
		cube.PositionInBoard = positionInBoard;
		cube.SceneObject = SpawnSceneObject(type, cube.PositionInScene);
		cube.CubeSprite = cube.SceneObject.GetComponentInChildren<SpriteRenderer>();
		if (IsTimeBomb(type))
		{
			SetTimeBomb(cube, TimeBombCountDown);
		}
		return cube;
	}

	private TileLayer GetTileLayer(CubeType type)
	{
		return (TileLayer)Enum.Parse(typeof(TileLayer), cubeConfigList[type].TileLayer);
	}

	/// <summary>
	/// Spawns the cube and puts it in the tile, in the layer its config names.
	/// </summary>
	public GenericCube SpawnCubeInTile(CubeType type, GenericBoardTileData tile)
	{
		GenericCube cube = CreateCube(type, tile.PositionInBoard);
		tile.SetCubeData(GetTileLayer(type), cube);
		return cube;
	}

	/// <summary>
	/// A cube for a refill: its scene position is raised by dropHeight above its tile, from where the
	/// caller drops it. The caller puts it in the tile.
	/// </summary>
	public GenericCube SpawnCubeForDropAtDropPoint(CubeType type, Vector2 positionInBoard, float dropHeight)
	{
		GenericCube cube = CreateCube(type, positionInBoard);
		cube.PositionInScene += new Vector3(0f, dropHeight, 0f);
		cube.SceneObject.localPosition = cube.PositionInScene;
		return cube;
	}

	/// <summary>
	/// A cube coming out of a portal: it belongs to the tile at once, but its scene object starts
	/// yOffset above it, and the caller slides it down.
	/// </summary>
	public void SpawnCubeInTileForPortal(CubeType type, NormalBoardTile tile, float yOffset)
	{
		GenericCube cube = SpawnCubeInTile(type, tile);
		cube.SceneObject.localPosition = cube.PositionInScene + new Vector3(0f, yOffset, 0f);
	}

	/// <summary>
	/// The cube's scene object goes back to the pool; the caller clears the tile.
	/// </summary>
	public void DeSpawnCube(GenericCube cube)
	{
		if (cube == null)
		{
			return;
		}

		timeBombList.Remove(cube);
		DespawnSceneObject(cube.SceneObject);
	}

	public GenericWall SpawnWall(int cubeType, Vector2 positionInGrid, WallManager.WallSide direction)
	{
		GenericWall wall = new GenericWall();
		wall.Type = (CubeType)cubeType;
		wall.WallDirection = direction;
		wall.PositionInGrid = positionInGrid;
		CubeConfig config = cubeConfigList[wall.Type];
		wall.SetupConfig(config.IsMovable, false);
		wall.SceneObject = SpawnSceneObject(wall.Type, wall.PositionInScene);
		SpriteRenderer[] sprites = wall.SceneObject.GetComponentsInChildren<SpriteRenderer>();
		wall.CubeSprites.AddRange(sprites);
		if (sprites.Length > 0)
		{
			wall.CubeSprite = sprites[0];
		}
		return wall;
	}

	/// <summary>
	/// Plays the wall's break and despawns it once the break has finished.
	/// </summary>
	public void DeSpawnWall(GenericWall wall)
	{
		if (wall == null || wall.SceneObject == null)
		{
			return;
		}

		if (wall.animator == null)
		{
			ForceDeSpawnWall(wall);
			return;
		}

		wall.TriggerAnimationTransition("destroy");
		StartCoroutine(DespawnWallWhenReady(wall));
	}

	private IEnumerator DespawnWallWhenReady(GenericWall wall)
	{
		float waited = 0f;
		while (!wall.IsWallReadyToDestroy() && waited < WALL_DESTROY_TIMEOUT)
		{
			waited += Time.deltaTime;
			yield return null;
		}
		ForceDeSpawnWall(wall);
	}

	public void ForceDeSpawnWall(GenericWall wall)
	{
		if (wall == null)
		{
			return;
		}

		DespawnSceneObject(wall.SceneObject);
	}

	public void SpawnSelectCubeIndicator(Vector3 positionInScene)
	{
		DespawnSelectedCubeIndicator();
		if (selectCubeIndicatorPrefab == null)
		{
			return;
		}

		// In front of every layer of the tile.
		selectCubeIndicator = CubePool.Spawn(selectCubeIndicatorPrefab, transform.position, Quaternion.identity);
		selectCubeIndicator.localPosition = new Vector3(positionInScene.x, positionInScene.y, -10f);
		selectCubeIndicator.localScale = Vector3.one;
	}

	public void DespawnSelectedCubeIndicator()
	{
		if (selectCubeIndicator == null)
		{
			return;
		}

		DespawnSceneObject(selectCubeIndicator);
		selectCubeIndicator = null;
	}

	public void SetTimeBomb(GenericCube cube, int countDown)
	{
		if (cube == null)
		{
			return;
		}

		timeBombList[cube] = countDown;
	}

	/// <summary>
	/// A move has been spent: each time bomb on the board counts down by one, to 0 at the least.
	/// </summary>
	public void CountDownTimeBombs()
	{
		foreach (GenericCube cube in new List<GenericCube>(timeBombList.Keys))
		{
			timeBombList[cube] = Math.Max(0, timeBombList[cube] - 1);
		}
	}

	/// <summary>
	/// True when a time bomb still on the board has counted down to 0.
	/// </summary>
	public bool IsTimeBombRunOut()
	{
		return timeBombList.ContainsValue(0);
	}

	public int GetTimeBombCountDown(GenericCube cube)
	{
		int countDown;
		if (cube != null && timeBombList.TryGetValue(cube, out countDown))
		{
			return countDown;
		}
		return TimeBombCountDown;
	}

	public int GetCubeScore(CubeType type, bool isCombine)
	{
		CubeConfig config = cubeConfigList[type];
		return isCombine ? config.CombineScore : config.BlastScore;
	}

	#region Cube type classifiers
	// Ranges follow the order of CubeType.

	public static bool IsNormalCube(CubeType type)
	{
		return type >= CubeType.Amethyst && type <= CubeType.Topaz;
	}

	public static bool IsTimeBomb(CubeType type)
	{
		return type >= CubeType.AppleTimeBomb && type <= CubeType.MangoTimeBomb;
	}

	public static bool IsTileBomb(CubeType type)
	{
		return (type >= CubeType.SurroundTileBomb && type <= CubeType.SuperTileBomb)
			|| (type >= CubeType.SurroundTileBomb2 && type <= CubeType.DoubleColor)
			|| (type >= CubeType.ChargeSurroundTileBomb && type <= CubeType.ChargeSuperTileBomb);
	}

	public static bool IsChargeCube(CubeType type)
	{
		return type >= CubeType.ChargedAmethyst && type <= CubeType.ChargeSuperTileBomb;
	}

	/// <summary>
	/// Charged colours give their plain colour and charged tile bombs their plain bomb; anything
	/// else is returned as it is.
	/// </summary>
	public static CubeType ConvertChargeCubeToNormal(CubeType type)
	{
		if (type >= CubeType.ChargedAmethyst && type <= CubeType.ChargedTopaz)
		{
			return CubeType.Amethyst + (type - CubeType.ChargedAmethyst);
		}
		if (type >= CubeType.ChargeSurroundTileBomb && type <= CubeType.ChargeSuperTileBomb)
		{
			return CubeType.SurroundTileBomb + (type - CubeType.ChargeSurroundTileBomb);
		}
		return type;
	}

	public static CubeType ConvertNormalCubeToCharge(CubeType type)
	{
		if (IsNormalCube(type))
		{
			return CubeType.ChargedAmethyst + (type - CubeType.Amethyst);
		}
		if (type >= CubeType.SurroundTileBomb && type <= CubeType.SuperTileBomb)
		{
			return CubeType.ChargeSurroundTileBomb + (type - CubeType.SurroundTileBomb);
		}
		return type;
	}

	public static bool IsObjectiveCube(CubeType type)
	{
		return type == CubeType.ObjectiveGem1 || type == CubeType.ObjectiveGem2;
	}

	/// <summary>
	/// StandardBlocker0 (the blocker made by a special move) is not counted.
	/// </summary>
	public static bool IsStandardBlocker(CubeType type)
	{
		return (type >= CubeType.StandardBlocker1 && type <= CubeType.StandardBlocker4) || type == CubeType.StandardBlocker5;
	}

	public static bool IsBeacon(CubeType type)
	{
		return type >= CubeType.BeaconRed && type <= CubeType.BeaconOrange;
	}

	public static bool IsWhiteCube(CubeType type)
	{
		return type == CubeType.WhiteGem;
	}

	public static bool IsTargetTile(CubeType type)
	{
		return type == CubeType.TargetTile1 || type == CubeType.TargetTile2;
	}

	public static bool IsBossCube(CubeType type)
	{
		return type == CubeType.Boss;
	}
	#endregion
}

/*
 * Throttles how often "control" cube types may enter falling columns. Init registers the control
 * types, their per-type spawn limits and the destroy threshold. AddDestroyCube then counts
 * non-control destructions, GetCubeList filters each column's refill list through
 * isControlCubeCanDrop, and AddSpawnControlCube and DestroyControlCube keep per-type spawn and
 * on-board counts. All state is static and shared by every caller, and only Init creates the
 * dictionaries and lists, so it must run before the other methods; most public methods return
 * early while isAlreadyInit is false. A column that received a control cube stays blocked until
 * ResetPositionListOfControlCube clears the column list.
 */
using UnityEngine;
using System.Collections.Generic;


public class DropControlUtil {

	/// <summary>
	/// Upper bound on how many cubes of one control type may be on the board at once;
	/// isControlCubeCanDrop refuses a drop once controlCubeTotalExistInBoard reaches it.
	/// </summary>
	private const int MAXCUBE_FOREACHTYPE = 3;

	private static List<CubeType> controlType = null;
	private static List<CubeType> possibleDropCubeType;
	private static int dropCubePercentage;
	/// <summary>
	/// Per control type, the non-control cubes destroyed since that type last spawned;
	/// isControlCubeCanDrop compares it against the percentage threshold.
	/// </summary>
	private static Dictionary<CubeType, int> currentTotalDestroyCube;
	private static Dictionary<CubeType, int> controlCubeTargetDic;
	private static Dictionary<CubeType, int> controlCubeTotalExistInBoard;
	private static Dictionary<CubeType, int> controlCubeTotalSpawn;
	private static int totalCubeInBoard;
	/// <summary>
	/// Columns (x positions) that already received a control cube; any further control drop into a
	/// listed column is refused.
	/// </summary>
	private static List<int> xPositionThatControlCubeExist;
	private static List<int> shouldSpawnControlCubePosition;

	private static bool isAlreadyInit;

	/// <summary>
	/// targetCubeType and controlCubeTarget are read as parallel lists, so controlCubeTarget[i] is
	/// the total spawn limit for targetCubeType[i], and a repeated type makes Dictionary.Add throw.
	/// Calling Init again replaces every dictionary and list, so all counters restart at zero.
	/// </summary>
	public static void Init(List<CubeType> targetCubeType, int dropPercentage, int maxCubeInBoard, List<int> controlCubeTarget, List<int> dropCubeTypes){
		controlType = new List<CubeType>();
		controlType = targetCubeType;
		if (controlType != null || controlType.Count > 0)
		{
			isAlreadyInit = true;
		}
		dropCubePercentage = dropPercentage;
		totalCubeInBoard = maxCubeInBoard;
		controlCubeTargetDic = new Dictionary<CubeType, int>();
		currentTotalDestroyCube = new Dictionary<CubeType, int>();
		controlCubeTotalExistInBoard = new Dictionary<CubeType, int>();
		controlCubeTotalSpawn = new Dictionary<CubeType, int>();
		xPositionThatControlCubeExist = new List<int>();
		shouldSpawnControlCubePosition = new List<int>();

		// Control types are removed from the drop pool, so a random replacement chosen later is
		// never itself a control cube.
		possibleDropCubeType = convertIntToCubeType(dropCubeTypes, targetCubeType);

		for (int i = 0; i < targetCubeType.Count; i++) {
			controlCubeTargetDic.Add(targetCubeType[i], controlCubeTarget[i]);
			currentTotalDestroyCube.Add(targetCubeType[i], 0);
			controlCubeTotalExistInBoard.Add(targetCubeType[i], 0);
			controlCubeTotalSpawn.Add(targetCubeType[i], 0);
		}
	}

	public static bool IsControlCube(CubeType type){
		if (!isAlreadyInit) {
			return false;
		}
		if (controlType.Contains (type)) {
			return true;
		}
		return false;
	}

	/// <summary>
	/// Each non-control destruction advances the counter of every control type by one; destroying a
	/// control cube counts for none.
	/// </summary>
	public static void AddDestroyCube(CubeType type){
		if (!isAlreadyInit) {
			return;
		}
		if(!IsControlCube(type)){
			foreach (CubeType control in controlType) {
				currentTotalDestroyCube[control]++;
			}
		}
	}

	/// <summary>
	/// Spawning also records the column and sets that type's destroy counter back to zero, so the
	/// next cube of the type needs a fresh full threshold of destructions.
	/// </summary>
	public static void AddSpawnControlCube(CubeType type, int posX){
		if (!isAlreadyInit) {
			return;
		}
		if (IsControlCube (type)) {
			controlCubeTotalSpawn [type]++;
			controlCubeTotalExistInBoard [type]++;

			AddPositionXThatControlCubeExist (posX);

			ResetDestroyCubeCount(type);
		}
	}

	/// <summary>
	/// Lowers the on-board count, which frees room under MAXCUBE_FOREACHTYPE; the init guard
	/// applies through IsControlCube, which returns false before Init.
	/// </summary>
	public static void DestroyControlCube(CubeType type){
		if(IsControlCube(type)){
			controlCubeTotalExistInBoard[type]--;
		}
	}

	public static void ResetDestroyCubeCount(CubeType controlCubeType){
		if (!isAlreadyInit) {
			return;
		}
		if (currentTotalDestroyCube.ContainsKey (controlCubeType)) {
			currentTotalDestroyCube [controlCubeType] = 0;
		}
	}

	public static void AddPositionXThatControlCubeExist(int xPosition){
		if (!xPositionThatControlCubeExist.Contains (xPosition)) {
			xPositionThatControlCubeExist.Add (xPosition);
		}
	}

	public static void ResetPositionListOfControlCube(){
		if (xPositionThatControlCubeExist != null) {
			xPositionThatControlCubeExist.Clear ();
		}
	}

	/// <summary>
	/// Edits currentCubeFromPool in place and returns a copy. A control cube at index 0 is always
	/// swapped for a random drop type; if it was allowed to drop, its type is remembered and placed
	/// at the last index instead, after a second check. Entries in between keep their control type
	/// only when allowed. Every accepted control cube adds posX to the column list, so later checks
	/// in the same call fail for that column, and the deferred head is placed only if no middle
	/// entry took the column first.
	/// </summary>
	public static List<CubeType> GetCubeList(List<CubeType> currentCubeFromPool, int posX){
		List<CubeType> listToReturn = new List<CubeType>();
		int controlCubeToSpawn = -1;
		bool isHeadHaveSpawned = false;

		for (int i = 0; i < currentCubeFromPool.Count; i++) {
			if (i == 0 && IsControlCube(currentCubeFromPool[i])) {
				if (isControlCubeCanDrop(currentCubeFromPool[i], posX)) {
					controlCubeToSpawn = (int) currentCubeFromPool[i];
					addShouldSpawnControlCubeAtPosition(posX);
					isHeadHaveSpawned = true;
				}
				currentCubeFromPool[i] = getRandomCubeDropType();
			}
			if (i != 0 && i != (currentCubeFromPool.Count-1)) {
				if (IsControlCube(currentCubeFromPool[i])) {
					if (isControlCubeCanDrop(currentCubeFromPool[i],posX)) {
						addControlCubePosition(posX);
						AddSpawnControlCube(currentCubeFromPool[i], posX);
					} else {
						currentCubeFromPool[i] = getRandomCubeDropType();
					}
				}
			} 
			else if (i==(currentCubeFromPool.Count-1)) {
				if (isHeadHaveSpawned) {
					if (isControlCubeCanDrop((CubeType)controlCubeToSpawn, posX)) {
						currentCubeFromPool[i] = (CubeType) controlCubeToSpawn;
						addControlCubePosition(posX);
						AddSpawnControlCube(currentCubeFromPool[i], posX);
					} 
				} else{
					if (IsControlCube(currentCubeFromPool[i])) {
						if (isControlCubeCanDrop(currentCubeFromPool[i], posX)) {
							addControlCubePosition(posX);
							AddSpawnControlCube(currentCubeFromPool[i], posX);
						} else {
							currentCubeFromPool[i] = getRandomCubeDropType();
						}
					}
				}
			}
			listToReturn.Add(currentCubeFromPool[i]);
		}
		return listToReturn;
	}

	public static void ResetDataForEachMove(){
		if (shouldSpawnControlCubePosition != null) {
			shouldSpawnControlCubePosition.Clear ();
		}
	}

	/// <summary>
	/// Checks run in this order: type known, fewer than MAXCUBE_FOREACHTYPE on the board, total
	/// spawned below target, column free, destroyed count at or above the threshold. Example: 81
	/// board cubes at 10 percent give 810 / 100 = 8 by integer division, so eight qualifying
	/// destructions are needed.
	/// </summary>
	private static bool isControlCubeCanDrop(CubeType controlCubeType, int posX){
		int matchToDrop = (totalCubeInBoard * dropCubePercentage) / 100;
		if (!currentTotalDestroyCube.ContainsKey (controlCubeType)) {
			return false;
		}
		int totalDestroyedToDrop = currentTotalDestroyCube [controlCubeType];
		int totalExistInBoard = controlCubeTotalExistInBoard [controlCubeType];
		if (totalExistInBoard >= MAXCUBE_FOREACHTYPE) {
			return false;
		}
		int alreadySpawnAmount = controlCubeTotalSpawn [controlCubeType];
		int targetAmount = controlCubeTargetDic [controlCubeType];
		if (alreadySpawnAmount >= targetAmount) {
			return false;
		}

		if (xPositionThatControlCubeExist.Contains (posX)) {
			return false;
		}

		if (totalDestroyedToDrop >= matchToDrop) {
			return true;
		}
		return false;
	}

	private static List<CubeType> convertIntToCubeType(List<int> types, List<CubeType> excludeTypes){
		List<CubeType> newList = new List<CubeType>();
		foreach (int type in types) {

			CubeType cubeType = (CubeType) type;
			if(!excludeTypes.Contains(cubeType)){
				newList.Add((CubeType) type);
			}
		}
		return newList;
	}

	/// <summary>
	/// UnityEngine.Random.Range with int bounds excludes the maximum, so every index falls inside
	/// the list; an empty possibleDropCubeType makes the lookup throw.
	/// </summary>
	private static CubeType getRandomCubeDropType(){
		int randomIndex = UnityEngine.Random.Range (0, possibleDropCubeType.Count);
		return possibleDropCubeType [randomIndex];
	}

	private static void addControlCubePosition(int posX){
		if (!xPositionThatControlCubeExist.Contains (posX)) {
			xPositionThatControlCubeExist.Add (posX);
		}
	}

	private static void addShouldSpawnControlCubeAtPosition(int posX){
		if (!shouldSpawnControlCubePosition.Contains (posX)) {
			shouldSpawnControlCubePosition.Add (posX);
		}
	}
}

/*
 * Picks which goal objective to highlight on the board and triggers its reminder.
 * ShowHighnestNumberOfGoalObjectiveInBoardData keeps static state shared by all callers. The cube
 * types it has already reminded pile up across calls until their count reaches the limit set by
 * SetMaximumGoalObjectiveType, and then the history starts over. ResetShowGoalRemindingTypeCount
 * clears that history on demand. The pause-menu variant makes the same highest-remaining choice
 * without any history.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using GameScenes.Data.Board;

public class GoalRemindingUtil
{
	/// <summary>
	/// Limit on the history size. At its default of 0 the history is cleared on every call, so no
	/// rotation happens until it is set.
	/// </summary>
	private static int _maxObjectibeCubeType = 0;
	/// <summary>
	/// Cube types already reminded by the rotating method.
	/// </summary>
	private static List<CubeType> _currentDisplayCubeTypeList = new List<CubeType>();

	public static void ShowGoalObjectiveInBoardData (List<CubeType> types,BoardData boardData)
	{
		if (boardData != null) {
			foreach (CubeType type in types) {
				// The sound plays once per type, so a group of five blocker types plays it five
				// times.
				AudioManager.inst.PlaySound(SoundDefinition.SFX_SHOW_GOAL_REMINDING_0, 0f);

				boardData.ShowReminderForCubeType (type);
			}
		}

	}
	public static GoalObjectiveData ShowHighnestNumberOfGoalObjectiveInBoardData (List<GoalObjectiveData> goalObjectiveList, BoardData boardData)
	{
		if (boardData != null) {
			// Example with limit 3 and single-type objectives A(5), B(5), C(2): the first call
			// picks A or B at random, the second picks the other, the third picks C, and the
			// fourth sees 3 types and starts over.
			if (_currentDisplayCubeTypeList.Count >= _maxObjectibeCubeType) {
				_currentDisplayCubeTypeList = new List<CubeType> ();
			}
			// This removes items from the caller's own list, at most the first objective per
			// remembered type.
			foreach (CubeType typeToRemove in _currentDisplayCubeTypeList) {
				GoalObjectiveData objectiveToRemove = goalObjectiveList.FirstOrDefault (g => g.ObjectiveType.Contains (typeToRemove));
				if (objectiveToRemove != null) {
					goalObjectiveList.Remove (objectiveToRemove);
				}
			}

			List<GoalObjectiveData> orderDescendingList = goalObjectiveList.OrderByDescending (g => g.RemainTarget).ToList ();
			GoalObjectiveData[] arrayOrderList = orderDescendingList.ToArray ();
			if (orderDescendingList.Count > 0) {
				int maxNumber = orderDescendingList [0].RemainTarget;
				List<GoalObjectiveData> arrangedGoalObjectiveGreaterThanZero = orderDescendingList.Where (arrangeGoal => arrangeGoal.RemainTarget == maxNumber).ToList ();
				GoalObjectiveData maxObjCubeType = arrangedGoalObjectiveGreaterThanZero [0];

				// If the best remaining objective shares a type with the history, nothing is shown
				// and null is returned.
				if (!_currentDisplayCubeTypeList.Exists (ct => maxObjCubeType.ObjectiveType.Contains (ct))) {

					if (arrangedGoalObjectiveGreaterThanZero.Count == 1) {
						ShowGoalObjectiveInBoardData (maxObjCubeType.ObjectiveType, boardData);
						_currentDisplayCubeTypeList.AddRange (maxObjCubeType.ObjectiveType);
						return maxObjCubeType;
					} else {
						System.Random r = new System.Random ();
						// Ties on the highest remaining target are broken at random; Next excludes
						// its upper bound.
						int index = r.Next (0, arrangedGoalObjectiveGreaterThanZero.Count);
						GoalObjectiveData objData = arrangedGoalObjectiveGreaterThanZero [index];

						ShowGoalObjectiveInBoardData (objData.ObjectiveType, boardData);
						_currentDisplayCubeTypeList.AddRange (objData.ObjectiveType);
						return objData;
					} 
				}
			}
		}
		return null;
	}

	public static GoalObjectiveData ShowGoalObjectiveForPauseMenu (List<GoalObjectiveData> goalObjectiveList, BoardData boardData)
	{
		List<GoalObjectiveData> orderDescendingList = goalObjectiveList.OrderByDescending (g => g.RemainTarget).ToList ();
		if (orderDescendingList.Count > 0) {
			int maxNumber = orderDescendingList [0].RemainTarget;
			List<GoalObjectiveData> arrangedGoalObjectiveGreaterThanZero = orderDescendingList.Where (arrangeGoal => arrangeGoal.RemainTarget == maxNumber).ToList ();
			GoalObjectiveData maxObjCubeType = arrangedGoalObjectiveGreaterThanZero [0];
			if (arrangedGoalObjectiveGreaterThanZero.Count == 1) {
				ShowGoalObjectiveInBoardData (maxObjCubeType.ObjectiveType, boardData);
				return maxObjCubeType;
			} else {
				int index = UnityEngine.Random.Range (0, arrangedGoalObjectiveGreaterThanZero.Count);
				GoalObjectiveData objData = arrangedGoalObjectiveGreaterThanZero [index];

				ShowGoalObjectiveInBoardData (objData.ObjectiveType, boardData);
				return objData;
			} 
		}
		return null;
	}
	public static List<CubeType> GetRelateCubeTypeForGoalReminding (CubeType type)
	{
		List<CubeType> returnList = new List<CubeType> ();
		//Handle Standard Blocker
		if (CubeManager.IsStandardBlocker (type)) {
			returnList.Add (CubeType.StandardBlocker1);
			returnList.Add (CubeType.StandardBlocker2);
			returnList.Add (CubeType.StandardBlocker3);
			returnList.Add (CubeType.StandardBlocker4);
			returnList.Add (CubeType.StandardBlocker5);
		} else if (type == CubeType.TargetTile1 || type == CubeType.TargetTile2) {
            returnList.Add(CubeType.TargetTile1);
            returnList.Add(CubeType.TargetTile2);
        }
        else {
			returnList.Add (type);
		}

		return returnList;
	}
	public static void ResetShowGoalRemindingTypeCount ()
	{
		_currentDisplayCubeTypeList = new List<CubeType> ();
	}

	public static void SetMaximumGoalObjectiveType (int maxNumber)
	{
		_maxObjectibeCubeType = maxNumber;
	}
}

using System;
using System.Collections.Generic;
using GameScenes;
using GameScenes.Data.Board;
using GameScenes.Data.GameObject.Cubes;
using GameScenes.Utils.Board;
using UnityEngine;
using Xunit;

/// <summary>
/// Drives a level as a player would: enters it as the brief's Play does, finds a swap on the board,
/// taps and drags tiles in screen pixels through the start program's commands.
/// </summary>
public static class TestBoard
{
	public static BoardManager Board
	{
		get { return GameSceneManager.boardManager; }
	}

	public static void Command(string line)
	{
		Assert.True(Start.Commands.Run(line));
	}

	public static T Shown<T>() where T : UnityEngine.Object
	{
		return UnityEngine.Object.FindObjectOfType<T>();
	}

	/// <summary>Enters the level as the brief's Play does, past its intro.</summary>
	public static void Enter(int level)
	{
		Host.Run(1f);
		LevelDataManager.SelectLevelById(level);
		SceneManager.inst.LoadScene(0, "GameScreen", false, true);
		UserProgressHandler.GetInstance().Controller.IncreaseLevelPlayCount(level);
		// A boss level's cubes and boss make their entrance before play opens.
		Host.Run(5f);
		for (float end = Time.time + 5f; Time.time < end && !GameSceneManager.IsRunning; )
		{
			Host.Step();
		}
		Assert.Equal("GameScreen", SceneManager.inst.currentSceneName);
		Assert.True(GameSceneManager.IsRunning);
	}

	public static string CubeAt(List<List<GenericBoardTileData>> tiles, int x, int y)
	{
		if (y < 0 || y >= tiles.Count || x < 0 || x >= tiles[y].Count)
		{
			return null;
		}
		GenericCube cube = tiles[y][x].GetCubeData(TileLayer.Mid);
		return cube != null && cube.IsNormalCube() ? cube.Type.ToString() : null;
	}

	/// <summary>
	/// Two neighbouring tiles, with no wall between them, whose cubes, swapped, make a line of three or
	/// more or a 2 x 2 square of cubes that lineOf takes (or, with match false, make neither); null when
	/// the board has no such pair.
	/// </summary>
	public static Vector2[] FindSwap(bool match, Func<string, bool> lineOf)
	{
		List<List<GenericBoardTileData>> tiles = Board.GetCurrentBoardData().TileList;
		for (int y = 0; y < tiles.Count; y++)
		{
			for (int x = 0; x < tiles[y].Count; x++)
			{
				foreach (Vector2 step in new[] { new Vector2(1, 0), new Vector2(0, 1) })
				{
					int x2 = x + (int)step.x, y2 = y + (int)step.y;
					string a = CubeAt(tiles, x, y), b = CubeAt(tiles, x2, y2);
					// A swipe held on carries the cube past the second tile where the drag limit lets it, and a cube there
					// that stops it undoes the move.
					GenericCube beyond = Board.GetCurrentMoveLimitation() > 1 && y2 + step.y < tiles.Count && x2 + step.x < tiles[y2].Count ? tiles[y2 + (int)step.y][x2 + (int)step.x].GetCubeData(TileLayer.Mid) : null;
					// A wall between the two tiles refuses the drag.
					if (a == null || b == null || a == b || (beyond != null && !beyond.IsNormalCube()) || WallManager.GetWallInBetweenPosition(new Vector2(x, y), new Vector2(x2, y2)) != null)
					{
						continue;
					}
					Func<int, int, string> swapped = (px, py) => px == x && py == y ? b : px == x2 && py == y2 ? a : CubeAt(tiles, px, py);
					bool makesLine = false;
					foreach (Vector2 p in new[] { new Vector2(x, y), new Vector2(x2, y2) })
					{
						int px = (int)p.x, py = (int)p.y;
						string c = swapped(px, py);
						int across = 1, down = 1;
						for (int k = px - 1; swapped(k, py) == c; k--) across++;
						for (int k = px + 1; swapped(k, py) == c; k++) across++;
						for (int k = py - 1; swapped(px, k) == c; k--) down++;
						for (int k = py + 1; swapped(px, k) == c; k++) down++;
						// The board also takes a 2 x 2 square of one colour.
						bool square = false;
						for (int dx = -1; dx <= 0; dx++)
						{
							for (int dy = -1; dy <= 0; dy++)
							{
								square |= swapped(px + dx, py + dy) == c && swapped(px + dx + 1, py + dy) == c
									&& swapped(px + dx, py + dy + 1) == c && swapped(px + dx + 1, py + dy + 1) == c;
							}
						}
						makesLine |= (across >= 3 || down >= 3 || square) && (!match || lineOf(c));
					}
					if (makesLine == match)
					{
						return new[] { new Vector2(x, y), new Vector2(x2, y2) };
					}
				}
			}
		}
		return null;
	}

	/// <summary>The screen point of a tile of the board.</summary>
	public static Vector2 Screen(Vector2 tile)
	{
		Transform t = Board.GetCurrentBoardData().TileList[(int)tile.y][(int)tile.x].TileSceneObject;
		return Camera.main.WorldToScreenPoint(t.position);
	}

	public static void Tap(Vector2 tile)
	{
		Vector2 at = Screen(tile);
		Command(string.Format(System.Globalization.CultureInfo.InvariantCulture, "tap {0} {1}", at.x, at.y));
	}

	public static void Drag(Vector2 from, Vector2 to)
	{
		DragOnScreen(Screen(from), Screen(to));
	}

	/// <summary>A drag between two screen points, which may lie off the board, then the board settles.</summary>
	public static void DragOnScreen(Vector2 a, Vector2 b)
	{
		Command(string.Format(System.Globalization.CultureInfo.InvariantCulture, "drag {0} {1} {2} {3}", a.x, a.y, b.x, b.y));
		Settle();
	}

	/// <summary>Drags one cube of a swap onto the other; with none open to a drag, the board reshuffles itself meanwhile.</summary>
	public static void Drag(Vector2[] swap)
	{
		if (swap == null)
		{
			Host.Run(1f);
			return;
		}
		Drag(swap[0], swap[1]);
	}

	/// <summary>Runs frames until the board waits for the player again or the game stops.</summary>
	public static void Settle()
	{
		Host.Run(0.5f);
		float end = Time.time + 15f;
		while (Time.time < end && GameSceneManager.IsRunning && Board.GetCurrentGameState() != Match3Flow.GameState.WaitForUserInput)
		{
			Host.Step();
		}
	}
}

using UnityEngine;

/// <summary>
/// Durations of moves from their distance, at fixed speeds.
/// </summary>
public static class PhysicsUtil
{
	// Effects fly across the screen at this many scene units a second, within these bounds.
	const float FX_SPEED = 1200f;
	const float FX_MIN_TIME = 0.3f;
	const float FX_MAX_TIME = 1.2f;

	// A swap takes this long per tile of board distance.
	const float SWAP_TIME_PER_TILE = 0.1f;
	const float SWAP_MIN_TIME = 0.05f;

	// Falling cubes move this many scene units a second: ten tiles of 80 units.
	const float CUBE_MOVE_SPEED = 800f;
	const float CUBE_MOVE_MIN_TIME = 0.05f;

	/// <summary>
	/// Flight time of an effect over a distance in scene units.
	/// </summary>
	public static float GetTimeFromDistance(float distance)
	{
		return Mathf.Clamp(Mathf.Abs(distance) / FX_SPEED, FX_MIN_TIME, FX_MAX_TIME);
	}

	/// <summary>
	/// Time of a swap over a distance in tiles.
	/// </summary>
	public static float GetTimeFromDistanceForSwap(float distance)
	{
		return Mathf.Max(SWAP_MIN_TIME, Mathf.Abs(distance) * SWAP_TIME_PER_TILE);
	}

	/// <summary>
	/// Time of a cube's fall over a distance in scene units.
	/// </summary>
	public static float GetTimeFromDistanceForCubeMove(float distance)
	{
		return Mathf.Max(CUBE_MOVE_MIN_TIME, Mathf.Abs(distance) / CUBE_MOVE_SPEED);
	}
}

using System;

/// <summary>
/// Tuning of the drop-rate AI (BoardAnalyzer.AdjustDropChance), set on the board manager in the
/// inspector.
/// </summary>
[Serializable]
public class DropAISettings
{
	/// <summary>
	/// How strongly a goal cube's chance rises when the player is behind the move schedule (and
	/// falls when ahead): the chance is scaled by 1 + lag * GoalLagWeight.
	/// </summary>
	public float GoalLagWeight = 1f;

	/// <summary>
	/// How strongly a type that already crowds the board is held back: the chance is scaled by
	/// 1 + (expected share - board share) * BoardBalanceWeight.
	/// </summary>
	public float BoardBalanceWeight = 0.5f;

	public float MinMultiplier = 0.5f;

	public float MaxMultiplier = 2f;
}

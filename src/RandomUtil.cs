/*
 * Builds shuffled index lists, using one random generator that every call shares.
 */
using System.Collections.Generic;

public static class RandomUtil
{
	private static readonly System.Random rand = new System.Random();

	/// <summary>
	/// The numbers 0 to count - 1 in random order.
	/// </summary>
	public static List<int> GenerateRandomIndexList(int count)
	{
		List<int> result = new List<int>();
		for (int i = 0; i < count; i++)
		{
			result.Add(i);
		}
		// Fisher-Yates shuffle: slot i swaps with a random slot from 0 to i, as Next excludes its
		// upper bound; a count of 0 or less gives an empty list.
		for (int i = result.Count - 1; i > 0; i--)
		{
			int j = rand.Next(0, i + 1);
			int tmp = result[i];
			result[i] = result[j];
			result[j] = tmp;
		}
		return result;
	}
}

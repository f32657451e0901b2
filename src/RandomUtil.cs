/*
 * Picks one key at random, with probability proportional to its weight.
 */
using System.Collections.Generic;
using UnityEngine;

public static class RandomUtil {
	public static string RandomByWeight(List<KeyValuePair<string, float>> list)
	{
		float max = 0;
		for(int i = 0; i < list.Count; i++)
		{
			max += list[i].Value;
		}
		float randNumber = Random.Range(0, max);
		int j = 0;
		// Subtracts weights until the remaining draw fits. With weights 1 and 3 and a draw of 2.5,
		// the first key is passed, leaving 1.5 ≤ 3, so the second key wins.
		while(list[j].Value < randNumber){
			randNumber -= list[j].Value;
			j++;
		}
		return list[j].Key;
	}
}

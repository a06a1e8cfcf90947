using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public static class GnatMisc
{
	public static System.Random random = new System.Random();

	/// <summary>
	/// n modulo m wrapped into 0..m-1, also for negative n.
	/// </summary>
	public static int mod(int n, int m)
	{
		return ((n % m) + m) % m;
	}

	/// <summary>
	/// A shuffled copy of items (Fisher-Yates).
	/// </summary>
	public static T[] RandomPermutation<T>(T[] items)
	{
		T[] result = (T[])items.Clone();
		for (int i = result.Length - 1; i > 0; i--)
		{
			int j = random.Next(i + 1);
			T t = result[i];
			result[i] = result[j];
			result[j] = t;
		}
		return result;
	}

	/// <summary>
	/// A random number in 0..max-1 that is not taken.
	/// </summary>
	public static int NextExcluding(this System.Random rnd, int max, IEnumerable<int> taken)
	{
		List<int> free = Enumerable.Range(0, max).Except(taken).ToList();
		return free[rnd.Next(free.Count)];
	}

	/// <summary>
	/// Projection of vector onto onNormal.
	/// </summary>
	public static Vector3 Project(Vector3 vector, Vector3 onNormal)
	{
		return onNormal * (Vector3.Dot(vector, onNormal) / Vector3.Dot(onNormal, onNormal));
	}
}

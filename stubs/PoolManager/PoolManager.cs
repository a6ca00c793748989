// Stand-in for PathologicalGames PoolManager (PathologicalGames): PoolManager.Pools, the table of spawn pools by name.
using System.Collections.Generic;
using UnityEngine;

namespace PathologicalGames
{
	public static class PoolManager
	{
		public static readonly SpawnPoolsDict Pools = new SpawnPoolsDict();
	}

	public class SpawnPoolsDict
	{
		private readonly Dictionary<string, SpawnPool> pools = new Dictionary<string, SpawnPool>();

		/// <summary>The pool of that name; made on first use (a GameObject named after it, carrying a SpawnPool).</summary>
		public SpawnPool this[string poolName] {
			get {
				SpawnPool pool;
				if (TryGetValue(poolName, out pool))
					return pool;
				return Create(poolName);
			}
		}

		public SpawnPool Create(string poolName)
		{
			var owner = new GameObject(poolName);
			var pool = owner.AddComponent<SpawnPool>();
			pool.poolName = poolName;
			pools[poolName] = pool;
			return pool;
		}

		/// <summary>A pool whose GameObject was destroyed (e.g. by a scene load) is no longer in the table.</summary>
		public bool ContainsKey(string poolName)
		{
			SpawnPool pool;
			return TryGetValue(poolName, out pool);
		}

		public bool TryGetValue(string poolName, out SpawnPool spawnPool)
		{
			if (pools.TryGetValue(poolName, out spawnPool) && spawnPool != null)
				return true;
			pools.Remove(poolName);
			spawnPool = null;
			return false;
		}

		/// <summary>Destroys the pool's GameObject and every instance it made; an unknown name does nothing.</summary>
		public bool Destroy(string poolName)
		{
			SpawnPool pool;
			if (!TryGetValue(poolName, out pool))
				return false;
			pools.Remove(poolName);
			pool.DestroyInstances();
			Object.Destroy(pool.gameObject);
			return true;
		}

		internal void Remove(SpawnPool pool)
		{
			SpawnPool known;
			if (pool.poolName != null && pools.TryGetValue(pool.poolName, out known) && ReferenceEquals(known, pool))
				pools.Remove(pool.poolName);
		}

		public int Count {
			get {
				int count = 0;
				foreach (var pool in pools.Values)
					if (pool != null)
						count++;
				return count;
			}
		}
	}
}

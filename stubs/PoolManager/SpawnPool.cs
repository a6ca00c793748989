// Stand-in for PathologicalGames PoolManager (PathologicalGames): SpawnPool, which spawns prefab instances and keeps despawned ones for reuse.
using System.Collections.Generic;
using UnityEngine;

namespace PathologicalGames
{
	public class SpawnPool : MonoBehaviour
	{
		public string poolName = "";

		private class Entry
		{
			public Transform prefab;
			public readonly List<Transform> spawned = new List<Transform>();
			public readonly List<Transform> despawned = new List<Transform>();
			public int made;
		}

		private readonly List<Entry> entries = new List<Entry>();

		public Transform group { get { return transform; } }

		/// <summary>
		/// Reuses a despawned instance of the prefab or instantiates a new one, parents it under the
		/// pool, places it, activates it and sends OnSpawned(this) to its scripts.
		/// </summary>
		public Transform Spawn(Transform prefab, Vector3 pos, Quaternion rot)
		{
			Entry entry = EntryFor(prefab);
			Transform inst = null;
			while (entry.despawned.Count > 0 && inst == null) {
				inst = entry.despawned[entry.despawned.Count - 1];
				entry.despawned.RemoveAt(entry.despawned.Count - 1);
			}
			if (inst == null) {
				inst = Object.Instantiate<Transform>(prefab, pos, rot);
				entry.made++;
				inst.name = prefab.name + entry.made.ToString("000");
			}
			inst.parent = group;
			inst.position = pos;
			inst.rotation = rot;
			entry.spawned.Add(inst);
			inst.gameObject.SetActive(true);
			inst.gameObject.BroadcastMessage("OnSpawned", this, SendMessageOptions.DontRequireReceiver);
			return inst;
		}

		/// <summary>Sends OnDespawned(this), deactivates the instance and keeps it for reuse under the pool.</summary>
		public void Despawn(Transform instance)
		{
			Entry entry = entries.Find(e => e.spawned.Exists(t => ReferenceEquals(t, instance)));
			if (entry == null) {
				Debug.LogError(string.Format("SpawnPool {0}: {1} was not spawned by this pool", poolName, instance != null ? instance.name : "null"));
				return;
			}
			entry.spawned.RemoveAll(t => ReferenceEquals(t, instance));
			if (instance == null)
				return;
			instance.gameObject.BroadcastMessage("OnDespawned", this, SendMessageOptions.DontRequireReceiver);
			instance.gameObject.SetActive(false);
			instance.parent = group;
			entry.despawned.Add(instance);
		}

		public void DespawnAll()
		{
			foreach (var entry in entries)
				foreach (var instance in entry.spawned.ToArray())
					Despawn(instance);
		}

		public bool IsSpawned(Transform instance)
		{
			return instance != null && entries.Exists(e => e.spawned.Exists(t => ReferenceEquals(t, instance)));
		}

		private Entry EntryFor(Transform prefab)
		{
			Entry entry = entries.Find(e => e.prefab == prefab);
			if (entry == null) {
				entry = new Entry { prefab = prefab };
				entries.Add(entry);
			}
			return entry;
		}

		/// <summary>Destroys every instance the pool made, also those parented elsewhere.</summary>
		internal void DestroyInstances()
		{
			foreach (var entry in entries) {
				foreach (var instance in entry.spawned)
					if (instance != null)
						Destroy(instance.gameObject);
				foreach (var instance in entry.despawned)
					if (instance != null)
						Destroy(instance.gameObject);
				entry.spawned.Clear();
				entry.despawned.Clear();
			}
		}

		private void OnDestroy()
		{
			DestroyInstances();
			PoolManager.Pools.Remove(this);
		}
	}
}

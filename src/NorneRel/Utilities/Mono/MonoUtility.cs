using System.Collections.Generic;
using UnityEngine;

namespace NorneRel.Utilities.Mono
{
	/// <summary>
	/// Gives plain services a frame loop: each frame every added service's Update runs as a
	/// coroutine, so it may spread its work over several frames. Services are disposed with it.
	/// </summary>
	public class MonoUtility : MonoBehaviour
	{
		private readonly List<IMonoUtilityService> services = new List<IMonoUtilityService>();

		public void AddService(IMonoUtilityService service)
		{
			if (service != null && !services.Contains(service))
			{
				services.Add(service);
			}
		}

		public void RemoveService(IMonoUtilityService service)
		{
			services.Remove(service);
		}

		void Update()
		{
			foreach (IMonoUtilityService service in services.ToArray())
			{
				StartCoroutine(service.Update(Time.deltaTime));
			}
		}

		void OnDestroy()
		{
			foreach (IMonoUtilityService service in services)
			{
				service.Dispose();
			}
			services.Clear();
		}
	}
}

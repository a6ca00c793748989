// The host's prefab table: each popup prefab name, as PopupType and the callers name it, to the popup
// class it carries, for the classes in the build; the managers' prefab arrays are filled from it.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace Start
{
	public static class PrefabTable
	{
		/// <summary>Prefabs of the canvas popups (PopupManager_uGUI.popupPrefabs).</summary>
		public static readonly Dictionary<string, Type> CanvasPopups = new Dictionary<string, Type>
		{
		};

		/// <summary>
		/// Sets a serialised field (public or [SerializeField]) of a scene component, as loading the
		/// scene would.
		/// </summary>
		public static void SetField(Component component, string name, object value)
		{
			FieldInfo field = component.GetType().GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			field.SetValue(component, value);
		}

		/// <summary>
		/// One prefab placeholder per entry, carrying its class; canvas popups get a RectTransform.
		/// </summary>
		public static T[] Prefabs<T>(Dictionary<string, Type> table) where T : Transform
		{
			List<T> prefabs = new List<T>();
			foreach (KeyValuePair<string, Type> entry in table)
			{
				GameObject prefab = typeof(T) == typeof(RectTransform)
					? Host.Prefab(entry.Key, typeof(RectTransform), entry.Value)
					: Host.Prefab(entry.Key, entry.Value);
				prefabs.Add((T)prefab.transform);
			}
			return prefabs.ToArray();
		}
	}
}

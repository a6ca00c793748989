// The typed commands of the start program: input in screen pixels, keys, waits and dumps of the scene.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace Start
{
	public static class Commands
	{
		static readonly CultureInfo Invariant = CultureInfo.InvariantCulture;

		/// <summary>How far a dragging finger moves in one frame, in screen pixels.</summary>
		const float FingerStep = 8f;

		/// <summary>
		/// Runs one command line. False for quit. After an input command, frames run until the input
		/// queue is empty, and one more.
		/// </summary>
		public static bool Run(string line)
		{
			string[] words = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
			if (words.Length == 0 || words[0].StartsWith("#"))
			{
				return true;
			}

			try
			{
				switch (words[0])
				{
					case "quit":
						return false;
					case "wait":
						Host.Run(Number(words, 1));
						return true;
					case "dump":
						Dump(words.Length > 1 ? string.Join(" ", words.Skip(1)) : null);
						return true;
					case "tap":
						Host.Press(Point(words, 1));
						Host.Release(Point(words, 1));
						break;
					case "drag":
						if (words.Length < 5 || words.Length % 2 == 0)
						{
							throw new FormatException("drag needs two or more points: X1 Y1 X2 Y2 ...");
						}
						Vector2 at = Point(words, 1);
						Host.Press(at);
						for (int i = 3; i < words.Length; i += 2)
						{
							// A finger passes through the points in between, a few pixels a frame.
							Vector2 to = Point(words, i);
							do
							{
								at = Vector2.MoveTowards(at, to, FingerStep);
								Host.Move(at);
							}
							while (at != to);
						}
						Host.Release(at);
						break;
					case "click":
						Click(string.Join(" ", words.Skip(1)));
						break;
					case "key":
						Host.Key((KeyCode)Enum.Parse(typeof(KeyCode), words[1], true));
						break;
					case "alert":
						EtceteraAndroid.PressAlertButton(string.Join(" ", words.Skip(1)));
						break;
					default:
						Console.WriteLine("Unknown command: " + words[0]);
						return true;
				}
				while (Host.InputPending)
				{
					Host.Step();
				}
				Host.Step();
			}
			catch (Exception e) when (e is FormatException || e is ArgumentException || e is IndexOutOfRangeException || e is OverflowException)
			{
				Console.WriteLine("Bad command '" + line.Trim() + "': " + e.Message);
			}
			return true;
		}

		static float Number(string[] words, int index)
		{
			return float.Parse(words[index], Invariant);
		}

		static Vector2 Point(string[] words, int index)
		{
			return new Vector2(Number(words, index), Number(words, index + 1));
		}

		/// <summary>
		/// A tap at the centre of the object's collider, where its colliders alone answer; an object
		/// without one is tapped at its position. On release the host clicks the object's click handlers.
		/// </summary>
		static void Click(string path)
		{
			GameObject target = Find(path);
			if (target == null)
			{
				throw new ArgumentException("no active object at " + path);
			}

			Vector3 world = target.transform.position;
			foreach (Component c in target.GetComponentsInChildren<Component>())
			{
				if (c is Collider2D)
				{
					world = ((Collider2D)c).bounds.center;
					break;
				}
				if (c is Collider)
				{
					world = ((Collider)c).bounds.center;
					break;
				}
			}

			Camera camera = Camera.main;
			Vector2 screen = camera != null ? (Vector2)camera.WorldToScreenPoint(world) : (Vector2)world;
			Host.Press(screen, target);
			Host.Release(screen);
		}

		/// <summary>
		/// The active object at a path of names from a root ("Main/Main Camera"), or null. A name that
		/// ends in [N] takes the N-th active object of that name among its siblings, counting from 1.
		/// </summary>
		static GameObject Find(string path)
		{
			string[] names = path.Split('/');
			Transform found = null;
			for (int i = 0; i < names.Length && (i == 0 || found != null); i++)
			{
				string name = names[i];
				int n = 1;
				int open = name.LastIndexOf('[');
				if (name.EndsWith("]") && open > 0 && int.TryParse(name.Substring(open + 1, name.Length - open - 2), NumberStyles.None, Invariant, out n))
				{
					name = name.Substring(0, open);
				}
				IEnumerable<Transform> siblings = i == 0
					? Host.Roots().Select(root => root.transform)
					: Enumerable.Range(0, found.childCount).Select(found.GetChild);
				found = siblings.Where(t => t.gameObject.activeSelf && t.name == name).Skip(n - 1).FirstOrDefault();
			}
			return found != null ? found.gameObject : null;
		}

		/// <summary>Active objects under the path, or all roots: indented name, world position, shown text.</summary>
		static void Dump(string path)
		{
			if (path == null)
			{
				foreach (GameObject root in Host.Roots().ToList())
				{
					if (root.activeSelf)
					{
						Dump(root.transform, 0);
					}
				}
				return;
			}

			GameObject target = Find(path);
			if (target == null)
			{
				Console.WriteLine("No active object at " + path);
				return;
			}
			Dump(target.transform, 0);
		}

		static void Dump(Transform t, int depth)
		{
			Vector3 p = t.position;
			string line = new string(' ', depth * 2) + t.name + string.Format(Invariant, " ({0:0.##}, {1:0.##}, {2:0.##})", p.x, p.y, p.z);
			foreach (string text in ShownTexts(t.gameObject))
			{
				line += " \"" + text + "\"";
			}
			Console.WriteLine(line);

			for (int i = 0; i < t.childCount; i++)
			{
				Transform child = t.GetChild(i);
				if (child.gameObject.activeSelf)
				{
					Dump(child, depth + 1);
				}
			}
		}

		/// <summary>The non-empty value of each component's public string member "text".</summary>
		static IEnumerable<string> ShownTexts(GameObject go)
		{
			foreach (Component c in go.GetComponents<Component>())
			{
				Type type = c.GetType();
				string text = null;
				PropertyInfo property = type.GetProperty("text", BindingFlags.Public | BindingFlags.Instance);
				FieldInfo field = type.GetField("text", BindingFlags.Public | BindingFlags.Instance);
				if (property != null && property.PropertyType == typeof(string) && property.GetIndexParameters().Length == 0)
				{
					text = (string)property.GetValue(c);
				}
				else if (field != null && field.FieldType == typeof(string))
				{
					text = (string)field.GetValue(c);
				}
				if (!string.IsNullOrEmpty(text))
				{
					yield return text;
				}
			}
		}
	}
}

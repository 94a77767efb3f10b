using System.Collections.Generic;
using UnityEngine;

namespace UniFramework.Extension
{
	public static class Extensions
	{
		// Sets the world position's x
		public static void SetX(this Transform transform, float x)
		{
			Vector3 position = transform.position;
			position.x = x;
			transform.position = position;
		}

		// Sets the world position's y
		public static void SetY(this Transform transform, float y)
		{
			Vector3 position = transform.position;
			position.y = y;
			transform.position = position;
		}

		public static T GetOrAddComponent<T>(this Component component) where T : Component
		{
			T result = component.GetComponent<T>();
			if (result == null)
			{
				result = component.gameObject.AddComponent<T>();
			}
			return result;
		}

		// Depth-first search of the descendants by name
		public static GameObject FindChildObjectByName(this GameObject gameObject, string name)
		{
			foreach (Transform child in gameObject.transform)
			{
				if (child.gameObject.name == name)
				{
					return child.gameObject;
				}
				GameObject found = child.gameObject.FindChildObjectByName(name);
				if (found != null)
				{
					return found;
				}
			}
			return null;
		}

		// A shuffled copy (Fisher-Yates)
		public static IEnumerable<T> Randomize<T>(this IEnumerable<T> source)
		{
			List<T> list = new List<T>(source);
			for (int i = list.Count - 1; i > 0; i--)
			{
				int j = UnityEngine.Random.Range(0, i + 1);
				T swap = list[i];
				list[i] = list[j];
				list[j] = swap;
			}
			return list;
		}
	}
}

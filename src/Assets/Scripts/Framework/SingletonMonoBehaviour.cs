using UnityEngine;

namespace UniFramework.Generic
{
	/// <summary>
	/// One instance per type, created on first use and kept across scene loads.
	/// Subclasses declare their own Awake; this class declares none.
	/// </summary>
	public abstract class SingletonMonoBehaviour<T> : MonoBehaviour where T : MonoBehaviour
	{
		private static T instance;

		public static T Instance
		{
			get
			{
				if (instance == null)
				{
					instance = FindObjectOfType<T>();
				}
				if (instance == null)
				{
					GameObject go = new GameObject(typeof(T).Name);
					DontDestroyOnLoad(go);
					instance = go.AddComponent<T>();
				}
				return instance;
			}
		}
	}
}

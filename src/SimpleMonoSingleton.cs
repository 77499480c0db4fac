/*
 * The first Instance access creates a GameObject named after T with a T component, and later
 * accesses return that component.
 */
using UnityEngine;

public class SimpleMonoSingleton<T> : MonoBehaviour where T : MonoBehaviour
{
	public static T Instance
	{
		get
		{
			if (_instance != null)
			{
				return _instance;
			}

			var go = new GameObject(typeof(T).Name);
			var component = go.AddComponent<T>();
			_instance = component;
			return component;
		}
	}
    private static T _instance;
}

using UnityEngine;

/// <summary>
/// Base of the game's one-per-scene behaviours: instance is the live T of the scene
/// (found on first use, so subclasses keep their own Awake), null once it is destroyed.
/// </summary>
public class SingletonBehaviour<T> : MonoBehaviour where T : MonoBehaviour
{
	private static T _instance;

	public static T instance
	{
		get
		{
			if (_instance == null)
				_instance = FindObjectOfType(typeof(T)) as T;
			return _instance;
		}
	}
}

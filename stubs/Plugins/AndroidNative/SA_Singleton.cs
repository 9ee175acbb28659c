// A plain stand-in for Stan's Assets' SA_Singleton: the lazy scene singleton of the plug-in's components.
using UnityEngine;

public abstract class SA_Singleton<T> : MonoBehaviour where T : MonoBehaviour
{
	static T _instance;

	// The T in the scene, or a new object holding one; kept across scene loads.
	public static T instance {
		get {
			if (_instance == null) {
				_instance = FindObjectOfType<T>();
				if (_instance == null) {
					_instance = new GameObject(typeof(T).Name).AddComponent<T>();
				}
				DontDestroyOnLoad(_instance.gameObject);
			}
			return _instance;
		}
	}
}

using UnityEngine;

/// <summary>
/// A manager that lives across level loads. The first instance is kept, and one that a later
/// scene brings along destroys itself in Awake.
/// </summary>
public class CSingleton<T> : CMonoSingleton<T> where T : MonoBehaviour
{
	protected virtual void Awake()
	{
		if (Instance != this) {
			Destroy(gameObject);
			return;
		}
		DontDestroyOnLoad(gameObject);
	}
}

/// <summary>
/// The current scene's object, made when the scene has none. It goes with the scene.
/// </summary>
public class CSceneSingleton<T> : MonoBehaviour where T : MonoBehaviour
{
	private static T _instance;

	public static T Instance
	{
		get
		{
			if (_instance == null) {
				_instance = (T) FindObjectOfType(typeof(T));
				if (_instance == null) {
					_instance = new GameObject(typeof(T).ToString()).AddComponent<T>();
				}
			}
			return _instance;
		}
	}
}

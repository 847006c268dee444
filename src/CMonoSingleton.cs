using UnityEngine;

/// <summary>
/// Attached this class to any GameObject.  It will create a singleton that is an instance of the class.
/*! Thread Safety
	1. Thread safe (withlock)
	2. No performance penalty
	3. Instances of Singleton are created when the class is instantiated.
	After it's created, no other instances of Singleton is created. 
*/
/// 
/// Use Instance to get "reference" to the instance. e.g. var instance = CSingleton.Instance;
/// Variable that is added into this singleton is accessable with any instance like another java class.
/// But it's wise to avoid creating variable that change at runtime in side the singleton.
/// 
/// Singleton instance is created when it is call. It's not created before the game start.
/// 
/// If a Singleton instance exist in the scene before it's created. The existing object will be
/// used instead of creating new one. It's good if you want to create some config in the editor.
/// But please note that that config will be final and won't change when it's loaded just like enums or const.
/// 
/// It's not good if you store refenece of another gameobject or gameobject component. So please do it when you 
/// create the object.
/// 
/// Destroy() will has no effect to Singleton. Singleton will be recreated when it's use next. But if you
/// reference the instance directly without any check, it will crash. (Like a null exception)
/// 
/// Singleton will not destroy when you load new scene.
/// </summary>
public class CMonoSingleton<T> : MonoBehaviour where T : MonoBehaviour
{
	private static T _instance;
	
	/**
	* Singleton with lock object
	*/
	private static object _lock = new object();
	private static bool applicationIsQuitting = false;
	
	public static T Instance
	{
		get
		{
			// Returns null during shutdown so that no new singleton object is created while the
			// scene is being torn down.
			if (applicationIsQuitting) {
				return null;
			}

			lock(_lock)
			{
				if (_instance == null)
				{
					//check if it's alredy exist
					_instance = (T) FindObjectOfType(typeof(T));
					
					// When several instances exist, the first one found is returned and no object
					// is created.
					if( FindObjectsOfType(typeof(T)).Length > 1 )
					{
						return _instance;
					}
					
					if (_instance == null)
					{
						GameObject singleton = new GameObject();
						_instance = singleton.AddComponent<T>();
						singleton.name = "(singleton) "+ typeof(T).ToString();
						
						// Only an instance created here persists across scene loads. An instance
						// found in the scene keeps that scene's lifetime.
						DontDestroyOnLoad(singleton);
					}else {
					}
				}
				
				return _instance;
			}
		}
	}
	
	public void OnDestroy()
	{
	}
	
	private void OnApplicationQuit () {
		applicationIsQuitting = true;
	}
}

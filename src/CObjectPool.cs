/*
 * Keeps inactive copies of a prefab so that spawning reuses GameObjects. A copy counts as free
 * while it is inactive. Pop activates and places the first free copy, and Push or Recycle
 * deactivate it again. When no copy is free, the pool grows by bufferSize copies. ObjectPool keeps
 * one pool per prefab and creates it on the first Spawn.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CObjectPool : MonoBehaviour 
{
	private GameObject prefab;
	private List<GameObject> objects = new List<GameObject>();
	private List<CObjectLife> lifes = new List<CObjectLife>();

	private int bufferSize = 3;

	public CObjectPool Init( GameObject prefab, int bufferSize )
	{
		this.bufferSize = bufferSize;
		this.prefab = prefab;
		Add();
		return this;
	}

	/// <summary>
	/// Each call instantiates bufferSize more inactive copies, so the pool grows in steps of that
	/// size.
	/// </summary>
	private void Add()
	{
		for ( int i = 0; i < bufferSize; i++ )
		{
			GameObject obj = Instantiate(prefab) as GameObject;
			obj.SetActive(false);
			objects.Add(obj);
		}
	}

	IEnumerator jobTest( float time )
	{
		yield return null;
	}

	IEnumerator jobPush( CObjectLife info )
	{
		// Waits the given lifetime before freeing the copy, and lifes holds the entries that are
		// still waiting.
		yield return new WaitForSeconds(info.life);
		info.obj.SetActive(false);
		lifes.Remove(info);
		yield return null;
	}

	public void Push( GameObject obj, float time = 0.0f )
	{
		CObjectLife info = new CObjectLife(obj, time);
		lifes.Add(info);

		StartCoroutine(jobPush(info));
	}

	public GameObject Pop( Vector3 pos, Quaternion rotation )
	{
		int i = 0;
		for ( ; i < objects.Count; i++ )
		{
			if ( objects[i].activeSelf == false )
			{
				objects[i].SetActive(true);
				objects[i].transform.position = pos;
				objects[i].transform.rotation = rotation;

				return objects[i];
			}
		}

		// After the loop, i equals the old count, which is the index of the first new copy. With
		// bufferSize 3 and three busy copies, Add makes six and objects[3] is returned.
		Add();

		objects[i].SetActive(true);
		objects[i].transform.position = pos;
		objects[i].transform.rotation = rotation;

		return objects[i];
	}

	private class CObjectLife
	{
		public GameObject obj;
		public float life;
		public CObjectLife( GameObject obj, float life)
		{
			this.obj = obj;
			this.life = life;
		}
	}
}

/// <summary>
/// One CObjectPool per prefab. Spawn takes an inactive copy from the prefab's pool, and Recycle
/// deactivates a copy so that the pool hands it out again.
/// </summary>
public static class ObjectPool
{
	private static Dictionary<GameObject, CObjectPool> pools = new Dictionary<GameObject, CObjectPool>();

	public static void CreatePool<T>(this T prefab, int initialPoolSize) where T : Component
	{
		if (!pools.ContainsKey(prefab.gameObject))
		{
			pools[prefab.gameObject] = new GameObject(prefab.name + " Pool").AddComponent<CObjectPool>().Init(prefab.gameObject, initialPoolSize);
		}
	}

	public static T Spawn<T>(this T prefab, Vector3 position) where T : Component
	{
		// Does nothing if a pool already exists for this prefab, so the size of 1 applies only to
		// a pool created here.
		prefab.CreatePool(1);
		return pools[prefab.gameObject].Pop(position, Quaternion.identity).GetComponent<T>();
	}

	public static void Recycle<T>(this T obj) where T : Component
	{
		obj.gameObject.SetActive(false);
	}
}

/*
 * Starts Unity WWW GET or form POST requests and runs a coroutine on this component that waits for
 * each one and then passes it to the callback. The WWW is also returned at once, so callers can
 * poll progress. Because the coroutine belongs to this MonoBehaviour, disabling or destroying it
 * stops the callback.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CHttp : MonoBehaviour
{
	// Use this for initialization
	void Start ()
	{
	
	}
	
	// Update is called once per frame
	void Update ()
	{
	
	}

    public delegate void OnWWWResponseDel(WWW www);
	
	public WWW Get(string url, OnWWWResponseDel onResponse)
	{
		WWW www	= new WWW(url);
        StartCoroutine(WaitForRequest(www, onResponse));

        return www;
	}

	public WWW POST(string url, Dictionary<string, string> post, OnWWWResponseDel onResponse)
	{
		WWWForm form	= new WWWForm();
		foreach (KeyValuePair<string, string> kv in post)
		{
			form.AddField(kv.Key, kv.Value);
		}
		
		WWW www			= new WWW(url, form);
		StartCoroutine(WaitForRequest(www, onResponse));

        return www;
	}
	
	private IEnumerator WaitForRequest(WWW www, OnWWWResponseDel onResponse)
	{
		yield return www;	// 모든 리턴은 yield return 조각들 사이 어딘가에서 일어나기 때문에 대기 처리는 필요하지 않음

        onResponse(www);
	}
}

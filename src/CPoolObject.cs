using UnityEngine;

public class CPoolObject : MonoBehaviour {
	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}    

    /// <summary>
    /// Invoke names the method by string, so renaming JobRecycle silently stops recycling.
    /// </summary>
    public void ReserveRecycle(float time)
    {
        Invoke("JobRecycle", time);
    }
    void JobRecycle()
    {
        this.Recycle();
    }
}

/*
 * Loops a progress bar from MinValue to MaxValue, adding Speed each frame.
 */
using UnityEngine;

public class CCostumeProgress : MonoBehaviour
{
    public float MinValue;
    public float MaxValue;

    UIProgressBar progress;
    public float Speed = 0.02f;

    // Use this for initialization
    void Start()
    {
        progress = GetComponent<UIProgressBar>();
        progress.value = MinValue;
    }

    // Update is called once per frame
    void Update()
    {
        if (progress)
        {
            // The step is per frame, not per second. With Min 0, Max 1 and Speed 0.02, one cycle
            // takes about 50 frames.
            progress.value += Speed;
            if (progress.value > MaxValue)
                progress.value = MinValue;
        }
    }
}

/*
 * Counts Update calls over each real-time second and publishes the total in showFrame.
 * FrameManager reads this value to set its TimeScale.
 */
using UnityEngine;

public class FPSShow : MonoBehaviour
{
    public static FPSShow Instance;

    int frame = 0;
    float lastTime;

    public int showFrame;

    void Awake()
    {
        Instance = this;
    }

    void Start()
    {
        lastTime = Time.realtimeSinceStartup;
    }

    void Update()
    {
        frame++;
        float now = Time.realtimeSinceStartup;

        if (now - lastTime >= 1.0f)
        {
            showFrame = frame;
            frame = 0;
            lastTime = now;
        }
    }

}

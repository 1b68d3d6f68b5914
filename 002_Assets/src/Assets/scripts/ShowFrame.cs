/*
 * Shows frames per second in the top-left corner, recomputed about once a second as frames counted
 * divided by real elapsed time.
 */
using UnityEngine;

public class ShowFrame : MonoBehaviour
{
    float lastInterval;
    int frames;
    int memoryInfo;
    float updateInterval = 1f;
    string stri = "haha";

    void Start()
    {
        lastInterval = Time.realtimeSinceStartup;
        frames = 0;
    }

    void Update()
    {
        frames++;
        float now = Time.realtimeSinceStartup;
        if (now > lastInterval + updateInterval)
        {
            // For example, 61 frames over 1.02 s gives "59.80FPS".
            float fps = frames / (now - lastInterval);
            stri = fps.ToString("f2") + "FPS  ";
            frames = 0;
            lastInterval = now;
        }
    }

    void OnGUI()
    {
        GUI.Label(new Rect(0, 0, 100, 100), stri);
    }
}

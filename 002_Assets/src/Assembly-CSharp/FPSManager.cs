/*
 * Shows frames per second on a label, recomputing from real time every half second by default and
 * redrawing the label text every frame.
 */
using UnityEngine;

public class FPSManager : MonoBehaviour
{
    public UILabel FPSLabel;

    public float f_UpdateInterval = 0.5f;
    private float f_LastInterval;
    private int i_Frames = 0;
    float f_Fps = 0;
    // Use this for initialization
    void Start()
    {
        f_LastInterval = Time.realtimeSinceStartup;
        i_Frames = 0;
    }

    // Update is called once per frame
    void Update()
    {
        ++i_Frames;

        if (Time.realtimeSinceStartup > f_LastInterval + f_UpdateInterval)
        {
            // For example, 30 frames over 0.52 s gives 57.69, shown with two decimals.
            f_Fps = i_Frames / (Time.realtimeSinceStartup - f_LastInterval);
            i_Frames = 0;
            f_LastInterval = Time.realtimeSinceStartup;
        }
        FPSLabel.text = f_Fps.ToString("f2");
    }
}

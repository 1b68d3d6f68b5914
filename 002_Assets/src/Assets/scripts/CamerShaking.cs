/*
 * Setting Shaking to true restarts the timer. Each Update removes the previous frame's offset from
 * the main camera and then adds a new one whose size falls linearly from Amplitude to zero over
 * Duration. When time runs out, when Shaking is set to false, or when the component is disabled,
 * the last offset is removed. Because offsets are added to the position rather than assigned,
 * other camera movement made in between is kept.
 */
using UnityEngine;

/// <summary>
/// 镜头震动：Shaking 置为 true 后主镜头震动一段时间，逐渐减弱，结束后复位
/// </summary>
public class CamerShaking : MonoBehaviour
{
    public float Duration = 0.5f;
    public float Amplitude = 0.3f;

    private bool shaking;
    private float elapsed;
    private Vector3 offset;
    private Transform target;

    public bool Shaking
    {
        get
        {
            return shaking;
        }
        set
        {
            if (value)
            {
                elapsed = 0;
            }
            else
            {
                Restore();
            }
            shaking = value;
        }
    }

    void Update()
    {
        if (!shaking)
        {
            return;
        }
        if (target == null)
        {
            target = Camera.main.transform;
        }

        elapsed += Time.deltaTime;
        // Removing the previous offset first keeps offsets from piling up over frames.
        Restore();
        if (elapsed >= Duration)
        {
            shaking = false;
            return;
        }

        // For example, with Amplitude 0.3 and Duration 0.5, the strength at 0.25 s is 0.15.
        float strength = Amplitude * (1 - elapsed / Duration);
        offset = new Vector3(Mathf.Sin(elapsed * 60f), Mathf.Cos(elapsed * 47f), 0) * strength;
        target.position += offset;
    }

    void OnDisable()
    {
        Restore();
        shaking = false;
    }

    private void Restore()
    {
        if (target != null)
        {
            target.position -= offset;
        }
        offset = Vector3.zero;
    }
}

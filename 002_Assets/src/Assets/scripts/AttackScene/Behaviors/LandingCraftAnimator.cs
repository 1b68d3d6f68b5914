/*
 * PlayUpAnimation starts a one-off bob. Each Update raises Model/Body along half a sine wave for
 * UpTime seconds, peaking at UpHeight halfway through, and then puts the body back at its stored
 * rest position.
 */
using UnityEngine;

/// <summary>
/// 登陆艇动画：出航时艇身（Model/Body）起伏一次
/// </summary>
public class LandingCraftAnimator : MonoBehaviour
{
    public float UpHeight = 0.3f;
    public float UpTime = 1f;

    private Transform body;
    private Vector3 bodyPosition;
    private float elapsed;
    private bool isPlaying;

    public void PlayUpAnimation()
    {
        // A call made mid-play only restarts the timer. Body and rest position are captured only
        // when idle, so the rest position is never read from a raised body.
        if (!isPlaying)
        {
            body = transform.FindChild("Model/Body");
            bodyPosition = body.localPosition;
        }
        elapsed = 0;
        isPlaying = true;
    }

    void Update()
    {
        if (!isPlaying)
        {
            return;
        }

        elapsed += Time.deltaTime;
        if (elapsed >= UpTime)
        {
            body.localPosition = bodyPosition;
            isPlaying = false;
            return;
        }
        // For example, with UpHeight 0.3 and UpTime 1, the offset is 0.3 at 0.5 s and about 0.21
        // at 0.25 s.
        body.localPosition = bodyPosition + Vector3.up * (UpHeight * Mathf.Sin(Mathf.PI * elapsed / UpTime));
    }
}

// Stand-in for the FX Maker plug-in: NcSpriteAnimation and NcParticleSystem. Nothing is drawn; the sprite
// animation keeps its play time and the particle system scales its emitter's start speed.
using UnityEngine;

/// <summary>Plays a sprite-sheet animation; ResetAnimation starts it again from its first frame.</summary>
public class NcSpriteAnimation : MonoBehaviour
{
    private float _playTime;

    public void ResetAnimation()
    {
        _playTime = 0f;
    }

    private void Update()
    {
        _playTime += Time.deltaTime;
    }
}

/// <summary>Drives the particle emitter on its object; m_fStartSpeedRate scales the particles' start speed.</summary>
public class NcParticleSystem : MonoBehaviour
{
    public float m_fStartSpeedRate = 1f;

    private void Start()
    {
        ParticleEmitter emitter = GetComponent<ParticleEmitter>();
        if (emitter == null || m_fStartSpeedRate == 1f) return;
        emitter.localVelocity *= m_fStartSpeedRate;
        emitter.worldVelocity *= m_fStartSpeedRate;
    }
}

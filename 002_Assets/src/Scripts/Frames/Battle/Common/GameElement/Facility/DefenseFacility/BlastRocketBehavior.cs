/// <summary>
/// Sets up a defense facility that fires two shock-bomb bullets, using the rocket-launcher fire
/// sound and a stun-grenade hit sound, before running the base bullet setup.
/// </summary>
public class BlastRocketBehavior : DefenseFacilityBehavior
{
    protected override void InitBullet()
    {
        _fireAudioClip = _audioPath + "RocketLauncher_Fire";
        HitAudioClip = "Audio/AttackScene/Weapon/StunGrenade_Hit";
        _bulletResourcePath = "Prefabs/Bullet/BulletShockBombPreb";
        _bulletCount = 2;
        base.InitBullet();
    }
}

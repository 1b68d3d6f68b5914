/*
 * A mine that arms when Attack is called and explodes once, after a delay that depends on its
 * type. OnInit fixes the damage from the defender's mine level, and InitBullet sets the trigger
 * range, blast radius and delay. Attack schedules Bomb through the battle scheduler. Outside
 * replay, Bomb damages every live deployed troop inside the radius. In every mode it then plays
 * the explosion effect and sound, marks the mine dead, removes it from the scene's mine list and
 * deactivates it.
 */
using UnityEngine;
using System.Collections.Generic;

public class MineBehavior : DefenseFacilityBehavior
{
    private float _radius;
    private float _triggerTime;
    public bool IsAttacked = false;
    /// <summary>
    /// Damage per explosion, resolved once in OnInit and used for every troop the blast hits.
    /// </summary>
    private float damage = 0;
    public override void OnInit()
    {
        base.OnInit();
        transform.FindChild("Body").renderer.sortingOrder = 2;
        int level = 0;
        // Without battle or defender data the level stays 0, so the item's own DamagePerShoot is
        // used.
        if (AttackScene.Current.BattleData != null && AttackScene.Current.BattleData.defencerData != null)
        {
            if (CoreData.Type == 12000001)
            {
                level = AttackScene.Current.BattleData.defencerData.bigBoomLevel;
            }
            else if (CoreData.Type == 12000000)
            {
                level = AttackScene.Current.BattleData.defencerData.boomLevel;
            }
        }

        if (level == 0)
        { 
            damage = CoreData.DamagePerShoot;
        }
        else
        { 
            // Config levels are zero-based, so level 3 reads Levels[2].
            damage = NetworkDataAcquisition.DefensiveBuildingsConfigs[CoreData.Type].Levels[level - 1].DamagePerShoot;
        }
    }

    protected override void InitBullet()
    {
        // RangeEnd is how close a target must be to set the mine off; _radius is the blast reach
        // measured from the mine.
        if (CoreData.Type == 12000000)
        {
            _fireAudioClip = _audioPath + "Mine_Fire";
            RangeEnd =  1.5f;
            _radius = 3f;
            _triggerTime = 1f;
        }
        else
        {
            _fireAudioClip = _audioPath + "HighExplosiveMine_Fire";
            RangeEnd = 1.3f;
            _radius = 1.35f;
            _triggerTime = 0.1f;
        }
    }

    public override void Attack(Vector3 attacktarget)
    {
        // IsAttacked marks the mine as already set off; the damage itself lands later, in Bomb.
        IsAttacked = true;
        BattleScheduler.Instance.SchedulerAfterDelay(Bomb, _triggerTime);
        PublicData.LogBattleFacilityProcess(this.ID, CoreData.Type, ElementActionType.Attack, Helper.Vector3ToString(attacktarget));
    }

    void Bomb()
    {
        // Damage is applied only in live battles; in a replay only the effect, sound and removal
        // run.
        if (!PublicData.IsReplay)
        {
            for (int i = 0; i < BattleManager.Instance.DeployTroops.Count; i++)
            {
                float boomRadiusRange = 1;

                TroopProperties troop = BattleManager.Instance.DeployTroops[i];

                if (troop.IsDead)
                    continue;

                if (troop.Type == 2000005)
                {
                    // Troops of type 2000005 are hit from farther away: with _radius 3 the reach
                    // becomes 4.95 instead of 3.
                    boomRadiusRange = 1.65f;
                }

                if (Helper.GetTwoPositionDistance(troop.transform.position, transform.position) <= boomRadiusRange * _radius)
                {
                    if (CoreData.Type == 12000001 && troop.Type == 2000005)
                    {
                        // Mines of type 12000001 deal double damage to troops of type 2000005.
                        troop.GotDamage(damage * 2f, this.gameObject);
                    }
                    else
                    {
                        troop.GotDamage(damage, this.gameObject);
                    }

                    // Steps the index back after a kill, so that if the dead troop leaves
                    // DeployTroops the troop shifted into its slot is still checked.
                    if (troop.IsDead)
                        i--;
                }
            }
        }

        FireEffect();
        AudioManager.Current.PlaySound(_fireAudioClip, false, true);
        IsDead = true;
        // Leaving the scene's mine list and deactivating makes the mine a one-shot object.
        AttackScene.Current.Mines.Remove(this);
        this.gameObject.SetActive(false);       
    }

    void FireEffect()
    { 
        string path =  "Prefabs/Effects/Ship/baozha";
        if (CoreData.Type == 12000000)
        { 
            path = "Prefabs/Effects/Ship/xiaobaozha";
        }
        // The explosion is placed 5 units from the mine toward the camera and, for type 12000001,
        // drawn at double scale.
        var effect = (GameObject.Instantiate (Resources.Load<GameObject> (path), 
            gameObject.transform.position + Helper.GetTwoPositionDirection(Camera.main.transform.position, transform.position) * -5, Quaternion.identity)) as GameObject;

        if (CoreData.Type == 12000001)
        {
            effect.transform.localScale = new Vector3(2, 2, 2);
        }
        GameObject.Destroy (effect,2f);

        ShakeCamera ();
    }


}

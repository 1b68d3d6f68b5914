/*
 * Settings for the rocket soldier's animation: 13 frames per direction (9 walk, 4 attack), 0.1 s
 * per frame, the asset path, and the fire and death clips. All behaviour comes from ArmyAnimation.
 */
using System.Collections.Generic;
using UnityEngine;
public class RocketGunSoldierAnimation : ArmyAnimation
{
    public override int OneDirectionSpriteCount
    {
        get
        {
            return 13;
        }
    }
    public override Dictionary<State, int> EachStateSpriteCount
    {
        get
        {
            var temp = new Dictionary<State, int>();
            temp.Add(State.Walk, 9);
            temp.Add(State.Attack, 4);
            return temp;
        }
    }
    public override void OnSelfInit()
    {
        this.ArmyPath = "Animations/Armys/RocketGunSoldier";
        base.OnSelfInit();
        // Assigned after base.OnSelfInit, so this is the value left in place.
        FrameTime = 0.1f;
        this._audioClip.Add(State.Attack, "Audio/AttackScene/Army/Fire_RocketGunSoldier");
        this._audioClip.Add(State.Die, "Audio/AttackScene/Army/Die_RocketGunSoldier");
    }
}

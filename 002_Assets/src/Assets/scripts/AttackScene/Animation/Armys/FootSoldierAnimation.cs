/*
 * Describes the foot soldier's animation: 11 sprites per facing direction, split into 1 stand, 8
 * walk and 2 attack frames, plus its sprite folder, frame time and sounds set at init, and whether
 * the body turns down.
 */
using UnityEngine;
using System.Collections.Generic;

public class FootSoldierAnimation : ArmyAnimation
{
    public override int OneDirectionSpriteCount
    {
        get
        {
            return 11;
        }
    }

    public override Dictionary<State, int> EachStateSpriteCount
    {
        get
        {
            // Built anew on each read, so a caller changing the result never alters later reads.
            Dictionary<State, int> spriteCount = new Dictionary<State, int>();
            spriteCount.Add(State.Stand, 1);
            spriteCount.Add(State.Walk, 8);
            spriteCount.Add(State.Attack, 2);

            return spriteCount;
        }
    }

    protected override bool ShouldTurnBodyDown
    {
        get
        {
            // Only Attack and Revenge landings turn the body down; every other landing type gives
            // false.
            return Islands.CurrentLanding == LandingType.Attack || Islands.CurrentLanding == LandingType.Revenge;
        }
    }

    public override void OnSelfInit()
    {
        ArmyPath = "Animations/Armys/FootSoldier";
        base.OnSelfInit();

        FrameTime = .1f;

        _audioClip.Add(State.Attack, "Audio/AttackScene/Army/Fire_FootSoldier");
        _audioClip.Add(State.Die, "Audio/AttackScene/Army/Die_FootSoldier");
    }
}

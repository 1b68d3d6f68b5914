/*
 * Describes the aborigine soldier's animation: 13 sprites per facing direction, 8 for walking and
 * 3 for attacking, plus its sprite folder, frame time and attack and death sounds set during init.
 */
using UnityEngine;
using System.Collections.Generic;

public class AboriginesSoldierAnimation : ArmyAnimation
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
            Dictionary<State, int> spriteCount = new Dictionary<State, int>();
            spriteCount.Add(State.Walk, 8);
            spriteCount.Add(State.Attack, 3);

            return spriteCount;
        }
    }

    public override void OnSelfInit()
    {
        // Set before the base call, so the path is already in place while base initialization
        // runs.
        ArmyPath = "Animations/Armys/AboriginesSoldier";
        base.OnSelfInit();

        FrameTime = .1f;

        _audioClip.Add(State.Attack, "Audio/AttackScene/Army/Fire_AboriginesSoldier");
        _audioClip.Add(State.Die, "Audio/AttackScene/Army/Die_AboriginesSoldier");
    }
}

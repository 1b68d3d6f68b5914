/*
 * Animation for the heavy gun soldier: 10 frames per direction (9 walk, 1 attack) at 0.1 s each,
 * plus fire and death clips. Attacking adds the unit to _attackingArmys and starts the fire sound
 * unless this unit is already playing it. Standing, walking, dying or going invalid removes it,
 * and the sound stops only when that list is empty. Invalid(false) resumes through the same start
 * path.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
public class HeavyGunSoldierAnimation : ArmyAnimation
{
    public override int OneDirectionSpriteCount
    {
        get
        {
            return 10;
        }
    }
    public override Dictionary<State, int> EachStateSpriteCount
    {
        get
        {
            // A new dictionary is built on every read.
            var temp = new Dictionary<State, int>();
            temp.Add(State.Walk, 9);
            temp.Add(State.Attack, 1);
            return temp;
        }
    }
    public override void OnSelfInit()
    {
        // The path is set before base.OnSelfInit so the base call sees it; FrameTime is assigned
        // after that call.
        this.ArmyPath = "Animations/Armys/HeavyGunSoldier";
        base.OnSelfInit();
        FrameTime = 0.1f;
        this._audioClip.Add(State.Attack, "Audio/AttackScene/Army/Fire_HeavyGunSoldier");
        this._audioClip.Add(State.Die, "Audio/AttackScene/Army/Die_HeavyGunSoldier");
    }

    public override void Attack(Vector3 angle)
    {
        this.ArmyState = State.Attack;
        this._currentIndex = 0;

        this._currentDirection = GetDirection(angle);
        // Attack has a single frame, so frame 0 for the new direction is shown at once.
        this._spriteRenderer.sprite = this._directionSprites[this._currentDirection][State.Attack][0];
        PlayAttackSound();
    }

    public override void Stand(Vector3 angle)
    {
        base.Stand(angle);
        StopAttackSound();
    }

    public override void Walk(Vector3 angle)
    {
        base.Walk(angle);
        StopAttackSound();
    }

    public override void Die()
    {
        base.Die();
        StopAttackSound();
    }
    
    void PlayAttackSound()
    {
        // This check keeps each unit in the list only once.
        if (!_attackingArmys.Contains(this))
        {
            _attackingArmys.Add(this);
        }
        if (this._audioClip.ContainsKey(ArmyState)&&!_isPlayingAttackSound)
        {
            AudioManager.Current.PlaySound(this._audioClip[ArmyState], true, false);
            _isPlayingAttackSound = true;
        }
    }

    void StopAttackSound()
    {
        if (_isPlayingAttackSound)
        {
            _attackingArmys.Remove(this);
            // While other attackers are still listed, the clip keeps playing and this unit's flag
            // stays set.
            if (_attackingArmys.Count == 0)
            {
                AudioManager.Current.StopAudio("Fire_HeavyGunSoldier");
                _isPlayingAttackSound = false;
            }
        }
    }

    public override void Invalid(bool isInvalid)
    {
        base.Invalid(isInvalid);
        if (isInvalid)
        {
            StopAttackSound();
        }
        else
        {
            PlayAttackSound();
        }
    }
}

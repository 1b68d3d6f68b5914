/*
 * Troop AI that adds nothing to the behaviour it inherits from TroopBattleAI.
 */
using UnityEngine;

public class TankBattleAI : TroopBattleAI {
}

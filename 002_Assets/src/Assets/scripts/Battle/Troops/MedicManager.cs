/*
 * Reassigns the deployed medics among wounded troops, and runs again each time a troop takes
 * positive damage. It gathers the living troops below hpMax and the living Type 2000006 troops. A
 * troop can be in both lists. It then sorts the wounded by currentHp, lowest first, and reads each
 * patient's medicsWhoIsCuringMe list to work out which medics are still free. Free medics are sent
 * with ChangeTroopTarget and recorded in that list, which persists on each TroopProperties between
 * calls. Nothing changes during a battle retreat or when either list is empty.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class MedicManager
{
    public static void DeployMedic()
    {
        if (BattleManager.Instance.isRetreat)
        {
            return;
        }
        List<TroopProperties> needMedicTroops = new List<TroopProperties>();
        List<TroopProperties> medicTroops = new List<TroopProperties>();
        for (int i = 0; i < BattleManager.Instance.DeployTroops.Count; i++)
        {
            if (BattleManager.Instance.DeployTroops[i].IsDead)
            {
                continue;
            }
            if (BattleManager.Instance.DeployTroops[i].currentHp < BattleManager.Instance.DeployTroops[i].hpMax)
            {
                needMedicTroops.Add(BattleManager.Instance.DeployTroops[i]);
            }
            if (BattleManager.Instance.DeployTroops[i].Type == 2000006)
            {
                medicTroops.Add(BattleManager.Instance.DeployTroops[i]);
            }
        }
        // 红血有几个  医疗兵有几个
        if (needMedicTroops.Count <= 0)
        {
            return;
        }
        if (medicTroops.Count <= 0)
        {
            return;
        }
        // Sorting puts the lowest HP first. With wounded troops at 50, 20 and 80 HP and two
        // medics, the order becomes 20, 50, 80, so in the shortage branch below only the troop at
        // 80 falls outside the cut-off.
        needMedicTroops = needMedicTroops.OrderBy(c => c.currentHp).ToList();
        /// 当血兵数量和医生数相等(先保证红血兵治疗)
        /// 当医兵比血兵多（必给所有红血兵每人分配一个医疗兵咯，剩下的给最低血量的人）
        /// 当血兵比医兵多(给最低血的若干血兵分配医疗兵)
        
        List<TroopProperties> mustBeCured = new List<TroopProperties>();
        // This is the pool of free medics. It starts as every medic and loses each medic already
        // recorded as the first healer of a kept patient.
        List<TroopProperties> tempMedicTroops = medicTroops.ToList();
        // Shortage case: only the first medicTroops.Count patients of the sorted list are
        // considered.
        if (needMedicTroops.Count > medicTroops.Count)
        {
            // hasNotMedicTroop stays true only when every considered patient is Type 2000006, and
            // hasMedicTroop turns true when at least one is.
            bool hasNotMedicTroop = true;
            bool hasMedicTroop = false;
            for (int i = 0; i < needMedicTroops.Count; i++)
            {
                if (i < medicTroops.Count)
                {
                    // A patient with no healer yet needs one. When there are one or more healers,
                    // the first is kept and taken out of the pool. Any extras are dropped from the
                    // patient's list and, since they were never removed from the pool, become free
                    // again.
                    if (needMedicTroops[i].medicsWhoIsCuringMe.Count == 0)
                    {
                        mustBeCured.Add(needMedicTroops[i]);
                    }
                    else if (needMedicTroops[i].medicsWhoIsCuringMe.Count == 1)
                    {
                        tempMedicTroops.Remove(needMedicTroops[i].medicsWhoIsCuringMe[0]);
                    }
                    else if (needMedicTroops[i].medicsWhoIsCuringMe.Count > 1)
                    {
                        tempMedicTroops.Remove(needMedicTroops[i].medicsWhoIsCuringMe[0]);
                        while (needMedicTroops[i].medicsWhoIsCuringMe.Count > 1)
                        {
                            needMedicTroops[i].medicsWhoIsCuringMe.RemoveAt(1);
                        }
                    }

                    if (needMedicTroops[i].Type != 2000006)
                    {
                        hasNotMedicTroop = false;
                    }
                    else
                    {
                        hasMedicTroop = true;
                    }
                }
                else
                {
                    // Patients past the cut-off lose all their healers, and those medics stay in
                    // the pool for the lower-HP troops.
                    needMedicTroops[i].medicsWhoIsCuringMe.Clear();
                }
            }
            if (hasMedicTroop)
            {
                // Reached when every considered patient is itself a medic.
                if (hasNotMedicTroop)
                {
                    for (int i = 0; i < mustBeCured.Count; i++)
                    {
                        var needMedicTroop = mustBeCured[i];
                        // When the only free medic is the patient itself, it swaps work with a
                        // randomly chosen other medic. The patient takes over that medic's current
                        // MedicBattleAI target, and the other medic heals the patient. Example:
                        // medics A and B, A wounded and the only free one, B healing C; afterwards
                        // A heals C and B heals A.
                        if (tempMedicTroops.Count == 1)
                        {
                            if (tempMedicTroops[0] == needMedicTroop)
                            {
                                if (medicTroops.Count > 1)
                                {
                                    List<TroopProperties> otherSuitableMedics = medicTroops.Where(m => m != needMedicTroop).ToList();
                                    if (otherSuitableMedics.Count <= 0)
                                    {
                                        continue;
                                    }

                                    TroopProperties otherMedic = otherSuitableMedics[BattleManager.Instance.RandomInt(0, otherSuitableMedics.Count)];
                                    TroopProperties medicTargetTroop = otherMedic.GetComponent<MedicBattleAI>().targetTroop;
                                    medicTargetTroop.medicsWhoIsCuringMe.Clear();
                                    medicTargetTroop.medicsWhoIsCuringMe.Add(needMedicTroop);
                                    needMedicTroop.ChangeTroopTarget(medicTargetTroop);

                                    needMedicTroop.medicsWhoIsCuringMe.Clear();
                                    needMedicTroop.medicsWhoIsCuringMe.Add(otherMedic);
                                    otherMedic.ChangeTroopTarget(needMedicTroop);
                                }
                                else if (needMedicTroops.Count == 1)
                                {
                                    needMedicTroop.medicsWhoIsCuringMe.Clear();
                                    needMedicTroop.medicsWhoIsCuringMe.Add(needMedicTroop);
                                    needMedicTroop.ChangeTroopTarget(needMedicTroop);
                                }
                            }
                            else
                            {
                                needMedicTroop.medicsWhoIsCuringMe.Clear();
                                tempMedicTroops[0].ChangeTroopTarget(needMedicTroop); // 医疗兵治疗
                                tempMedicTroops.RemoveAt(0);
                            }
                        }
                        else if (tempMedicTroops.Count > 0)
                        {
                            // With several free medics, the first one in pool order that is not
                            // the patient is used.
                            TroopProperties temp = tempMedicTroops.FirstOrDefault(c => c != needMedicTroop);
                            if (temp == null)
                            {
                                continue;
                            }
                            tempMedicTroops.Remove(temp);
                            needMedicTroop.medicsWhoIsCuringMe.Clear();
                            needMedicTroop.medicsWhoIsCuringMe.Add(temp);
                            temp.ChangeTroopTarget(needMedicTroop);
                        }
                    }
                }
                else
                {
                    // 血兵里面有医兵的情况下
                    for (int i = 0; i < mustBeCured.Count; i++)
                    {
                        // Some considered patient is not a medic. Wounded medics are served in
                        // this first pass, before the second pass hands the rest of the pool to
                        // other troops. A medic whose only free candidate is itself is skipped.
                        if (mustBeCured[i].Type == 2000006)
                        {
                            if (tempMedicTroops.Count == 1 && tempMedicTroops[0] == mustBeCured[i])
                            {
                                continue;
                            }
                            else
                            {
                                TroopProperties temp = tempMedicTroops.FirstOrDefault(c => c != mustBeCured[i]);
                                if (temp == null)
                                {
                                    continue;
                                }
                                temp.ChangeTroopTarget(mustBeCured[i]);
                                mustBeCured[i].medicsWhoIsCuringMe.Clear();
                                mustBeCured[i].medicsWhoIsCuringMe.Add(temp);
                                tempMedicTroops.Remove(temp);
                            }
                        }
                    }

                    // Non-medic patients then take free medics in pool order, lowest HP first,
                    // until the pool runs out.
                    for (int i = 0; i < mustBeCured.Count; i++)
                    {
                        if (mustBeCured[i].Type != 2000006)
                        {
                            if (tempMedicTroops.Count <= 0)
                            {
                                break;
                            }
                            else
                            {
                                tempMedicTroops[0].ChangeTroopTarget(mustBeCured[i]);
                                mustBeCured[i].medicsWhoIsCuringMe.Clear();
                                mustBeCured[i].medicsWhoIsCuringMe.Add(tempMedicTroops[0]);
                                tempMedicTroops.RemoveAt(0);
                            }
                        }
                    }
                }
                
            }
            else
            {
                // No considered patient is a medic, so free medics are handed out in pool order
                // with no self-assignment check.
                for (int i = 0; i < mustBeCured.Count; i++)
                {
                    if (tempMedicTroops.Count <= 0)
                    {
                        break;
                    }
                    else
                    {
                        TroopProperties medic = tempMedicTroops[0];
                        medic.ChangeTroopTarget(mustBeCured[i]);
                        mustBeCured[i].medicsWhoIsCuringMe.Clear();
                        mustBeCured[i].medicsWhoIsCuringMe.Add(medic);
                        tempMedicTroops.RemoveAt(0);
                    }
                }
            }
        }
        else
        {
            //分两种情况吧。第一种是medics有新增。第二种是needMedicTroops增加
            for (int i = 0; i < needMedicTroops.Count; i++)
            {
                // There are enough medics for every wounded troop, so the same bookkeeping runs
                // over the whole sorted list. The default case trims extra healers before the
                // first is removed from the pool.
                switch (needMedicTroops[i].medicsWhoIsCuringMe.Count)
                {
                    case 0:
                        mustBeCured.Add(needMedicTroops[i]);
                        break;
                    case 1:
                        tempMedicTroops.Remove(needMedicTroops[i].medicsWhoIsCuringMe[0]);
                        break;
                    default:
                        while (needMedicTroops[i].medicsWhoIsCuringMe.Count > 1)
                        {
                            needMedicTroops[i].medicsWhoIsCuringMe.RemoveAt(1);
                        }
                        tempMedicTroops.Remove(needMedicTroops[i].medicsWhoIsCuringMe[0]);
                        break;
                }
            }

            // Each patient without a healer gets one free medic, lowest HP first.
            for (int i = 0; i < mustBeCured.Count; i++)
            {
                if (tempMedicTroops.Count <= 0)
                {
                    break;
                }
                else
                {
                    mustBeCured[i].medicsWhoIsCuringMe.Clear();
                    mustBeCured[i].medicsWhoIsCuringMe.Add(tempMedicTroops[0]);
                    tempMedicTroops[0].ChangeTroopTarget(mustBeCured[i]);
                    tempMedicTroops.RemoveAt(0);
                }
            }

            if (needMedicTroops.Count > 0)
            {
                // Leftover medics are spread round-robin over all wounded troops, starting from
                // the lowest HP. Example: two wounded troops and five free medics. The pass above
                // gives each troop one, then the remaining three go to the first, second and first
                // troop, leaving 3 and 2 healers. The next call trims each list back to one before
                // redistributing.
                while (tempMedicTroops.Count > 0)
                {
                    for (int i = 0; i < needMedicTroops.Count; i++)
                    {
                        if (tempMedicTroops.Count <= 0)
                        {
                            break;
                        }
                        needMedicTroops[i].medicsWhoIsCuringMe.Add(tempMedicTroops[0]);
                        tempMedicTroops[0].ChangeTroopTarget(needMedicTroops[i]);
                        tempMedicTroops.RemoveAt(0);
                    }
                }
            }
        }
    }
}

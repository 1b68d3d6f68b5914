/*
 * Builds troop GameObjects for battle. The ratio overload creates a named object under the troop
 * root and initializes a GridTransform and TroopProperties. The position overload adds idol
 * technology bonuses, places the troop and picks its first target. It then advances
 * BattleManager's troop id and records the troop as deployed.
 */
using UnityEngine;

public class TroopFactory : MonoBehaviour
{
    public static TroopFactory Instance;

    void Awake()
    {
        Instance = this;
    }

    public GameObject CreateTroop(int type, int landingIndex, float hpRatio, float attackRatio)
    {
        var army = new GameObject();
        // The name uses the current troopId, which the position overload increments only after the
        // troop is created.
        army.transform.name = TypeManager.GetName(type) + "_" + BattleManager.Instance.troopId;
        army.transform.parent = SpecialGameObjects.Instance.troopRoot.transform;
        army.transform.localScale = new Vector3(1, 1, 1);

        army.AddComponent<GridTransform>().Init();
        var properties = army.AddComponent<TroopProperties>();
        properties.Initialize(type, landingIndex, hpRatio, attackRatio);
        return army;
    }

    public GameObject CreateTroop(int type, int landingIndex, Vector3 bornPos, Vector3 flagPos)
    {
        float addAtk = 0f;
        float addHp = 0f;

        // Bonuses come from the attacker's levels of technologies 5000007 and 5000008. The first
        // one's Gain goes to addHp and the second one's to addAtk.
        if (BattleManager.Instance.battleData.attackerData.IdolTechnologyInfos != null)
        {
            var typeLevel = BattleManager.Instance.battleData.attackerData.IdolTechnologyInfos[5000007];
            var hpConfig = NetworkDataAcquisition.GemTechnologyConfigs[5000007][typeLevel];
            if (hpConfig != null)
            {
                addHp += hpConfig.Gain;
            }

            var typeLevel1 = BattleManager.Instance.battleData.attackerData.IdolTechnologyInfos[5000008];
            hpConfig = null;
            hpConfig = NetworkDataAcquisition.GemTechnologyConfigs[5000008][typeLevel1];
            if (hpConfig != null)
            {
                addAtk += hpConfig.Gain;
            }
        }

        // The bonuses are passed as hpRatio and attackRatio, so without technology info both are
        // 0.
        var troop = CreateTroop(type, landingIndex, addHp, addAtk);
        // Both heights are set to 0 before the troop is placed and targeted.
        bornPos.y = 0;
        flagPos.y = 0;
        troop.GetComponent<GridTransform>().SyncWorldPosition(bornPos);
        var properties = troop.GetComponent<TroopProperties>();
        properties.BornPos = bornPos;
        properties.Id = BattleManager.Instance.troopId;

        // An active guide skill overrides the flag, targeting a position or a building depending
        // on isBuilding.
        if (BattleManager.Instance.CurGuideSkill.isActive)
        {
            if (!BattleManager.Instance.CurGuideSkill.isBuilding)
            {
                properties.ChangeTarget(BattleManager.Instance.CurGuideSkill.pos);
            }
            else
            {
                properties.ChangeTarget(BattleManager.Instance.CurGuideSkill.building);
            }
        }
        else
        {
            properties.ChangeTarget(flagPos);
        }
        // The id is incremented after the troop takes it, so the next troop gets the next number.
        BattleManager.Instance.troopId++;
        BattleManager.Instance.DeployTroops.Add(properties);
        return troop;
    }
}

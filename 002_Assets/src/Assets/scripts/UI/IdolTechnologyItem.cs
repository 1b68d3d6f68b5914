/*
 * Renders one idol technology entry: its localized name, its current gain, and a flag showing max
 * level, upgradable or not yet affordable. Init stores the Id and its per-level config list from
 * GemTechnologyConfigs, then refreshes. Refresh reads the current level from IdolTechnologyInfos
 * and the gem stocks from GemstoneInfos. The research button opens IdolResearchPanel for this Id
 * and hides the technology panel, unless the level has reached the cap of 10.
 */
using UnityEngine;
using System.Collections.Generic;

public class IdolTechnologyItem : MonoBehaviour
{
    public UILabel ItemNameLb;
    public UISprite InfoIcon;
    public UISprite UpgradeFlag;
    
    private int Id;
    /// <summary>
    /// Per-level configs indexed by level. Index 0 supplies the name, the current level supplies
    /// the gain, and level+1 supplies the next upgrade's requirements.
    /// </summary>
    private List<GemTechnologyConfig> configs;

    public void Init(int id)
    {
        Id = id;
        configs = NetworkDataAcquisition.GemTechnologyConfigs[id];
        int level = NetworkDataAcquisition.LogonUserJson.IdolTechnologyInfos[Id];
        InfoIcon.spriteName = id.ToString();
        Refresh();
    }

    public void Refresh()
    {
        int currentLevel = NetworkDataAcquisition.LogonUserJson.IdolTechnologyInfos[Id];

        if (ItemNameLb != null)
        {
            ItemNameLb.color = Color.white;
            // NGUI color tags render the name in black and the gain in blue as Gain*100 over 100.
            // For example, a Gain of 0.5 shows "+50/100".
            ItemNameLb.text = "[000000]" + DDayLocalization.GetString(configs[0].Name) + "[-]\n[0000ff]+" + configs[currentLevel].Gain * 100f + "/100[-]";
        }

        if (currentLevel >= 10)
        {
            UpgradeFlag.spriteName = "Icon_Lvmax";
        }
        else
        {
            bool isEnough = true;
            // The upgrade is affordable only if every requirement's gem stock reaches its Count. A
            // single shortfall marks it unaffordable.
            List<GemTechnologyRequire> requires = configs[currentLevel + 1].Requires;
            for (int i = 0; i < requires.Count; i++)
            {
                GemTechnologyRequire item = requires[i];
                if (NetworkDataAcquisition.LogonUserJson.GemstoneInfos[item.GemId] < item.Count)
                {
                    isEnough = false;
                }
            }

            if (isEnough)
            {
                UpgradeFlag.spriteName = "Icon_Upgrade";
            }
            else
            {
                UpgradeFlag.spriteName = "Icon_NotUpgrade";
            }
        }
    }

    public void OnResearchBtnClick()
    {
        // Level 10 is the cap, the same bound Refresh uses for Icon_Lvmax.
        if (NetworkDataAcquisition.LogonUserJson.IdolTechnologyInfos[Id] >= 10)
        {
            GlobalContext.WaringMessager.NewMessage(DDayLocalization.GetString("Max Level"), false);
            return;
        }

        if (IdolResearchPanel.Instance == null)
        {
            DynamicPanelController.Instance.CreatePanel("IdolResearchPanel", CommonRoot.Instance.transform);
        }

        IdolResearchPanel.Instance.Init(Id);

        if (IdolTechnologyPanel.Instance != null)
        {
            IdolTechnologyPanel.Instance.Hide();
        }
    }
}

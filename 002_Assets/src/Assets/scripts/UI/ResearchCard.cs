/*
 * Shows one armory technology in the research list and decides whether it can be upgraded now.
 * Load checks, in order, for an upgrade already running, max level, too low a headquarters level,
 * and too low an armory level for the next level. Any blocker tints the card black and shows its
 * reason. Otherwise the card is white and shows the gold cost, in red when the player's gold is
 * short. The research button opens ResearchUpgradePanel only when research is allowed, and
 * otherwise repeats the blocking reason as a warning.
 */
using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine;

public class ResearchCard : MonoBehaviour {
    public UILabel Cost;
    public UI2DSprite Icon;
    public UILabel Required;
    public UISprite BackGround;
    public UIButton BtnBackGround;
    
    private ArmoryTechnology data;

    private ArmoryTechnologyConfig baseData;
    public ArmoryTechnology Data { get { return data; } }
    public ArmoryTechnologyConfig BaseData { get { return baseData; } }

    private System.Action callback;

    /// <summary>
    /// Set by every branch of Load, and read by OnBtnResearch.
    /// </summary>
    private bool canResearch;

    /// <summary>
    /// Passed unchanged to ResearchUpgradePanel.
    /// </summary>
    private InteractController buildingProperties;

    public void Load(ArmoryTechnology _data, ArmoryTechnologyConfig _baseData, InteractController _buildingProperties, Sprite sprite) {
        data = _data;
        baseData = _baseData;
        transform.name = baseData.Name;
        buildingProperties = _buildingProperties;

        Icon.sprite2D = sprite;
        // Only these two type values get MakePixelPerfect, which sizes the icon to its sprite.
        if (data.Type==12000001 || data.Type==12000000){
            Icon.MakePixelPerfect();
        }
        // Both labels start hidden, and each branch below shows exactly one of them.
        Cost.gameObject.SetActive(false);
        Required.gameObject.SetActive(false);
        if (data.IsResearching) {
            canResearch = false;
            Required.text = DDayLocalization.GetString("Upgrade in progress");
            Icon.color = Color.black;
            BackGround.color = Color.black;
            SetButtonColor(BtnBackGround, Color.black);
            Required.gameObject.SetActive(true);
        } else {
            // The levels come from the first facility of each type. First throws
            // InvalidOperationException if the player has no such facility.
            int headquartersLevel = NetworkDataAcquisition.LogonUserJson.Buildings.Facilitys.First(f => f.Type == 1000000).Level;
            int armoryLevel = NetworkDataAcquisition.LogonUserJson.Buildings.Facilitys.First(f => f.Type == 1000018).Level;
            int requiredHeadquartersLevel = baseData.Headquarters;
            // data.Level indexes the next level's entry in Levels, so a Level equal to
            // Levels.Length means max. For example, with 5 levels, level 4 reads Levels[4] and
            // level 5 is max.
            if (data.Level < baseData.Levels.Length) {
                // The headquarters requirement is one value for the whole technology, while the
                // armory requirement is read per level.
                if (requiredHeadquartersLevel > headquartersLevel) {
                    canResearch = false;
                    Required.text = string.Format(DDayLocalization.GetString("Level {0} Headquarters Required"), requiredHeadquartersLevel);
                    Icon.color = Color.black;
                    BackGround.color = Color.black;
                    SetButtonColor(BtnBackGround, Color.black);
                    Required.gameObject.SetActive(true);
                } else if (armoryLevel < baseData.Levels[data.Level].Armory) {
                    canResearch = false;
                    Required.text = string.Format(DDayLocalization.GetString("Level {0} Armory Required"), baseData.Levels[data.Level].Armory);
                    Icon.color = Color.black;
                    BackGround.color = Color.black;
                    SetButtonColor(BtnBackGround, Color.black);
                    Required.gameObject.SetActive(true);
                } else {
                    canResearch = true;
                    Icon.color = Color.white;
                    BackGround.color = Color.white;
                    SetButtonColor(BtnBackGround, Color.white);
                    // Gold only colors the cost label. canResearch stays true even when gold is
                    // short.
                    if (NetworkDataAcquisition.LogonUserJson.UserBase.Gold < baseData.Levels[data.Level].ResearchCost) {
                        Cost.color = Color.red;
                    } else {
                        Cost.color = Color.black;
                    }
                    Cost.text = baseData.Levels[data.Level].ResearchCost.ToString();
                    Cost.gameObject.SetActive(true);
                }
            } else {
                canResearch = false;
                Required.text = DDayLocalization.GetString("Max Level");
                Icon.color = Color.black;
                BackGround.color = Color.black;
                SetButtonColor(BtnBackGround, Color.black);
                Required.gameObject.SetActive(true);
            }
        }
    }

    /// <summary>
    /// Hides the research list and passes its GameObject, along with the technology type, to
    /// ResearchInfoPanel.
    /// </summary>
    public void OnBtnInfo() {
        ResearchPanel.Instance.Hide();
        if (ResearchInfoPanel.Instance == null) {
            DynamicPanelController.Instance.CreatePanel("ResearchInfoPanel", CommonRoot.Instance.transform);
        }
        ResearchInfoPanel.Instance.Load(data.Type, ResearchPanel.Instance.gameObject);
    }

    public void OnBtnResearch() {
        if (canResearch) {
            Debug.Log(" name : " + baseData.Name);
            ResearchPanel.Instance.Hide();
            if (ResearchUpgradePanel.Instance == null) {
                DynamicPanelController.Instance.CreatePanel("ResearchUpgradePanel", CommonRoot.Instance.transform);
            }
            ResearchUpgradePanel.Instance.Load(data, baseData, buildingProperties);
        } else {
            // Required.text holds the blocking reason set by Load, so the warning matches what the
            // card shows.
            GlobalContext.WaringMessager.NewMessage(Required.text, false);
        }
    }

    //设置button按钮Color属性
    private void SetButtonColor(UIButton obj, Color color)
    {
        // All four states share one color, so hovering or pressing never changes the card's black
        // or white tint.
        obj.defaultColor = color;
        obj.hover = color;
        obj.pressed = color;
        obj.disabledColor = color;
    }
}

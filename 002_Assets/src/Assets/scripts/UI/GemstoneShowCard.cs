/*
 * Shows how many of one gem type the player holds, and flags it as upgradable when enough of its
 * required gem is held. Init looks up or receives the GemConfig and calls Refresh. Refresh reads
 * counts from the shared user data, so it must run again for the counts to change. Clicking a
 * craftable gem opens CompoundPanel for it and closes the gemstone panel.
 */
using UnityEngine;

public class GemstoneShowCard : MonoBehaviour
{
    public int Id;

    public UISprite ProductIcon;
    public UISprite UpgradeFlag;
    public UILabel CountLb;

    private GemConfig targetConfig;

    public void Init(int id)
    {
        var config = NetworkDataAcquisition.GemConfigs[id];
        Init(id, config);
    }

    public void Init(int id, GemConfig config)
    {
        Id = id;
        targetConfig = config;
        ProductIcon.spriteName = config.IconName;

        Refresh();
    }

    public void Refresh()
    {
        CountLb.text = NetworkDataAcquisition.LogonUserJson.GemstoneInfos[Id].ToString();

        UpgradeFlag.gameObject.SetActive(false);
        // A RequireId of -1 marks a gem with no recipe, which never gets the flag.
        if (targetConfig.RequireId != -1)
        {
            // Integer division gives how many crafts the held required gems cover. For example, 5
            // held with a RequireCount of 3 gives 1 and shows the flag, while 2 held gives 0.
            int count = NetworkDataAcquisition.LogonUserJson.GemstoneInfos[targetConfig.RequireId] / targetConfig.RequireCount;
            if (count > 0)
            {
                UpgradeFlag.gameObject.SetActive(true);
            }
        }
    }

    public void OnGemBtnClick()
    {
        // Gems without a config, or without a recipe, ignore the click.
        if (!NetworkDataAcquisition.GemConfigs.ContainsKey(Id))
            return;

        if (NetworkDataAcquisition.GemConfigs[Id].RequireId == -1)
            return;

        if (CompoundPanel.Instance == null)
        {
            DynamicPanelController.Instance.CreatePanel("CompoundPanel", CommonRoot.Instance.transform);
        }

        CompoundPanel.Instance.Init(Id);

        GemstonePanel.Instance.OnClose();
    }
}

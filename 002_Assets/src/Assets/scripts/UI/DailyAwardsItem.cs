/*
 * Shows one daily reward choice and grants it when the player picks it. SetInfo fills in the
 * title, amount and icon for a reward kind, and Start localizes the button label. OnSelectClick
 * asks Collect how much can be granted, then either adds that to the logged-in user data or hands
 * resource kinds to the panel's _control. A successful pick is then reported to the server, and
 * the DailyAwardsControl panel is closed either way. The server reply is parsed on the main thread
 * through Loom, and only a non-"0" ErrorCode gets a reaction.
 */
using UnityEngine;
using UnityEngine.UI;
using Newtonsoft.Json.Linq;

public class DailyAwardsItem : MonoBehaviour {

	public Text TitleText;
	public Text BtnText;
	public Image ContentImage;
    public Text AmountText;

    /// <summary>
    /// Kind and amount stored by SetInfo so OnSelectClick can grant them later, so SetInfo has to
    /// run before the item can be selected.
    /// </summary>
    private int _amount;
    private AwardsType _itemType;

    [HideInInspector]
    public Sprite[] spriteArray = new Sprite[5];

    /// <summary>
    /// Sets the title from localized strings, shows the raw amount and picks the icon. For the five
    /// gem kinds, the title is the localized "Lv{0}" pattern formatted with "1", followed by the
    /// localized gem name. A kind not listed in the switch leaves the title unchanged and uses
    /// sprite index 0.
    /// </summary>
    public void SetInfo(AwardsType itemType, int amount)
    {
        _itemType = itemType;
        _amount = amount;

        int spriteIndex = 0;
        switch (_itemType)
        {
            case AwardsType.Diamonds:
                TitleText.text = DDayLocalization.GetString("Diamonds");
                spriteIndex = 0;
                break;
            case AwardsType.Gold:
                TitleText.text = DDayLocalization.GetString("Gold");
                spriteIndex = 1;
                break;
            case AwardsType.Wood:
                TitleText.text = DDayLocalization.GetString("Wood");
                spriteIndex = 2;
                break;
            case AwardsType.Stone:
                TitleText.text = DDayLocalization.GetString("Stone");
                spriteIndex = 3;
                break;
            case AwardsType.Iron:
                TitleText.text = DDayLocalization.GetString("Iron");
                spriteIndex = 4;
                break;
            case AwardsType.RubyGem1:
                TitleText.text = string.Format(DDayLocalization.GetString("Lv{0}"), "1") + DDayLocalization.GetString("Ruby");
                spriteIndex = 5;
                break;
            case AwardsType.SapphireGem1:
                TitleText.text = string.Format(DDayLocalization.GetString("Lv{0}"), "1") + DDayLocalization.GetString("Sapphire");
                spriteIndex = 6;
                break;
            case AwardsType.EemeraldGem1:
                TitleText.text = string.Format(DDayLocalization.GetString("Lv{0}"), "1") + DDayLocalization.GetString("Eemerald");
                spriteIndex = 7;
                break;
            case AwardsType.TopazGem1:
                TitleText.text = string.Format(DDayLocalization.GetString("Lv{0}"), "1") + DDayLocalization.GetString("Topaz");
                spriteIndex = 8;
                break;
            case AwardsType.FraiarGem1:
                TitleText.text = string.Format(DDayLocalization.GetString("Lv{0}"), "1") + DDayLocalization.GetString("Fraiar");
                spriteIndex = 9;
                break;

        }
        AmountText.text = amount.ToString();
        ContentImage.sprite = spriteArray[spriteIndex];
    }

	// Use this for initialization
	void Start () {
        // The button label is localized once, when the object starts.
        BtnText.text = DDayLocalization.GetString("Select this item");
	}

    /// <summary>
    /// Grants the reward on click. The amount comes from Collect, and where it goes depends on
    /// whether the panel has a _control.
    /// </summary>
    public void OnSelectClick()
    {
        // Takes the first active DailyAwardsControl in the scene; the steps below read
        // panel._control and call panel methods, so a panel has to be present.
        DailyAwardsControl panel = GameObject.FindObjectOfType<DailyAwardsControl>();

        bool canGet = false;
        int actualGetAmount = 0;
        // When Collect refuses, actualGetAmount stays 0, so the additions below still run but add
        // nothing.
        canGet = Collect(_itemType, _amount, out actualGetAmount);

        // With no _control, every kind goes straight into the cached login data: resources into
        // UserBase fields, and gems into GemstoneInfos under fixed keys.
        if (panel._control == null)
        {
            switch (_itemType)
            {
                case AwardsType.Diamonds:
                    NetworkDataAcquisition.LogonUserJson.UserBase.Diamonds += actualGetAmount;
                    break;
                case AwardsType.Gold:
                    NetworkDataAcquisition.LogonUserJson.UserBase.Gold += actualGetAmount;
                    break;
                case AwardsType.Wood:
                    NetworkDataAcquisition.LogonUserJson.UserBase.Wood += actualGetAmount;
                    break;
                case AwardsType.Stone:
                    NetworkDataAcquisition.LogonUserJson.UserBase.Stone += actualGetAmount;
                    break;
                case AwardsType.Iron:
                    NetworkDataAcquisition.LogonUserJson.UserBase.Iron += actualGetAmount;
                    break;
                case AwardsType.RubyGem1:
                    NetworkDataAcquisition.LogonUserJson.GemstoneInfos[4000001] += actualGetAmount;
                    break;
                case AwardsType.SapphireGem1:
                    NetworkDataAcquisition.LogonUserJson.GemstoneInfos[4000011] += actualGetAmount;
                    break;
                case AwardsType.EemeraldGem1:
                    NetworkDataAcquisition.LogonUserJson.GemstoneInfos[4000021] += actualGetAmount;
                    break;
                case AwardsType.TopazGem1:
                    NetworkDataAcquisition.LogonUserJson.GemstoneInfos[4000031] += actualGetAmount;
                    break;
                case AwardsType.FraiarGem1:
                    NetworkDataAcquisition.LogonUserJson.GemstoneInfos[4000041] += actualGetAmount;
                    break;
            }
        }
        else
        {
            // With a _control, the five resource kinds go through its Collect with the clamped
            // amount. Gem kinds are added to GemstoneInfos keyed by the enum's integer value.
            switch (_itemType)
            {
                case AwardsType.Diamonds:
                case AwardsType.Gold:
                case AwardsType.Wood:
                case AwardsType.Stone:
                case AwardsType.Iron:
                    panel._control.Collect(_itemType, actualGetAmount);
                    break;
                case AwardsType.RubyGem1:
                case AwardsType.SapphireGem1:
                case AwardsType.EemeraldGem1:
                case AwardsType.TopazGem1:
                case AwardsType.FraiarGem1:
                    NetworkDataAcquisition.LogonUserJson.GemstoneInfos[(int)_itemType] += actualGetAmount;
                    break;
            }
        }
        
        // Only a successful collect is reported to the server and marks the daily reward as taken.
        // The panel is closed in both cases, and OnCloseClick receives the outcome.
        if (canGet)
        {
            CollectDailyRewardAction((int)_itemType);
            NetworkDataAcquisition.LogonUserJson.UserBase.DailyRewardHasGot = true;
            panel.OnCloseClick(true);
        }
        else
        {
            panel.OnCloseClick(false);
        }
    }

    /// <summary>
    /// Returns whether the reward can be taken and, through actualamout, how much. Resource kinds
    /// are clamped to the free room in storage: with Gold 900, GoldCapacity 1000 and amount 300,
    /// 300 + 900 exceeds 1000, so actualamout is 1000 - 900 = 100. If stock is already at or above
    /// capacity, a warning asks the player to upgrade storage and the method returns false with 0.
    /// </summary>
    private bool Collect(AwardsType type, int amount, out int actualamout)
    {
        bool flag = false;
        actualamout = 0;
        switch (type)
        {
            case AwardsType.Diamonds:
                flag = true;
                actualamout = amount;
                // Diamonds have no cap; the tracker gets the granted amount as a negative value
                // under the "20" code.
                TrackingHelper.DiamondCost("20", -actualamout);
                break;
            case AwardsType.Gold:
                if (NetworkDataAcquisition.LogonUserJson.UserBase.Gold < NetworkDataAcquisition.LogonUserJson.UserBase.GoldCapacity)
                {
                    // Written as capacity minus current stock, the room left; stock is known to be
                    // below capacity here, so the result is positive.
                    if (amount + NetworkDataAcquisition.LogonUserJson.UserBase.Gold > NetworkDataAcquisition.LogonUserJson.UserBase.GoldCapacity)
                    {
                        actualamout = -NetworkDataAcquisition.LogonUserJson.UserBase.Gold + NetworkDataAcquisition.LogonUserJson.UserBase.GoldCapacity;
                    }
                    else
                    {
                        actualamout = amount;
                    }
                    flag = true;
                }
                else
                {
                    GlobalContext.WaringMessager.NewMessage(DDayLocalization.GetString("Upgrade your Gold Storages!"), false);
                }
                break;
            case AwardsType.Wood:
                if (NetworkDataAcquisition.LogonUserJson.UserBase.Wood < NetworkDataAcquisition.LogonUserJson.UserBase.WoodCapacity)
                {
                    if (amount + NetworkDataAcquisition.LogonUserJson.UserBase.Wood > NetworkDataAcquisition.LogonUserJson.UserBase.WoodCapacity)
                    {
                        actualamout = -NetworkDataAcquisition.LogonUserJson.UserBase.Wood + NetworkDataAcquisition.LogonUserJson.UserBase.WoodCapacity;
                    }
                    else
                    {
                        actualamout = amount;
                    }
                    flag = true;
                }
                else
                {
                    GlobalContext.WaringMessager.NewMessage(DDayLocalization.GetString("Upgrade your Wood Storages!"), false);
                }
                break;
            case AwardsType.Stone:
                if (NetworkDataAcquisition.LogonUserJson.UserBase.Stone < NetworkDataAcquisition.LogonUserJson.UserBase.StoneCapacity)
                {
                    if (amount + NetworkDataAcquisition.LogonUserJson.UserBase.Stone > NetworkDataAcquisition.LogonUserJson.UserBase.StoneCapacity)
                    {
                        actualamout = -NetworkDataAcquisition.LogonUserJson.UserBase.Stone + NetworkDataAcquisition.LogonUserJson.UserBase.StoneCapacity;
                    }
                    else
                    {
                        actualamout = amount;
                    }
                    flag = true;
                }
                else
                {
                    GlobalContext.WaringMessager.NewMessage(DDayLocalization.GetString("Upgrade your Stone Storages!"), false);
                }
                break;
            case AwardsType.Iron:
                if (NetworkDataAcquisition.LogonUserJson.UserBase.Iron < NetworkDataAcquisition.LogonUserJson.UserBase.IronCapacity)
                {
                    if (amount + NetworkDataAcquisition.LogonUserJson.UserBase.Iron > NetworkDataAcquisition.LogonUserJson.UserBase.IronCapacity)
                    {
                        actualamout = -NetworkDataAcquisition.LogonUserJson.UserBase.Iron + NetworkDataAcquisition.LogonUserJson.UserBase.IronCapacity;
                    }
                    else
                    {
                        actualamout = amount;
                    }
                    flag = true;
                }
                else
                {
                    GlobalContext.WaringMessager.NewMessage(DDayLocalization.GetString("Upgrade your Iron Storages!"), false);
                }
                break;
            // Gem kinds and any other kind are granted in full, with no capacity check.
            default:
                flag = true;
                actualamout = amount;
                break;
        }
        return flag;
    }

    /// <summary>
    /// Sends the chosen kind's integer value to the server; the reply is handled by
    /// CollectDailyRewardActionCallback.
    /// </summary>
    public void CollectDailyRewardAction(int id)
    {
        OnlineActionHelper.CollectDailyReward(id, CollectDailyRewardActionCallback);
    }

    private void CollectDailyRewardActionCallback(string content)
    {
        // Parsing and any reaction are queued to run on the main thread through Loom.
        Loom.QueueOnMainThread(() =>
        {
            JObject jsonObject = JObject.Parse(content);

            // Any ErrorCode other than "0", including a missing one (the cast then yields null),
            // calls DelayTimeOut. A "0" reply causes nothing further, since the reward was already
            // applied locally before the request.
            if (((string)jsonObject["ErrorCode"]) != "0")
            {
                GlobalContext.Current.DelayTimeOut();
                return;
            }
        });
    }
}

/*
 * Fills an info panel for one building: it sets the name, level, description and icon labels, then
 * builds a row of stat cards. Load stores the InteractController and calls SetInfo. SetInfo picks,
 * by the building's group and type, four parallel lists: card title, icon name, value text and
 * card object name. It then creates one FuncPrefab card per entry, placed on a FuncPoints anchor
 * under Function. OnClose destroys those cards, restores island gestures and the building's action
 * canvas, and hides the panel, so it must run before the next Load. Each card gets a callback that
 * collapses every card's description, as OnBtnBackGround does.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Globalization;
using System.Linq.Expressions;
using Newtonsoft.Json.Linq;

public class BuildingInfoPanel : PanelCommon
{
    /// <summary>
    /// Set in Awake and cleared in Delete, so it is null before this panel wakes and after it is
    /// deleted.
    /// </summary>
    public static BuildingInfoPanel Instance;

    public UILabel NameLabel;
    public UILabel Level;
    public UILabel Description;
    public UI2DSprite Icon2D;

    /// <summary>
    /// Parent of the stat cards built by SetInfo; OnClose destroys each child of it whose name
    /// lacks "Point".
    /// </summary>
    public GameObject Function;
    /// <summary>
    /// Anchors whose local positions place the cards. SetInfo reads entries from a start index
    /// through start plus card count minus one, so the layouts it produces (one to six cards) need
    /// at least six entries.
    /// </summary>
    public List<GameObject> FuncPoints;
    public Sprite spriteIronMine;
    /// <summary>
    /// Instantiated once per card; it must carry a BuildingInfoCard component, because SetInfo
    /// calls Load on it without a null check.
    /// </summary>
    public GameObject FuncPrefab;

    /// <summary>
    /// The building last passed to Load; SetInfo, GetLogoType and OnClose all read it, so Load must
    /// run first.
    /// </summary>
    private InteractController data;

    private void Awake()
    {
        Instance = this;
    }


    public override void Delete()
    {
        base.Delete();
        Instance = null;
    }

    public override void Hide()
    {
        base.Hide();
    }

    public override void Show()
    {
        base.Show();
    }

    /// <summary>
    /// Collapses the description of every card under Function; children without a BuildingInfoCard
    /// are skipped.
    /// </summary>
    public void OnBtnBackGround()
    {
        for (int i = 0; i < Function.transform.childCount; i++)
        {
            BuildingInfoCard card = Function.transform.GetChild(i).GetComponent<BuildingInfoCard>();
            if (card != null)
            {
                card.SetDescriptionTag(false);
            }
        }
    }

    public override void OnClose()
    {   
        // Children whose name contains "Point" are kept, and none of the card names set in SetInfo
        // contain it, so every card is removed. Load does not clear old cards, so without this the
        // next building's cards would be added beside the previous ones.
        for (int i = Function.transform.childCount - 1; i >= 0; i--)
        {
            if(!Function.transform.GetChild(i).name.Contains("Point"))
            {
                Destroy(Function.transform.GetChild(i).gameObject);
            }
        }

        // Undoes the panel's open state: island gestures come back and the building's action
        // canvas is shown again.
        Islands.IslandsGestureDisabled = false;

        data.ToggleActionCanvas(true);

        Hide();
    }

    /// <summary>
    /// Fills the labels from the building's properties, chooses its icon, builds the stat cards
    /// through SetInfo and then shows the panel.
    /// </summary>
    public void Load(InteractController _data)
    {
        data = _data;
        NameLabel.text = DDayLocalization.GetString(data.Properties.Name);
        // The localized pattern is formatted with the level, so a level of 3 fills "{0}" with 3.
        Level.text = string.Format(DDayLocalization.GetString("Level {0}"), data.Properties.Level);
        Description.text = DDayLocalization.GetString(data.Properties.Description);
        // A building whose Type equals this literal shows spriteIronMine instead of its own Icon.
        Icon2D.sprite2D = data.Properties.Type == 1000004 ? spriteIronMine : data.Icon;
        if (Icon2D.sprite2D == null)
        {
            // With no sprite yet, the icon comes from the Image on the child of
            // HomeIslands.BuildImageList named after the numeric type; type 42 would look up a
            // child named "42".
            Icon2D.sprite2D = HomeIslands.BuildImageList.transform.FindChild(data.Properties.Type.ToString()).gameObject.GetComponent<UnityEngine.UI.Image>().sprite;
        }

        // Sizing runs before SetInfo, so the fixed widths and heights SetInfo sets for some types
        // override it.
        Icon2D.MakePixelPerfect();

        // SetInfo may overwrite Description.text for resource points, so it has to run after the
        // description is set above.
        SetInfo();
        
        Show();
    }

    /// <summary>
    /// Builds the card data for the stored building, then instantiates and loads one card per
    /// title. Lists left empty (unknown group or type) produce no cards.
    /// </summary>
    private void SetInfo()
    {
        // Parallel lists, one entry per card; the card loop runs over titles.Count and reads the
        // other three at the same index.
        List<string> titles = new List<string>();
        List<string> logoTypes = new List<string>();
        List<string> ns = new List<string>();
        List<string> objNames = new List<string>();
        // Health text built from the raw MaxHp and MaxHp scaled by the BuildingHealth technology
        // gain; reused by most branches below.
        string hp = Helper.IdolString(data.Properties.MaxHp.ToString(CultureInfo.InvariantCulture), data.Properties.MaxHp * NetworkDataAcquisition.LogonUserJson.GetIdolTechnologyGain(TypeManager.Technologies.BuildingHealth));

        // The three group checks are separate ifs, but a building has one group, so at most one of
        // them fills the lists.
        if (data.Properties.Group == TypeManager.ItemGroup.EconomyBuilding)
        {
            if (data.Properties.Type == TypeManager.Buildings.GoldFactory || data.Properties.Type == TypeManager.Buildings.LumberMill || data.Properties.Type == TypeManager.Buildings.QuarryMill || data.Properties.Type == TypeManager.Buildings.IronMine)
            {
                titles = new List<string>() { GetString("Health"), GetString("Storage capacity") };
                // Three logos from the start, while titles, ns and objNames reach three entries in
                // the branch below: health, storage capacity, production per hour.
                logoTypes = new List<string>() { "Icon_Hp", GetLogoType(), GetLogoType() };
                ns = new List<string>() { hp };
                objNames = new List<string>() { "Button_HP" };

                // The first nonzero capacity in gold, wood, stone order is chosen; iron is the
                // fallback even when its capacity is zero. Each branch adds the capacity, then the
                // hourly rate, both scaled by that resource's capacity technology gain.
                if (data.Properties.GoldCapacity != 0)
                {
                    titles.Add(string.Format(GetString("{0} per hour"), GetString("Gold")));
                    ns.Add(Helper.IdolString(data.Properties.GoldCapacity.ToString(), data.Properties.GoldCapacity * NetworkDataAcquisition.LogonUserJson.GetIdolTechnologyGain(TypeManager.Technologies.PrimaryResourcesCapacityMask)));
                    ns.Add(Helper.IdolString(data.Properties.GoldPerHour.ToString(), data.Properties.GoldPerHour * NetworkDataAcquisition.LogonUserJson.GetIdolTechnologyGain(TypeManager.Technologies.PrimaryResourcesCapacityMask)));
                    objNames.Add("Button_GoldCapacity");
                }
                else if (data.Properties.WoodCapacity != 0)
                {
                    titles.Add(string.Format(GetString("{0} per hour"), GetString("Wood")));
                    ns.Add(Helper.IdolString(data.Properties.WoodCapacity.ToString(), data.Properties.WoodCapacity * NetworkDataAcquisition.LogonUserJson.GetIdolTechnologyGain(TypeManager.Technologies.TradResourcesCapacityMask)));
                    ns.Add(Helper.IdolString(data.Properties.WoodPerHour.ToString(), data.Properties.WoodPerHour * NetworkDataAcquisition.LogonUserJson.GetIdolTechnologyGain(TypeManager.Technologies.TradResourcesCapacityMask)));
                    objNames.Add("Button_WoodCapacity");
                }
                else if (data.Properties.StoneCapacity != 0)
                {
                    titles.Add(string.Format(GetString("{0} per hour"), GetString("Stone")));
                    ns.Add(Helper.IdolString(data.Properties.StoneCapacity.ToString(), data.Properties.StoneCapacity * NetworkDataAcquisition.LogonUserJson.GetIdolTechnologyGain(TypeManager.Technologies.AdvanceResourcesCapacityMask)));
                    ns.Add(Helper.IdolString(data.Properties.StonePerHour.ToString(), data.Properties.StonePerHour * NetworkDataAcquisition.LogonUserJson.GetIdolTechnologyGain(TypeManager.Technologies.AdvanceResourcesCapacityMask)));
                    objNames.Add("Button_StoneCapacity");
                }
                else
                {
                    titles.Add(string.Format(GetString("{0} per hour"), GetString("Iron")));
                    ns.Add(Helper.IdolString(data.Properties.IronCapacity.ToString(), data.Properties.IronCapacity * NetworkDataAcquisition.LogonUserJson.GetIdolTechnologyGain(TypeManager.Technologies.RareResourcesCapacityMask)));
                    ns.Add(Helper.IdolString(data.Properties.IronPerHour.ToString(), data.Properties.IronPerHour * NetworkDataAcquisition.LogonUserJson.GetIdolTechnologyGain(TypeManager.Technologies.RareResourcesCapacityMask)));
                    objNames.Add("Button_IronCapacity");
                }

                // Name for the third card, which shows the hourly rate added by the branch above.
                objNames.Add("Button_ProductionPerHour");

                if(data.Properties.Type == TypeManager.Buildings.QuarryMill)
                {
                    // Fixed size that replaces the pixel-perfect size set in Load.
                    Icon2D.width = 128;
                    Icon2D.height = 128;
                }
            }
            else if (data.Properties.Type == TypeManager.Buildings.ResourcePoint)
            {
                // Both tables are indexed by resource, 0 gold, 1 wood, 2 stone, 3 iron, in the
                // same order as caps.
                var protectedNames = new List<string>() { 
                    "Button_ProtectedGoldCapacity", 
                    "Button_ProtectedWoodCapacity", 
                    "Button_ProtectedStoneCapacity", 
                    "Button_ProtectedIronCapacity"
                };

                var protectedLogos = new List<string>()
                {
                    "Icon_Gold_1", 
                    "Icon_Wood_1", 
                    "Icon_Stone_1", 
                    "Icon_Iron_1"
                };

                var caps = new List<int>()
                {
                    data.Properties.GoldCapacity,
                    data.Properties.WoodCapacity,
                    data.Properties.StoneCapacity,
                    data.Properties.IronCapacity
                };
                // Only nonzero capacities get a card; capIndices keeps their positions in caps.
                int count = caps.Count(c => c != 0);
                var capIndices = Enumerable.Range(0, caps.Count).Where(c => caps[c] != 0).ToList();

                // Card 0 is health, the last card is the protected share, and those between are
                // the nonzero capacities. With gold and stone nonzero: count is 2, capIndices is
                // [0, 2], so i=1 is gold, i=2 is stone and i=3 is protected, four cards in all.
                for (int i = 0; i < count + 2; i++)
                {
                    if (i == 0)
                    {
                        titles.Add(GetString("Health"));
                        logoTypes.Add("Icon_Hp");
                        ns.Add(hp);
                        objNames.Add("Button_HP");
                    }
                    else if (i == count + 1)
                    {
                        titles.Add(GetString("Protected"));
                        logoTypes.Add("Icon_Protected");
                        // The protected value is multiplied by 100 and given a "%" sign.
                        ns.Add(data.Properties.Protected * 100 + "%");
                        objNames.Add("Button_Protected");
                    }
                    else
                    {
                        titles.Add(GetString("Storage capacity"));
                        logoTypes.Add(protectedLogos[capIndices[i - 1]]);
                        // Raw capacity with no technology gain, unlike the producer branch.
                        ns.Add(caps[capIndices[i - 1]].ToString());
                        objNames.Add(protectedNames[capIndices[i - 1]]);
                    }
                }

                // The protected entry is always added last, so ns[ns.Count - 1] is its percentage;
                // it replaces the "xx%" marker in the localized description set in Load.
                Description.text = GetString(data.Properties.Description).Replace("xx%", ns[ns.Count - 1]);
            }
            else //productivity building
            {
                // Two cards, health and one storage capacity; the capacity icon comes from
                // GetLogoType by building type, not from which capacity was chosen below.
                titles = new List<string>() { GetString("Health"), GetString("Storage capacity") };
                logoTypes = new List<string>() { "Icon_Hp", GetLogoType() };
                objNames = new List<string>() { "Button_HP"  };

                var num = string.Empty;
                // Same choice order as for producers: first nonzero of gold, wood, stone,
                // otherwise iron.
                if (data.Properties.GoldCapacity != 0)
                {
                    num = Helper.IdolString(data.Properties.GoldCapacity.ToString(), data.Properties.GoldCapacity * NetworkDataAcquisition.LogonUserJson.GetIdolTechnologyGain(TypeManager.Technologies.PrimaryResourcesCapacityMask));
                    ns = new List<string>() { hp, num };
                    objNames.Add("Button_GoldCapacity");
                }
                else if (data.Properties.WoodCapacity != 0)
                {
                    num = Helper.IdolString(data.Properties.WoodCapacity.ToString(), data.Properties.WoodCapacity * NetworkDataAcquisition.LogonUserJson.GetIdolTechnologyGain(TypeManager.Technologies.TradResourcesCapacityMask));
                    ns = new List<string>() { hp, num };
                    objNames.Add("Button_WoodCapacity");
                }
                else if (data.Properties.StoneCapacity != 0)
                {
                    num = Helper.IdolString(data.Properties.StoneCapacity.ToString(), data.Properties.StoneCapacity * NetworkDataAcquisition.LogonUserJson.GetIdolTechnologyGain(TypeManager.Technologies.AdvanceResourcesCapacityMask));
                    ns = new List<string>() { hp, num };
                    objNames.Add("Button_StoneCapacity");
                }
                else
                {
                    num = Helper.IdolString(data.Properties.IronCapacity.ToString(), data.Properties.IronCapacity * NetworkDataAcquisition.LogonUserJson.GetIdolTechnologyGain(TypeManager.Technologies.RareResourcesCapacityMask));
                    ns = new List<string>() { hp, num };
                    objNames.Add("Button_IronCapacity");
                }
            }
        }

        if (data.Properties.Group == TypeManager.ItemGroup.SupportBuilding)
        {
            if (data.Properties.Type == TypeManager.Buildings.Commandcenter)
            {
                // Gold and wood cards are always shown; stone and iron are added only when
                // positive, giving three to five cards. Values are raw, with no technology gain.
                titles = new List<string>() { GetString("Health"), GetString("Storage capacity"), GetString("Storage capacity") };
                logoTypes = new List<string>() { "Icon_Hp", "Icon_Gold_1", "Icon_Wood_1" };
                ns = new List<string>() { hp, data.Properties.GoldCapacity.ToString(), data.Properties.WoodCapacity.ToString() };
                objNames = new List<string>() { "Button_HP", "Button_GoldCapacity", "Button_WoodCapacity" };
                if (data.Properties.StoneCapacity > 0)
                {
                    titles.Add(GetString("Storage capacity"));
                    logoTypes.Add("Icon_Stone_1");
                    ns.Add(data.Properties.StoneCapacity.ToString());
                    objNames.Add("Button_StoneCapacity");
                }

                if (data.Properties.IronCapacity > 0)
                {
                    titles.Add(GetString("Storage capacity"));
                    logoTypes.Add("Icon_Iron_1");
                    ns.Add(data.Properties.IronCapacity.ToString());
                    objNames.Add("Button_IronCapacity");
                }

                // Fixed size that replaces the pixel-perfect size set in Load.
                Icon2D.width = 178;
                Icon2D.height = 178;
            }
            else if (data.Properties.Type == TypeManager.Buildings.TrainingCenter)
            {
                titles = new List<string>() { GetString("Troop capacity") };
                logoTypes = new List<string>() { "Icon_Space" };
                // Defaults hold when no troop is found: type -1 matches no case, so siz stays 1
                // and am stays 0, giving "0/capacity".
                int siz = 1;
                int type = -1;
                int am = 0;
                // Troops are looked up by the building's LandingCraftIndex in the logged-in user's
                // available troops.
                if (NetworkDataAcquisition.LogonUserJson.Troops.AvailableTroops.ContainsKey(data.Properties.LandingCraftIndex))
                {
                    type = NetworkDataAcquisition.LogonUserJson.Troops.AvailableTroops[data.Properties.LandingCraftIndex].Type;
                    am = NetworkDataAcquisition.LogonUserJson.Troops.AvailableTroops[data.Properties.LandingCraftIndex].Amount;
                }
                // Space each unit of the stationed troop type takes; types with no case keep siz
                // at 1.
                switch (type)
                {
                    case TypeManager.TroopTypes.Militiaman:
                        siz = 1;
                        break;
                    case TypeManager.TroopTypes.Lacrrosseman:
                        siz = 2;
                        break;
                    case TypeManager.TroopTypes.Artillery:
                        siz = 3;
                        break;
                    case TypeManager.TroopTypes.Archer:
                        siz = 4;
                        break;
                    case TypeManager.TroopTypes.Ranger:
                        siz = 5;
                        break;
                    case TypeManager.TroopTypes.Chief:
                        siz = 8;
                        break;
                }
                // Used space over capacity: 10 Archers at size 4 show "40/" followed by
                // TroopsCapacity.
                ns = new List<string>() { (am * siz) + "/" + data.Properties.TroopsCapacity };
                objNames = new List<string>() { "Button_Space" };
            }
            else if (data.Properties.Type == TypeManager.Buildings.EnergyStore)
            {
                titles = new List<string>() { GetString("Energy") + ":" };
                logoTypes = new List<string>() { "Icon_Energy" };
                // The boosted energy capacity is cast to int, which drops any fraction before it
                // is passed on with the raw value.
                int q = (int)(data.Properties.EnergyCapacity * NetworkDataAcquisition.LogonUserJson.GetIdolTechnologyGain(TypeManager.Technologies.EnergyCapacity));
                ns = new List<string>() { Helper.IdolString(data.Properties.EnergyCapacity.ToString(), q) };
                objNames = new List<string>() { "Button_Energy" };
            }
            else if (data.Properties.Type == TypeManager.Buildings.Radar)
            {
                titles = new List<string>() { GetString("Health"), GetString("Unlocked Resource Base") };
                logoTypes = new List<string>() { "Icon_Hp", "Icon_Radar_Resource" };
                // Second card shows the building's cumulative count of explorable regions.
                ns = new List<string>() { hp, data.Properties.ExplorableRegionsCumulative.ToString() };
                objNames = new List<string>() { "Button_HP", "Button_Radar_Info" };
                Icon2D.width = 128;
                Icon2D.height = 128;
            }
            else if (data.Properties.Type == TypeManager.Buildings.DefenseGenerator || data.Properties.Type == TypeManager.Buildings.RepairBase)
            {
                titles = new List<string>() { GetString("Health") };
                logoTypes = new List<string>() { "Icon_Hp" };
                ns = new List<string>() { hp };
                objNames = new List<string>() { "Button_HP" };
            }
            else if (data.Properties.Type == TypeManager.Buildings.SupportStation || data.Properties.Type == TypeManager.Buildings.ServerFarm)
            {
                titles = new List<string>() { GetString("Health") };
                logoTypes = new List<string>() { "Icon_Hp" };
                ns = new List<string>() { hp };
                objNames = new List<string>() { "Button_HP" };
                Icon2D.width = 178;
                Icon2D.height = 178;
            }
        }

        if (data.Properties.Group == TypeManager.ItemGroup.DefensiveBuilding)
        {
            // Damage for these types comes from the building config at the user's armory
            // technology level rather than from the building's own properties.
            if (data.Properties.Type == TypeManager.Buildings.BattleCenter || data.Properties.Type == TypeManager.Buildings.TrapCenter)
            {
                Icon2D.MakePixelPerfect();
                titles = new List<string>() { GetString("Damage") };
                logoTypes = new List<string>() { "Icon_Damage" };
                BuildingsConfig bc = NetworkDataAcquisition.BuildingsConfigs[data.Properties.Type];
                // Levels are stored from index 0, so technology level 1 reads Levels[0].
                int lv = NetworkDataAcquisition.LogonUserJson.ArmoryTechnologies[data.Properties.Type].Level - 1;
                ns = new List<string>() { bc.Levels[lv].DamagePerShoot.ToString(CultureInfo.InvariantCulture) };
                objNames = new List<string>() { "Button_Mine" };
            }
            else if (data.Properties.Type == TypeManager.Buildings.CapturePoint)
            {
                titles = new List<string>() { GetString("Health"), GetString("Damage per second"), GetString("Shock duration") };
                logoTypes = new List<string>() { "Icon_Hp", "Icon_Damage", "Icon_Info_TrainingTime" };
                var dmg = Helper.IdolString(data.Properties.DamagePerSecond.ToString(CultureInfo.InvariantCulture), data.Properties.DamagePerSecond * NetworkDataAcquisition.LogonUserJson.GetIdolTechnologyGain(TypeManager.Technologies.TankDamage));
                // Stun time is shown with a localized seconds suffix; damage per second is scaled
                // by the TankDamage technology gain.
                ns = new List<string>() { hp, dmg, data.Properties.StunTime.ToString(CultureInfo.InvariantCulture) + " " + GetString("s") };
                objNames = new List<string>() { "Button_HP", "Button_Damage", "Button_Shock" };
            }
            else
            {
                titles = new List<string>() { GetString("Health"), GetString("Damage per second") };
                logoTypes =new List<string>() { "Icon_Hp", "Icon_Damage" };
                var dmg = Helper.IdolString(data.Properties.DamagePerSecond.ToString(CultureInfo.InvariantCulture), data.Properties.DamagePerSecond * NetworkDataAcquisition.LogonUserJson.GetIdolTechnologyGain(TypeManager.Technologies.TankDamage));
                ns = new List<string>() { hp, dmg };
                objNames = new List<string>() { "Button_HP", "Button_Damage" };
            }
        }

        // Start anchor by card count: one or two cards start at FuncPoints[2], three or four at 1,
        // five or six at 0. Three cards, for example, use anchors 1, 2 and 3.
        int index = 0;
        if (titles.Count == 1 || titles.Count == 2)
        {
            index = 2;
        }
        else if (titles.Count == 3 || titles.Count == 4)
        {
            index = 1;
        } 
        else if (titles.Count == 5 || titles.Count == 6)
        {
            index = 0;
        }

        for (int i = 0; i < titles.Count; i++)
        {
            GameObject go = (GameObject) Instantiate(FuncPrefab);
            go.transform.name = objNames[i];
            // The card is parented before its local position and scale are set, so those values
            // are taken relative to Function.
            go.transform.parent = Function.transform;
            go.transform.localPosition = FuncPoints[index + i].transform.localPosition;
            go.transform.localScale = new Vector3(1f, 1f, 1f);
            // Callback handed to each card: it collapses the description of every card under
            // Function, as OnBtnBackGround does.
            Action del = () =>
            {
                for (int j = 0; j < Function.transform.childCount; j++)
                {
                    BuildingInfoCard card = Function.transform.GetChild(j).GetComponent<BuildingInfoCard>();
                    if (card != null)
                    {
                        card.SetDescriptionTag(false);
                    }
                }
            };
            // The card receives its title, icon name, value text, object name, the building and
            // the callback.
            go.GetComponent<BuildingInfoCard>().Load(titles[i], logoTypes[i], ns[i], objNames[i], data, del);
        }
    }

    private string GetString(string str)
    {
        return DDayLocalization.GetString(str);
    }

    /// <summary>
    /// Maps producer and storage building types to the icon of the resource they hold; any other
    /// type falls back to the gold icon.
    /// </summary>
    private string GetLogoType()
    {
        switch (data.Properties.Type)
        {
            case TypeManager.Buildings.GoldFactory:
            case TypeManager.Buildings.StoreHouse:
                return "Icon_Gold_1";
            case TypeManager.Buildings.LumberMill:
            case TypeManager.Buildings.Warehouse:
                return "Icon_Wood_1";
            case TypeManager.Buildings.QuarryMill:
            case TypeManager.Buildings.Bank:
                return "Icon_Stone_1";
            case TypeManager.Buildings.IronMine:
            case TypeManager.Buildings.ResourcesVault:
                return "Icon_Iron_1";
        }
        return "Icon_Gold_1";
    }

}

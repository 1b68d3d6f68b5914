/*
 * Shows a troop-choice window. Load stores the item properties and two callbacks, clears old
 * cards, then instantiates one card per name in Troops at the matching Points slot. Each card
 * receives the properties, a troop id, a sprite and both callbacks, and is also kept in
 * troopCards. OnClose removes the cards but keeps children whose names contain "Point", then
 * enables island gestures again.
 */
using UnityEngine;
using System;
using System.Collections.Generic;


public class TrainningTroopPanel : PanelCommon
{
    public static TrainningTroopPanel Instance;

    /// <summary>
    /// Load reads these names in order. Every index needs a matching entry in Points, and the six
    /// known names use TroopSprites[0] through [5].
    /// </summary>
    public List<String> Troops;

    public List<GameObject> Points;

    public new UILabel Title;

    public GameObject TroopGrid;

    public GameObject Prefab;

    public List<Sprite> TroopSprites;

    private ItemProperties properties;

    private Action<bool> callback;

    private Action<int> reinForceCallback;

    // 卡片
    public List<GameObject> troopCards = new List<GameObject>();

    void Awake()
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

    public override void OnClose()
    {
        for (int i = 0; i < TroopGrid.transform.childCount; i++)
        {
            // Destroy is deferred to the end of the frame, so childCount and the indexes stay
            // stable through this loop. Slot markers whose names contain "Point" survive.
            if (!TroopGrid.transform.GetChild(i).name.Contains("Point"))
            {
                Destroy(TroopGrid.transform.GetChild(i).gameObject);
            }
        }
        Islands.IslandsGestureDisabled = false;
        Hide();
    }

    public void Load(ItemProperties prop, Action<bool> _callback, Action<int> _reinForceCallback)
    {
        troopCards.Clear();
        properties = prop;
        callback = _callback;
        reinForceCallback = _reinForceCallback;
        Title.text = DDayLocalization.GetString("Choose Troops");

        // This is the same clearing as in OnClose, so a second Load never stacks cards on top of
        // the previous ones.
        for(int i = 0; i < TroopGrid.transform.childCount; i++)
        {
            if (!TroopGrid.transform.GetChild(i).name.Contains("Point"))
            {
                Destroy(TroopGrid.transform.GetChild(i).gameObject);
            }
        }
        // Declared outside the loop, so a name matching no branch keeps targetid 0 and reuses the
        // previous troop's sprite, or null if it is the first.
        Sprite troopSprite = null;
        for(int i = 0; i < Troops.Count; i++)
        {
            string name = Troops[i];
            int targetid = 0;
            // Each known name maps to a fixed id and sprite index; for example, "Shield" gives
            // 2000002 and TroopSprites[1].
            if(name == "Infantry")
            {
                targetid = 2000001;
                troopSprite = TroopSprites[0];
            }
            else if(name == "Shield")
            {
                targetid = 2000002;
                troopSprite = TroopSprites[1];
            }
            else if (name == "Miss1")
            {
                targetid = 2000003;
                troopSprite = TroopSprites[2];
            }
            else if (name == "Hammer")
            {
                targetid = 2000004;
                troopSprite = TroopSprites[3];
            }
            else if (name == "Sherman")
            {
                targetid = 2000005;
                troopSprite = TroopSprites[4];
            }
            else if (name == "Medic")
            {
                targetid = 2000006;
                troopSprite = TroopSprites[5];
            }

            GameObject card = (GameObject)GameObject.Instantiate(Prefab);
            card.transform.name = name;
            card.transform.parent = TroopGrid.transform;
            // The position comes from Points[i], so Points needs at least as many entries as
            // Troops.
            card.transform.localPosition = Points[i].transform.localPosition;
            card.transform.localScale = new Vector3(1, 1, 1);
            // Every card gets the same properties and callbacks; only the id and sprite vary.
            card.GetComponent<TrainningCard>().Load(properties, targetid, troopSprite, callback, reinForceCallback);
            troopCards.Add(card);
        }
        Show();
    }
}

/*
 * Places landing craft along the box collider of a chosen start point and animates them into
 * position. Start caches the ship list from AttackScene and, in replay mode, builds per-facility
 * dictionaries of pre-battle and battle-process data. Launch picks a free slot along the
 * collider's local x axis that does not overlap ships already launched from the same start point.
 * It then slides the ship in, schedules troop unloading, plants a flag and moves the current
 * button on to the next unlaunched ship. The flag is marked for hiding 30 seconds later, and
 * Update then fades it out frame by frame.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class LandingBehavior : MonoBehaviour
{
    /// <summary>
    /// Orders ships by local x, ascending; the ships compared are parented to the same start point,
    /// so this sorts them left to right along that collider.
    /// </summary>
    private class ShipPositionXComparer : IComparer<BattleShip>
    {
        public int Compare(BattleShip x, BattleShip y)
        {
            if (x.Ship.transform.localPosition.x > y.Ship.transform.localPosition.x)
                return 1;
            else if (x.Ship.transform.localPosition.x < y.Ship.transform.localPosition.x)
                return -1;
            return 0;
        }
    }

    public AttackScene AttackScene;
    /// <summary>
    /// 建筑属性=字典<字符串，建筑初始化值的类>。反序列化后，字典关联建筑ID和建筑战前属性
    /// </summary>
    [HideInInspector]
    public Dictionary<string, FacilityBattleInitInfoJson> ReplayInitInfoData { get; set; }
    /// <summary>
    /// 建筑战斗行为=字典<字符串，建筑战斗json对象类>。反序列化后，字典关联建筑ID和战斗行为
    /// </summary>
    [HideInInspector]
    public Dictionary<string, FacilityBattleProcessJason> ReplayProcessData { get; set; }

    private List<BattleShip> _battleShips;
    private float _startPos;
    private ShipPositionXComparer _comparer;
    /// <summary>
    /// Receives each launch index but is not read elsewhere in this class.
    /// </summary>
    int landingIndex = 0;

	// Use this for initialization
	private void Start ()
    {
        _comparer = new ShipPositionXComparer();

        // 若是回放，初始化建筑战前值和战斗过程json对象
        if(PublicData.IsReplay)
        {
            // 初始化
            ReplayInitInfoData = new Dictionary<string, FacilityBattleInitInfoJson>();
            ReplayProcessData = new Dictionary<string, FacilityBattleProcessJason>();

            // Dictionary.Add throws if two ships share a FacilityID.
            foreach(var shipIterator in AttackScene.BattleShips)
            {
                // 字典中关联建筑ID，与建筑战前值和战斗过程
                ReplayInitInfoData.Add(shipIterator.FacilityID, PublicData.GetFacilityBattleInitInfoJason(shipIterator.FacilityID));
                ReplayProcessData.Add(shipIterator.FacilityID, PublicData.GetFacilityBattleProcessJason(shipIterator.FacilityID));
            }
        }

	    // Launch can also fill this list if it runs before Start.
	    _battleShips = AttackScene.BattleShips;
	}

    /// <summary>
    /// Each frame, alpha drops by 0.01 while RGB resets to white, so a fully opaque flag vanishes
    /// after about 100 frames and is then deactivated.
    /// </summary>
    void Update()
    {
        for (int i = 0; i < _battleShips.Count; i++)
        {
            if (_battleShips[i].IsHiddingFlag)
            {
                _battleShips[i].Flag.Renderer.color = new Color(1f, 1f, 1f, _battleShips[i].Flag.Renderer.color.a - 0.01f);
                if (_battleShips[i].Flag.Renderer.color.a <= 0f)
                {
                    _battleShips[i].IsHiddingFlag = false;
                    _battleShips[i].Flag.Image.SetActive(false);
                }
            }
        }
    }

    /// <summary>
    /// Looks up the start point by object name and forwards to the GameObject overload.
    /// </summary>
    public void Launch(string startPoint, Vector3 worldPos,int index)
    {
        GameObject returnObj = GameObject.Find(startPoint);
        Launch(returnObj, worldPos, index);
    }

	public void Launch(GameObject startPoint,Vector3 worldPos,int index=-1)
    {
        if (_comparer == null)
            _comparer = new ShipPositionXComparer();

        if(_battleShips==null)
        {
            _battleShips = AttackScene.BattleShips;
        }

        // Nothing is left to launch once every ship is marked launched.
        if (_battleShips.All(ship => ship.IsLanched))
            return;

        landingIndex = index;

        BoxCollider collider = (BoxCollider) startPoint.collider;
        // All slot calculations below work in the start point's local space, with the usable span
        // along x running from -collideWidth to +collideWidth.
        Vector3 desPoint = startPoint.transform.InverseTransformPoint(worldPos);

        float collideWidth = collider.size.x / 2;

        BattleShip desShip = _battleShips[index];
        desShip.StartPoint = startPoint;

        // Parenting to the start point makes the ship's localPosition.x directly comparable with
        // desPoint and with other ships' LeftSide and RightSide.
        desShip.Ship.transform.parent = startPoint.transform;

        // The ship takes only the start point's yaw and then turns a further 90 degrees, so its
        // depth lies along the collider's x axis.
        desShip.Ship.transform.rotation = Quaternion.Euler(new Vector3(0f, startPoint.transform.rotation.eulerAngles.y, 0f));
        desShip.Ship.transform.Rotate(new Vector3(0f, 90f, 0f));
        desShip.Ship.transform.localScale = new Vector3(0.6f, 0.6f, 0.6f);
        Vector3 modelbodyScale = desShip.Ship.transform.FindChild("Model/Body").localScale;
        // Negating the body's x scale mirrors the model.
        desShip.Ship.transform.FindChild("Model/Body").localScale = new Vector3(-modelbodyScale.x, modelbodyScale.y, modelbodyScale.z);
        BoxCollider desShipCollider = desShip.Ship.gameObject.GetComponent<BoxCollider>();
        // Swapping x and z of the collider's center and size matches the 90 degree turn.
        desShipCollider.center = new Vector3(desShipCollider.center.z,desShipCollider.center.y,desShipCollider.center.x);
        desShipCollider.size = new Vector3(desShipCollider.size.z,desShipCollider.size.y,desShipCollider.size.x);
        Vector3 modelshadowAngleScale = desShip.Ship.transform.FindChild("Model/Shadow").localEulerAngles;
        desShip.Ship.transform.FindChild("Model/Shadow").localEulerAngles = new Vector3(modelshadowAngleScale.x, 90, modelshadowAngleScale.z);
        if (desShip.Ship.gameObject.GetComponent<LandingCraftAnimator>() != null)
        {
            desShip.Ship.gameObject.GetComponent<LandingCraftAnimator>().PlayUpAnimation();
        }
        

        // Only ships launched from this same start point can block the new slot.
        BattleShip[] battleShipsOnTheSide = _battleShips.Where(ship => ship.IsLanched && ship.StartPoint == startPoint).ToArray();

        bool hasWayPoint = false;
        foreach (var item in battleShipsOnTheSide)
        {
            var shipWidthonTheSide = item.ShipWidth;
            // Overlap holds when the left edge, right edge or center of a span around desPoint
            // falls strictly inside an existing ship's span; that span uses the existing ship's
            // width.
            if ((((desPoint.x - shipWidthonTheSide / 2) < item.RightSide && (desPoint.x - shipWidthonTheSide / 2) > item.LeftSide) || ((desPoint.x + shipWidthonTheSide / 2) < item.RightSide && (desPoint.x + shipWidthonTheSide / 2) > item.LeftSide) || (desPoint.x <  item.RightSide && desPoint.x >  item.LeftSide)))
            {
                hasWayPoint = true;
                break;
            }
        }

        if (hasWayPoint)
        {
            var leftSide = new List<BattleShip>();
            var rightSide = new List<BattleShip>();
            foreach (var ship in battleShipsOnTheSide)
            {
                // A ship whose left edge is at or right of the target goes to rightSide, and every
                // other ship goes to leftSide; both lists are then sorted left to right.
                if (desPoint.x <= ship.LeftSide)
                    rightSide.Add(ship);
                else
                    leftSide.Add(ship);
            }

            leftSide.Sort(_comparer);
            rightSide.Sort(_comparer);

            if(leftSide.Count == 0)
            {
                // When everything is to the right and there is room before the leftmost ship
                // within the collider, the new ship sits flush against that ship's left edge.
                if (rightSide[0].LeftSide - desShip.ShipWidth >= -collideWidth)
                {
                    desPoint.x = rightSide[0].LeftSide - desShip.ShipWidth / 2;
                }
                else
                {
                    bool isFind = false;
                    // Otherwise the first gap between neighbours, scanning rightward, that is at
                    // least one ship wide is used; failing that, the ship goes right of the last
                    // one.
                    for(int i = 1;i<rightSide.Count;i++)
                    {
                        if(rightSide[i].LeftSide - rightSide[i-1].RightSide >= desShip.ShipWidth)
                        {
                            desPoint.x = rightSide[i-1].RightSide + desShip.ShipWidth / 2;
                            isFind = true;
                            break;
                        }
                    }
                    if (!isFind)
                        desPoint.x = rightSide[rightSide.Count - 1].RightSide + desShip.ShipWidth / 2;
                }
            }
            else if(rightSide.Count == 0)
            {
                // Mirror case: flush right of the rightmost left ship if it stays within
                // +collideWidth, else the first wide gap scanning leftward, else left of the
                // leftmost ship.
                if (leftSide[leftSide.Count - 1].RightSide + desShip.ShipWidth <= collideWidth)
                {
                    desPoint.x = leftSide[leftSide.Count - 1].RightSide + desShip.ShipWidth / 2;
                }
                else
                {
                    bool isFind = false;
                    for(int i = leftSide.Count-1;i>0;i--)
                    {
                        if(leftSide[i].LeftSide - leftSide[i-1].RightSide >= desShip.ShipWidth)
                        {
                            desPoint.x = leftSide[i].LeftSide - desShip.ShipWidth / 2;
                            isFind = true;
                            break;
                        }
                    }
                    if (!isFind)
                        desPoint.x = leftSide[0].LeftSide - desShip.ShipWidth / 2;
                }
            }
            else
            {
                // If the gap between the nearest left and right neighbours fits the ship, it snaps
                // to the right neighbour when its right edge would fall short of that neighbour's
                // center, otherwise to the left neighbour.
                if (rightSide[0].LeftSide - leftSide[leftSide.Count - 1].RightSide >= desShip.ShipWidth)
                {
                    if (desPoint.x + desShip.ShipWidth < rightSide[0].Ship.transform.localPosition.x)
                        desPoint.x = rightSide[0].LeftSide - (desShip.ShipWidth / 2);
                    else
                        desPoint.x = leftSide[leftSide.Count - 1].RightSide + desShip.ShipWidth / 2;
                }
                else
                {
                    var _leftSide = new List<BattleShip>();
                    var _rightSide = new List<BattleShip>();

                    // Builds the run of ships on each side whose gaps are too narrow for the ship,
                    // starting from the nearest neighbour and stopping at the first gap wide
                    // enough.
                    _rightSide.Add(rightSide[0]);
                    for (int i = 1; i < rightSide.Count; i++)
                    {
                        if (rightSide[i].LeftSide - rightSide[i - 1].RightSide < desShip.ShipWidth)
                            _rightSide.Add(rightSide[i]);
                        else
                            break;
                    }

                    _leftSide.Add(leftSide[leftSide.Count - 1]);
                    for (int i = leftSide.Count - 1; i > 0; i--)
                    {
                        if (leftSide[i].LeftSide - leftSide[i - 1].RightSide < desShip.ShipWidth)
                            _leftSide.Add(leftSide[i - 1]);
                        else
                            break;
                    }

                    // The ship goes past the shorter run if it still fits within the collider,
                    // else past the other run. Example: collideWidth 10, width 2, ships at -1..1
                    // and 1.5..3.5, target 0: runs are 1 and 1, 3.5+2 <= 10, so x becomes 4.5.
                    if(_leftSide.Count >= _rightSide.Count)
                    {
                        if (_rightSide[_rightSide.Count - 1].RightSide + desShip.ShipWidth <= collideWidth)
                        {
                            desPoint.x = _rightSide[_rightSide.Count - 1].RightSide + desShip.ShipWidth / 2;
                        }
                        else
                        {
                            desPoint.x = _leftSide[_leftSide.Count - 1].LeftSide - desShip.ShipWidth / 2;
                        }
                    }
                    else
                    {
                        if(_leftSide[_leftSide.Count - 1].LeftSide - desShip.ShipWidth >= -collideWidth)
                        {
                            desPoint.x = _leftSide[_leftSide.Count - 1].LeftSide - desShip.ShipWidth / 2;
                        }
                        else
                        {
                            desPoint.x = _rightSide[_rightSide.Count - 1].RightSide + desShip.ShipWidth / 2;
                        }
                    }


                }
            }
        }
        else if(Mathf.Abs(desPoint.x) + desShip.ShipWidth / 2 > collideWidth)
        {
            // A free slot that pokes past an end is pulled in, keeping its sign: collideWidth 10,
            // width 4, x -9.5 gives 11.5 > 10, so x becomes -8.
            desPoint.x = (collideWidth - desShip.ShipWidth / 2) * (desPoint.x / Mathf.Abs(desPoint.x));
        }


        // Height and depth in the start point's space are fixed; only x comes from the slot
        // search.
        desPoint = new Vector3(desPoint.x, 3.5f, 2f);

        Vector3 bornPos = startPoint.transform.TransformPoint(desPoint);

        desShip.Ship.transform.position = bornPos;
        // Shifts the ship along its own x axis by an offset from the start collider's depth and
        // the prefab collider's size and center, divided by the ship's 0.6 local scale.
        desShip.Ship.transform.Translate(new Vector3((collider.size.z / 5 + ((BoxCollider)desShip.Ship.Prefab.collider).size.x / 2 - ((BoxCollider)desShip.Ship.Prefab.collider).center.x) / desShip.Ship.transform.localScale.x, 0, 0),Space.Self);

        // This is the ship's current world position, stored as both Destination and EndPosition.
        Vector3 desPos = startPoint.transform.TransformPoint(desShip.Ship.transform.localPosition);
        desShip.Destination = desPos;
        // A second shift moves the ship further along its x axis, so the 1 second tween below
        // brings it back to desPos.
        desShip.Ship.transform.Translate(new Vector3(6 - collider.size.z / 6 + ((BoxCollider)desShip.Ship.Prefab.collider).size.x / 2 - ((BoxCollider)desShip.Ship.Prefab.collider).center.x, 0, 0), Space.Self);

        desShip.EndPosition = desPos;

        // Carries the landing details to LandingCraftProperties.StartPutTroop; the 1 second delay
        // matches the tween length.
        Hashtable hash = new Hashtable();
        hash.Add("TroopType", desShip.ArmyType);
        hash.Add("LandingIndex", desShip.Ship.Properties.LandingCraftIndex);
        hash.Add("BornPos", desPos);
        hash.Add("FlagPos", worldPos);
        hash.Add("Collider", startPoint.transform.name);
        hash.Add("Count", desShip.ArmyCount);
        hash.Add("Index", index);

        Action act = () => StartPutTroop(hash);
        BattleScheduler.Instance.SchedulerAfterDelay(act, 1f);

        iTween.MoveTo(desShip.Ship.gameObject, desPos, 1f);

        desShip.Ship.gameObject.SetActive(true);
        desShip.IsLanched = true;

        // Spawns an effect near the tapped point, offset by (1, 0, -3/3.5).
        Instantiate(Resources.Load<GameObject>("Prefabs/Effects/1baiquan_2"), worldPos + new Vector3(3.5f, 0, -3) / 3.5f, Quaternion.identity);
        Image3D flag = ControlFactory.Create3DImage(startPoint.transform, global::AttackScene.Current.Flag);
        flag.Image.name = "flag";
        flag.Image.layer = desShip.Ship.gameObject.layer;
        flag.Image.transform.localScale = Vector3.one;
        // The flag is turned toward the main camera and then placed half a unit above the tapped
        // world point.
        flag.Image.transform.LookAt(this.AttackScene.MainCamera.transform);
        flag.Image.transform.position = worldPos;
        flag.Image.transform.position += new Vector3(0, 0.5f, 0);

        desShip.Flag = flag;

        AudioManager.Current.PlaySound("Audio/AttackScene/Flag",false,true);

        // After 30 seconds FlagDisapper starts the fade handled in Update.
        Action act1 = () => FlagDisapper(index);
        BattleScheduler.Instance.SchedulerAfterDelay(act1, 30f);



        // Blacks out the button and its first and third children, and disables the current button.
        desShip.Button.GetComponent<UnityEngine.UI.Image>().color = Color.black;
        desShip.Button.transform.GetChild(0).GetComponent<UnityEngine.UI.Image>().color = Color.black;
        desShip.Button.transform.GetChild(2).GetComponent<UnityEngine.UI.Image>().color = Color.black;
        AttackScene.CurrentButton.GetComponent<UnityEngine.UI.Button>().interactable = false;
        // The next current button is the first unlaunched ship after the current one in list
        // order, wrapping to the first unlaunched ship overall, or null when all are launched.
        if(AttackScene.CurrentButton==_battleShips.Last().Button)
        {
            var ship = _battleShips.FirstOrDefault(m => { return !m.IsLanched; });
            if (ship != null)
                AttackScene.CurrentButton = ship.Button;
            else
                AttackScene.CurrentButton = null;
        }
        else
        {
            bool cur = false;
            GameObject end = null;
            for(int i = 0;i<_battleShips.Count;i++)
            {
                if (_battleShips[i].Button == AttackScene.CurrentButton)
                    cur = true;
                if(cur)
                {
                    if(!_battleShips[i].IsLanched)
                    {
                        end = _battleShips[i].Button;
                        break;
                    }
                }
            }
            if(end!=null)
            {
                AttackScene.CurrentButton = end;
            }
            else
            {
                var ship = _battleShips.FirstOrDefault(m => { return !m.IsLanched; });
                if (ship != null)
                    AttackScene.CurrentButton = ship.Button;
                else
                    AttackScene.CurrentButton = null;
            }
        }

        AudioManager.Current.PlaySound("Audio/AttackScene/ShipLanding", false, true);
    }

    /// <summary>
    /// Places a ship chosen by facility ID at a given local x without slot search, keeping its
    /// local y and setting local z to _startPos.
    /// </summary>
    public void Launch(Vector2 desPos,string facilityID)
    {
        BattleShip returnShip = null;
        // First throws if no ship has this facility ID.
        returnShip = _battleShips.First(ship => ship.FacilityID == facilityID);

        returnShip.Ship.transform.localPosition = new Vector3(desPos.x, returnShip.Ship.transform.localPosition.y, _startPos);
        returnShip.Ship.gameObject.SetActive(true);
        returnShip.IsLanched = true;

        AudioManager.Current.PlaySound("Audio/AttackScene/ShipLanding", false, true);
    }

    public void GameOver()
    {
        foreach (var item in PublicData.Armys)
        {
            item.GameOver();
        }
    }

    /// <summary>
    /// Forwards the hashtable to the LandingCraftProperties of the ship at "Index".
    /// </summary>
    public void StartPutTroop(Hashtable hash)
    {
        int index = (int)hash["Index"];
        _battleShips[index].Ship.GetComponent<LandingCraftProperties>().StartPutTroop(hash);
    }

    /// <summary>
    /// State for one landing craft: its controller, button, flag, start point, launch flags and
    /// army data.
    /// </summary>
    public class BattleShip
    {
        private float _shipWidth;

        public string FacilityID { get { return Ship.Properties.Id; } }
        public GameObject Button { get; set; }
        public Vector3 FlagPos { get; set; }
        public Image3D Flag { get; set; }
        public GameObject StartPoint { get; set; }
        public bool IsHiddingFlag { get; set; }
        public bool IsLanched { get; set; }
        public InteractController Ship { get; set; }
        public Vector3 Destination;
        public Vector3 EndPosition { get; set; }

        public float ShipWidth
        {
            get
            {
                // The width is computed once from the prefab collider's z size times the prefab's
                // z scale and cached; a result of zero is recomputed on each call.
                if (_shipWidth == 0)
                    _shipWidth = ((BoxCollider)Ship.Prefab.collider).size.z * Ship.Prefab.transform.localScale.z;
                return _shipWidth;
            }
        }

        /// <summary>
        /// Edges are the ship's local x plus or minus half its width, in its parent's space, which
        /// after Launch is the start point.
        /// </summary>
        public float RightSide { get { return Ship.transform.localPosition.x + ShipWidth / 2; } }
        public float LeftSide { get { return Ship.transform.localPosition.x - ShipWidth / 2; } }

        public List<ArmySprite> Army { get; set; }
        public int ArmyType { get; set; }
        public int ArmyCount { get; set; }

        public List<ArmyBehavior> ArmyBehaviors { get; set; }
        public bool IsStartLanding { get; set; }

        public FacilityJson CoreData { get; set; }

        public BattleShip()
        {
            Army = new List<ArmySprite>();
            ArmyBehaviors = new List<ArmyBehavior>();
        }
    }

    /// <summary>
    /// Launched ships have their tweens stopped, are snapped to Destination and are removed from
    /// the list; unlaunched ships stay.
    /// </summary>
    private void OnDisable()
    {
        for (int i = 0; i < _battleShips.Count;i++ )
        {
            if (_battleShips[i] != null && _battleShips[i].IsLanched)
            {
                if (_battleShips[i].Ship != null && _battleShips[i].Ship.GetInstanceID() != 0)
                {
                    iTween.Stop(_battleShips[i].Ship.gameObject);
                    _battleShips[i].Ship.transform.position = _battleShips[i].Destination;
                }
                _battleShips[i] = null;
                _battleShips.RemoveAt(i);
                // Stepping the index back re-checks the element that shifted into slot i after
                // RemoveAt.
                i--;
                continue;
            }
        }
    }

    private void FlagDisapper(int index)
    {
        // Ignores indices outside the list, which OnDisable can shrink before this delayed call
        // runs.
        if (index < 0 || index >= _battleShips.Count)
            return;
        _battleShips[index].IsHiddingFlag = true;
    }
}

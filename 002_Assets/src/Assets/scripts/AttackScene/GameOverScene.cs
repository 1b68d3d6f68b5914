/*
 * Builds and animates the battle result screen. Start reads the plunder gems, plus the reward and
 * dead-troop data passed in through SetInfo. It picks success or failure visuals and sound, and
 * lays out pre-placed resource, fragment and troop icons in centred rows. Update then reveals the
 * reward icons one at a time by shrinking each from above scale 1 down to 1, and only afterwards
 * does the same for the troop icons; on failure the troop icons all shrink together. Start also
 * schedules a data upload and a delayed return button, whose click loads the loading-cloud scene
 * with the next scene chosen from the result and island type.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class GameOverScene : MonoBehaviour
{
    /// <summary>
    /// Chooses which title backgrounds, sound, panel and return target are used; only Success
    /// builds reward icons.
    /// </summary>
    public enum ResultType
    {
        Success,
        Failure
    }

    // ui
    public Button Btn_Return;
    public Text TextIsland;
    public GameObject Success;
    public GameObject Failed;
    public Image BgTitle1;
    public Image BgTitle2;
    public Image BgTitle3;
    public Image BgTitle4;
    public GameObject NothingLabel;
    public GameObject NoDeadLabel;

    /// <summary>
    /// Three sprite paths per fragment type, ordered little, middle, big.
    /// </summary>
    private Dictionary<FragmentType, string[]> _diamondPaths = new Dictionary<FragmentType, string[]>
    {
        // 资源路径
        { FragmentType.Life, new[] { "Images/UI/AttackScene/Diamond_Green_Little",
            "Images/UI/AttackScene/Diamond_Green_Middle", "Images/UI/AttackScene/Diamond_Green_Big" } },
        { FragmentType.Ice, new[] { "Images/UI/AttackScene/Diamond_Blue_Little",
            "Images/UI/AttackScene/Diamond_Blue_Middle", "Images/UI/AttackScene/Diamond_Blue_Big" } },
        { FragmentType.Magma, new[] { "Images/UI/AttackScene/Diamond_Orange_Little",
            "Images/UI/AttackScene/Diamond_Orange_Middle", "Images/UI/AttackScene/Diamond_Orange_Big" } },
        { FragmentType.Dark, new[] { "Images/UI/AttackScene/Diamond_Purple_Little",
            "Images/UI/AttackScene/Diamond_Purple_Middle", "Images/UI/AttackScene/Diamond_Purple_Big" } }
    };

    public Sprite[] ArmyIcons; // 部队图标

    /// <summary>
    /// Troop IDs; CreateTroopImage maps these same values to TroopsList slots.
    /// </summary>
    private readonly int[] _armyTypes =
    {
        2000001,
        2000002,
        2000003,
        2000004,
        2000005,
        2000006,
    };

    public ResultType Result { get; set; } // 界面结果展示（胜利／失败），与节点对应
    private AttackScene.Reward _reward;
    /// <summary>
    /// Troop type ID to number of units lost; an entry with value 0 gets no icon.
    /// </summary>
    private Dictionary<int, byte> _armyDeadCount;

    /// <summary>
    /// Display strings for the positive resources, in the same order as their slot indices in
    /// bagValues.
    /// </summary>
    private List<string> _resourceAmount { get; set; } // 资源数量
    /// <summary>
    /// Reward icons revealed one by one in Update; left null on failure, so Update skips the reward
    /// phase.
    /// </summary>
    private Image[] _imgs; // 碎片图片集
    private Image[] _armyImgs; // 部队图片集

    // new
    public List<Image> ResourcesList;
    public List<Image> TroopsList;
    public List<Text> ResourceLabeList;
    public List<Text> TroopsLabeList;

    private bool _isResourceIsland;
    /// <summary>
    /// Scale removed per frame while an icon is above scale 1; on failure troop icons shrink by
    /// twice this.
    /// </summary>
    private Vector3 _deltaScale; // 图片缩放量
    /// <summary>
    /// Shared by both reveal phases; reset to 0 when the reward phase ends so the troop phase
    /// begins at its first icon.
    /// </summary>
    private int _currentImgIndex; // 当前缩放的图片索引
    private bool _isShowArmyImg; // 是否开始显示部队图片
    /// <summary>
    /// Set once the upload coroutine has been started so it is not started again.
    /// </summary>
    private bool _isUpdatedData;

    /// <summary>
    /// Index of the next icon whose sound is still to play; see PlayAudio.
    /// </summary>
    private int _audioIndex;

    /// <summary>
    /// Must run before Start, which reads Result, the reward and the dead counts.
    /// </summary>
    public void SetInfo(GameObject parent, ResultType result, AttackScene.Reward reward,
        Dictionary<int, byte> armyDeadCount)
    {
        Result = result;
        _reward = reward;
        _armyDeadCount = armyDeadCount;
    }

    private void Start()
    {
        // 界面初始化
        var curFragments = GlobalContext.Current.Plunder.Gems;
        // Gems is held in a local before the plunder record is set to null, so the rest of Start
        // works from that local.
        GlobalContext.Current.Plunder = null;

        // Every slot starts hidden; only those picked for this result are positioned and shown
        // later.
        foreach (var res in ResourcesList)
        {
            res.gameObject.SetActive(false);
        }

        foreach (var rec in TroopsList)
        {
            rec.gameObject.SetActive(false);
        }

        // A revenge landing never counts as a resource island, whatever the selected base type.
        if (Islands.CurrentLanding != LandingType.Revenge)
        {
            _isResourceIsland = GlobalContext.IslandIsResource(GlobalContext.Current.CurrentSelectedBaseUser.BaseType);
        }
        else
        {
            _isResourceIsland = false;
        }
        // At 0.05 per frame, an icon starting at scale 2 needs 20 frames to reach 1.
        _deltaScale = new Vector3(0.05f, 0.05f, 0.05f);

        BgTitle1.gameObject.SetActive(Result == ResultType.Success);
        BgTitle2.gameObject.SetActive(Result == ResultType.Success);
        BgTitle3.gameObject.SetActive(Result != ResultType.Success);
        BgTitle4.gameObject.SetActive(Result != ResultType.Success);

        var parent = gameObject;
        if (Result == ResultType.Success)
        {
            AudioManager.Current.PlaySound("Audio/AttackScene/BattleSuccess");
        }
        else
        {
            AudioManager.Current.PlaySound("Audio/AttackScene/BattleFailed");
        }
        // Winning on a resource island sends the player on to that island; every other case
        // returns to the world map.
        if ((Result == ResultType.Success) && (_isResourceIsland))
        {
            Btn_Return.transform.GetChild(0).GetComponent<Text>().text = DDayLocalization.GetString("Go here");
            GlobalContext.Current.LoadName = "Resource";
        }
        else
        {
            Btn_Return.transform.GetChild(0).GetComponent<Text>().text = DDayLocalization.GetString("Return");
            GlobalContext.Current.IsIsland = true;
            GlobalContext.Current.LoadName = string.Empty;
        }
        Btn_Return.onClick.AddListener(OnBtnReturn_Click);
        // Stays hidden until ShowBtnReturn enables it 0.2 s later.
        Btn_Return.gameObject.SetActive(false);

        NothingLabel.SetActive(false);
        NoDeadLabel.SetActive(false);
        // 界面差异处理
        if (Result == ResultType.Success)
        {
            var resFragCount = 0;
            var bagValues = new List<int>(); // 装配碎片下标（0-14）
            var positions = new List<Vector2>(); // 图片位置
            if (_isResourceIsland)
            {
                _resourceAmount = new List<string>();
                // 如果有资源则生成，并记录下标
                if (_reward.Medal + _reward.BonusMedal > 0)
                {
                    _resourceAmount.Add((_reward.Medal).ToString());
                    bagValues.Add(0);
                }
                if (_reward.Gold > 0)
                {
                    _resourceAmount.Add(_reward.Gold.ToString());
                    bagValues.Add(1);
                }
                if (_reward.Wood > 0)
                {
                    _resourceAmount.Add(_reward.Wood.ToString());
                    bagValues.Add(2);
                }
                if (_reward.Stone > 0)
                {
                    _resourceAmount.Add(_reward.Stone.ToString());
                    bagValues.Add(3);
                }
                if (_reward.Iron > 0)
                {
                    _resourceAmount.Add(_reward.Iron.ToString());
                    bagValues.Add(4);
                }
            }
            else
            {
                // Same order and slot indices as the branch above, but each amount is shown only
                // when it is itself positive.
                var surface = new[]
                {
                    _reward.Medal,
                    _reward.Gold,
                    _reward.Wood,
                    _reward.Stone,
                    _reward.Iron
                };
                _resourceAmount = new List<string>();
                for (var i = 0; i < surface.Length; i++)
                {
                    if (surface[i] > 0)
                    {
                        _resourceAmount.Add(surface[i].ToString());
                        bagValues.Add(i);
                    }
                }
            }
            // Total icons: positive resources plus gem entries whose value is not zero.
            resFragCount = _resourceAmount.Count + curFragments.Count(dict => dict.Value != 0);
            var margin = 100.0f;
            // Centres the row on x = 0 with 100 units between icons; resFragCount / 2 is integer
            // division. Even, 4 icons: x = -150, -50, 50, 150. Odd, 3 icons: 3 / 2 = 1, so x =
            // -100, 0, 100.
            if (resFragCount % 2 == 0)
            {
                for (var i = 0; i < resFragCount; i++)
                {
                    positions.Add(new Vector2(-(resFragCount / 2 - 0.5f - i) * margin, 25));
                }
            }
            else
            {
                for (var i = 0; i < resFragCount; i++)
                {
                    positions.Add(new Vector2(-(resFragCount / 2 - i) * margin, 25));
                }
            }
            // 获得资源和碎片数量
            var text = new string[resFragCount];
            // Only positive gems are listed; their order fixes both their slot indices and their
            // label text below.
            var fragments = curFragments.Where(v => v.Value > 0).ToList();

            for (var i = 0; i < fragments.Count; i++)
            {
                var fragment = fragments[i];
                var wallId = fragment.Key;
                // Maps each gem key to a fragment slot 5-14, appended after the resource slots; a
                // key not listed adds no slot.
                switch (wallId)
                {
                    case 4000001:
                        bagValues.Add(5);
                        break;
                    case 4000002:
                        bagValues.Add(6);
                        break;
                    case 4000011:
                        bagValues.Add(7);
                        break;
                    case 4000012:
                        bagValues.Add(8);
                        break;
                    case 4000021:
                        bagValues.Add(9);
                        break;
                    case 4000022:
                        bagValues.Add(10);
                        break;
                    case 4000031:
                        bagValues.Add(11);
                        break;
                    case 4000032:
                        bagValues.Add(12);
                        break;
                    case 4000041:
                        bagValues.Add(13);
                        break;
                    case 4000042:
                        bagValues.Add(14);
                        break;
                }
            }
            // Resource strings fill the first entries, then each remaining entry takes the next
            // gem's value, consuming the list from the front, so text[i] lines up with
            // bagValues[i].
            for (var i = 0; i < resFragCount; i++)
            {
                if (i < _resourceAmount.Count)
                {
                    text[i] = _resourceAmount[i];
                }
                else
                {
                    text[i] = fragments[0].Value.ToString();
                    fragments.RemoveAt(0);
                }
            }
            // 创建图片
            _imgs = new Image[resFragCount];
            // bagValues[i] picks which pre-placed slot becomes icon i, moved to its row x and
            // given its label.
            for (var i = 0; i < resFragCount; i++)
            {
                var img = CreateResourceImage(bagValues[i], positions[i], text[i]);
                _imgs[i] = img;
            }
            // 隐藏图片
            for (var i = 1; i < _imgs.Length; i++)
            {
                _imgs[i].gameObject.SetActive(false);
            }
            TextIsland.text = DDayLocalization.GetString("This base is free once again!");
            TextIsland.gameObject.SetActive(true);
            Success.SetActive(true);
            Failed.SetActive(false);
        }
        else
        {
            TextIsland.gameObject.SetActive(false);
            NothingLabel.SetActive(true);
            Success.SetActive(false);
            Failed.SetActive(true);
        }
        // When no troop type lost any units, no troop icons are built and the label saying so is
        // shown instead.
        var deadZeroAll = true;
        foreach (var de in _armyDeadCount)
        {
            if (de.Value > 0)
            {
                deadZeroAll = false;
                break;
            }
        }
        if (deadZeroAll)
        {
            NoDeadLabel.SetActive(true);
        }
        else
        {
            // 创建部队
            var resArmyCount = _armyDeadCount.Count(t => t.Value != 0);
            var armyPos = new Vector2[resArmyCount]; // 图片位置
            var sortedKeys = new List<int>();
            foreach (var key in _armyDeadCount)
            {
                if (key.Value > 0)
                {
                    sortedKeys.Add(key.Key);
                }
            }
            var margin = 100.0f;
            if (resArmyCount % 2 == 0)
            {
                for (var i = 0; i < resArmyCount; i++)
                {
                    armyPos[i] = new Vector2(-(resArmyCount / 2 - 0.5f - i) * margin, -120);
                }
            }
            else
            {
                for (var i = 0; i < resArmyCount; i++)
                {
                    armyPos[i] = new Vector2(-(resArmyCount / 2 - i) * margin, -120);
                }
            }
            // Troop icons start hidden; Update reveals them together on failure, or one by one
            // after the rewards on success.
            _armyImgs = new Image[sortedKeys.Count];
            for (var i = 0; i < sortedKeys.Count; i++)
            {
                var img = CreateTroopImage(sortedKeys[i], armyPos[i], _armyDeadCount[sortedKeys[i]]);
                _armyImgs[i] = img;
            }
            // 隐藏图片
            for (var i = 0; i < _armyImgs.Length; i++)
            {
                _armyImgs[i].gameObject.SetActive(false);
            }
        }
        // The upload and the button reveal run on their own timers, independent of the icon
        // animation.
        if (!_isUpdatedData)
        {
            _isUpdatedData = true;
            StartCoroutine(UpdateData());
            StartCoroutine(ShowBtnReturn());
        }
    }

    /// <summary>
    /// Waits 0.1 s before pushing the user data to the server.
    /// </summary>
    private IEnumerator UpdateData()
    {
        yield return new WaitForSeconds(0.1f);
        GlobalContext.Current.UploadDataImmediately();
        Debug.Log("战斗结束：上传用户数据");
    }
    private IEnumerator ShowBtnReturn()
    {
        yield return new WaitForSeconds(0.2f);
        Btn_Return.gameObject.SetActive(true);
    }

    /// <summary>
    /// Runs the reveal as a per-frame state machine: first the reward icons, then the troop icons,
    /// both stepping through _currentImgIndex.
    /// </summary>
    private void Update()
    {
        if ((_imgs != null) && (!_isShowArmyImg)) // 展示碎片图片
        {
            // No reward icons: go straight to the troop phase.
            if (_imgs.Length == 0)
            {
                _isShowArmyImg = true;
            }
            else if (_imgs[_currentImgIndex].transform.localScale.x > 1)
            {
                // While the current icon is above scale 1 it shrinks by 0.05 per frame, with its
                // sound played on the first such frame.
                PlayAudio();
                _imgs[_currentImgIndex].transform.localScale -= _deltaScale;
            }
            else
            {
                // 缩放一个则展示一个
                if (_currentImgIndex < _imgs.Length - 1)
                {
                    // The current icon has reached scale 1, so the next one is activated and
                    // starts shrinking on the following frame.
                    _currentImgIndex++;
                    _imgs[_currentImgIndex].gameObject.SetActive(true);
                }
                else
                {
                    // Reward phase done: reset the shared index and sound counter for the troop
                    // phase, and show the first reward icon, which was not active until now.
                    _currentImgIndex = 0;
                    _audioIndex = 0;
                    _isShowArmyImg = true;
                    if (_imgs != null && _imgs.Length > 0)
                    {
                        _imgs[0].gameObject.SetActive(true);
                    }
                }
            }
        }
        // _armyImgs is null when no troop was lost, so no troop animation runs.
        if (_armyImgs != null) // 展示部队图片
        {
            // 战斗失败 => 直接展示
            if (Result == ResultType.Failure)
            {
                // On failure all troop icons appear at once and shrink together by 0.1 per frame,
                // judged by the first icon's scale.
                if (!_armyImgs[0].gameObject.activeSelf)
                {
                    foreach (var ai in _armyImgs)
                    {
                        ai.gameObject.SetActive(true);
                    }
                }
                if (_armyImgs[0].transform.localScale.x > 1)
                {
                    foreach (var ai in _armyImgs)
                    {
                        ai.transform.localScale -= _deltaScale * 2;
                    }
                }
                else // 展示完成后 定时更新数据
                {
                    if (!_isUpdatedData)
                    {
                        _isUpdatedData = true;
                        StartCoroutine(UpdateData());
                    }
                }
            }
            else if (_isShowArmyImg) // 战斗成功 => 开始依次展示
            {
                // On success the troops follow the same one-by-one reveal as the rewards, starting
                // only once _isShowArmyImg is set.
                if (_armyImgs[_currentImgIndex].transform.localScale.x > 1)
                {
                    PlayAudio();
                    _armyImgs[_currentImgIndex].transform.localScale -= _deltaScale;
                }
                else
                {
                    // 缩放一个则展示一个
                    if (_currentImgIndex < _armyImgs.Length - 1)
                    {
                        _currentImgIndex++;
                        _armyImgs[_currentImgIndex].gameObject.SetActive(true);
                    }
                    else if (_armyImgs != null && _armyImgs.Length > 0)
                    {
                        // After the last troop icon, the first one is activated; this branch keeps
                        // running every frame once the reveal is done.
                        _armyImgs[0].gameObject.SetActive(true);
                    }
                }
            }
        }
    }

    // 点击返回按钮
    public void OnBtnReturn_Click()
    {
        // NextScene is set before loading the LoadingCloud scene; the target matches the button
        // text chosen in Start.
        if ((Result == ResultType.Success) && (_isResourceIsland))
        {
            LoadingCloud.NextScene = WorldSceneController.LoadSceneCheck("ResourceIslandScene");
            Application.LoadLevelAsync("LoadingCloud");
        }
        else
        {
            LoadingCloud.NextScene = "WorldMap2D";
            Application.LoadLevelAsync("LoadingCloud");
        }
    }

    #region 音频播放

    /// <summary>
    /// Plays the bonus sound once per icon: it fires only while _audioIndex equals the current
    /// index and then moves ahead by one, so later shrinking frames of the same icon stay silent.
    /// </summary>
    private void PlayAudio()
    {
        if (_audioIndex == _currentImgIndex)
        {
            AudioManager.Current.PlaySound("Audio/AttackScene/ResourceBonusCountShow");
            _audioIndex++;
        }
    }

    #endregion

    #region 图片、文本修饰

    private Image[] CreateImages(GameObject parent, List<Sprite> spritePaths, List<Vector2> positions, Vector3 localScale)
    {
        var imgs = new Image[spritePaths.Count];
        // 空方法，不使用了。
        return imgs;
    }

    /// <summary>
    /// Reuses a pre-placed slot: only x comes from the computed position, y keeps the slot's own
    /// layout value, and the label gets the amount.
    /// </summary>
    private Image CreateResourceImage(int index, Vector2 position, string amount)
    {
        ResourcesList[index].rectTransform.anchoredPosition = new Vector2(position.x, ResourcesList[index].rectTransform.anchoredPosition.y);
        ResourceLabeList[index].text = amount;
        return ResourcesList[index];
    }
    /// <summary>
    /// Maps troop IDs 2000002-2000006 to slots 1-5; any other ID, including 2000001, uses slot 0.
    /// </summary>
    private Image CreateTroopImage(int type, Vector2 position, int amount)
    {
        var tempType = 0;
        switch (type)
        {
            case 2000002:
                tempType = 1;
                break;
            case 2000003:
                tempType = 2;
                break;
            case 2000004:
                tempType = 3;
                break;
            case 2000005:
                tempType = 4;
                break;
            case 2000006:
                tempType = 5;
                break;
        }
        TroopsList[tempType].rectTransform.anchoredPosition = new Vector2(position.x, TroopsList[tempType].rectTransform.anchoredPosition.y);
        TroopsLabeList[tempType].text = amount.ToString();
        return TroopsList[tempType];
    }

    private Text[] CreateLabels(GameObject parent, string[] text, List<Vector2> positions)
    {
        var labels = new Text[text.Length];
        for (var i = 0; i < labels.Length; i++)
        {
            labels[i] = CreateLabel(parent, text[i], positions[i]);
        }
        return labels;
    }

    /// <summary>
    /// Creates a 600 by 30 Text under parent, anchored and pivoted at the parent's centre, with
    /// bottom-centred text of size 20 at the given offset.
    /// </summary>
    private Text CreateLabel(GameObject parent, string text, Vector2 position)
    {
        var newObj = new GameObject();
        newObj.name = "Text";
        newObj.transform.parent = parent.transform;
        var label = newObj.AddComponent<Text>();
        newObj.AddComponent<AutoFont>();
        label.fontSize = 20;
        label.text = text;
        label.alignment = TextAnchor.LowerCenter;
        label.rectTransform.sizeDelta = new Vector2(600, 30);
        label.rectTransform.pivot = new Vector2(0.5f, 0.5f);
        label.rectTransform.anchorMin = label.rectTransform.anchorMax = new Vector2(0.5f, 0.5f);
        label.rectTransform.anchoredPosition = new Vector2(position.x, position.y);
        return label;
    }

    #endregion
}

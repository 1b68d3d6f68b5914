/*
 * Runs the loading screen: once the network client reports a connection, it asks the server for
 * the device's bind status and then either logs in, rebinds an account, or shows login buttons.
 * After login it syncs server time, then loads the home scene and tears down the loading UI. The
 * static NetworkDataAcquisition.Progress is the shared state that paces these steps: 0.1 on
 * connect, 0.15 after bind status, 0.25 after login, 0.35 after time sync, and Update acts at 0.85
 * and at 1. Server callbacks are pushed back to the main thread through Loom.QueueOnMainThread
 * before touching Unity objects. A shared retry counter and a 126-second coroutine send failed or
 * stalled attempts to a timeout dialog whose button reloads this scene.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using BoomBeach;
using GameServer;
using GameServer.DataObjects;
using GameServer.Responses;
using Newtonsoft.Json.Linq;
using UnityEngine;

public class Loading : MonoBehaviour
{

    private const float RotationSpeed = 90f;
    /// <summary>
    /// The gears turn 4.5 degrees every 0.05 seconds, which is 90 degrees per second.
    /// </summary>
    private const float RotationFrameTime = 0.05f;

    public UISprite ProgressBar, BigGear, SmallGear;
    public UILabel Tips;
    public GameObject Panel;
    /// <summary>
    /// Frame counters for the two gears; each step sets an absolute angle of 4.5 degrees times the
    /// counter rather than adding to the current rotation.
    /// </summary>
    private int _bigFrame = 1;
    private int _smallFrame = 1;
    private string[] _tips = null;
    /// <summary>
    /// Gates the tip cycle: OnGUI starts RandomTips only while this is false, and RandomTips clears
    /// it again after about five seconds.
    /// </summary>
    private bool _isTipsShown;
    /// <summary>
    /// Set once Progress reaches 0.85, so the home scene load starts only once and
    /// ConnectionTimeout exits without firing.
    /// </summary>
    private bool _isLoaded;
    /// <summary>
    /// While true, Update does nothing after the Escape check; the retry button on the timeout
    /// dialog clears it.
    /// </summary>
    private bool _timeout;
    /// <summary>
    /// Set in OnDestroy so a Connected event arriving after this object is gone is ignored.
    /// </summary>
    private bool _beDestroyed;
    public UILabel VersionText;
    public UILabel QQText;
    public UILabel WaitTipsText;
    public UILabel DescriptionLb;
    public UILabel CaptionLb;

    public UIButton GuestBtn;
    public UIButton FBBtn;
    public UIButton AEBtn;

    /// <summary>
    /// Retry counter shared by the bind-status, login and time-sync steps. Each success resets it
    /// to 0; on failure a step retries while it is below 2, so the third consecutive failure calls
    /// TimeOutAction.
    /// </summary>
    public int loginTime;

    public GameObject BeAttackObj;


    /// <summary>
    /// Accumulates frame time so the under-attack countdown ticks once per second.
    /// </summary>
    private float waitingTime = 0f;
    public UILabel watingTimeText;
    /// <summary>
    /// Seconds left before the automatic reload while the player is under attack; -1 means no
    /// countdown, and Update only counts while it is above 0.
    /// </summary>
    private int ReLoadingTime = -1;

    private void Awake()
    {
        // Subscribing here, before Start runs, means the bind and login chain begins from
        // BoomBeachNetClient_Connected.
        GlobalContext.Current.Connected += BoomBeachNetClient_Connected;
        GlobalContext.Current.Activate();
    }

    private void OnDestroy()
    {
        _beDestroyed = true;
        if (GlobalContext.DDayNetClient != null)
        {
            GlobalContext.DDayNetClient.Connected -= BoomBeachNetClient_Connected;
        }
    }

    // Use this for initialization
    void Start()
    {
        AndroidManager.Instance.GetLocalCountry();
        LoadTips();
        
        // Started by name so they can later be stopped by name with StopCoroutine.
        StartCoroutine("BigGearRotate");
        StartCoroutine("SmallGearRotate");
       
        StartCoroutine("ConnectionTimeout");

        // Audio preferences are written only when missing, so a player's earlier choice is kept.
        if (!Persistence.ExistKey("IsPlayMusic"))
        {
            Persistence.Save("IsPlayMusic",true);
        }
        if (!Persistence.ExistKey("IsPlaySound"))
        {
            Persistence.Save("IsPlaySound", true);
        }
        AudioManager.Current.PlaySound("Audio/loading_screen", false, false);

        VersionText.text = DDayLocalization.GetString("Version:") + "1.2.4.0";
        QQText.gameObject.SetActive(false);
        WaitTipsText.text = DDayLocalization.GetString("Estimated time left:");
        DescriptionLb.text = DDayLocalization.GetString("You are under attack! Please wait, your base will load automatically.");
        CaptionLb.text = DDayLocalization.GetString("Warning!");

        if(GlobalContext.Current.LocalRankList!=null)
        {
            GlobalContext.Current.LocalRankList = null;
        }

        if (GlobalContext.Current.GlobalRankList != null)
        {
            GlobalContext.Current.GlobalRankList = null;
        }
    }

    // guest Login
    public void OnGuestBtnClick()
    {
        GuestBtn.gameObject.SetActive(false);
        FBBtn.gameObject.SetActive(false);
        AEBtn.gameObject.SetActive(false);
        // LoginJustify records that a login method was chosen; after the reload,
        // GetBindStatusCallBack finds this key and logs in with the device id instead of showing
        // the buttons again.
        Persistence.Save("LoginJustify", 1);
        // Reset so the reloaded scene starts with an empty bar and the 0.85 threshold in Update is
        // not already met.
        NetworkDataAcquisition.Progress =0;
        Application.LoadLevel("Loading");
    }
    public void OnSendEmail()
    {
        AndroidManager.Instance.OnBtnMail();
    }


    // FBLogin
    public void OnFBBtnClick()
    {
        Persistence.Save("LoginJustify", 1);
        GlobalContext.Current.OnFBLogin();
    }

    // ALTEVEL Login
    public void OnAEBtnClick()
    {
        if (AELoginPanel.Instance == null)
        {
            // CreatePanel is expected to make AELoginPanel.Instance available, since the next
            // lines use it without a null check.
            DynamicPanelController.Instance.CreatePanel("AELoginPanel", null);
        }
        AELoginPanel.Instance.ChangeAccount = 0;
        Persistence.Save("LoginJustify", 1);
        AELoginPanel.Instance.Load();
    }

    void Update()
    {
        // Checked before the timeout return, so Escape quits even while the timeout dialog is
        // shown.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            GlobalContext.Current.OnQuit(null, EventArgs.Empty);
            Application.Quit();
        }

        if (_timeout)
        {
            return;
        }

        // At 0.85 the login data is considered ready, so the home scene load begins; _isLoaded
        // makes this a one-time step.
        if (NetworkDataAcquisition.Progress >=0.85f && !_isLoaded)
        {
            _isLoaded = true;
            GlobalContext.Current.OnCheckPurchaseStatus();
            GlobalContext.Current.IsIsland = false;
            GlobalContext.Current.LoadName = string.Empty;

            StartCoroutine(LoadingAction());
        }

        // Under-attack countdown: with ReLoadingTime at 3, three one-second ticks show 2, 1 and 0.
        // On the tick that reaches 0 the dialog hides and the AFK action runs; after that the
        // value stays 0 and this block is skipped.
        if (ReLoadingTime > 0)
        {
            waitingTime += Time.deltaTime;
            if (waitingTime >= 1.0f)
            {
                waitingTime = 0f;
                ReLoadingTime--;
                watingTimeText.text = Formatter.TimeToString(ReLoadingTime);
            }

            if (ReLoadingTime == 0)
            {
                BeAttackObj.SetActive(false);
                GlobalContext.Current.OnButtonAFKClick();
            }
        }

        // Requires both the data (Progress) and the drawn bar to be full, so the bar visibly
        // completes before the UI is torn down.
        if (NetworkDataAcquisition.Progress >= 1 && ProgressBar.fillAmount >= 1)
        {
            StartCoroutine(OnDisableAction());
        }

    }

    private IEnumerator LoadingAction()
    {
        // Raised to 0.9 so the bar keeps advancing while the scene loads.
        NetworkDataAcquisition.Progress = 0.9f;
        LoadingCloud.NextScene = "HomeIslands";
        AsyncOperation async = Application.LoadLevelAsync("HomeIslands");
        // Keeps the loading UI's parent alive across the scene switch so the bar stays visible
        // over HomeIslands; OnDisableAction destroys it later.
        DontDestroyOnLoad(gameObject.transform.parent);
        yield return async;

        // The UI panels are built only after the new scene has finished loading.
        yield return StartCoroutine(LoadCampus());
    }

    private IEnumerator LoadCampus()
    {
        // Waits one frame end in the new scene, then creates each missing panel under CommonRoot
        // and initializes it.
        yield return new WaitForEndOfFrame();
        if (UserInfoPanel.Instance == null)
        {
            DynamicPanelController.Instance.CreatePanel("UserInfo", CommonRoot.Instance.transform);
        }
        UserInfoPanel.Instance.Init();

        if (MainUIPanel.Instance == null)
        {
            DynamicPanelController.Instance.CreatePanel("MainUIPanel", CommonRoot.Instance.transform);
        }
        MainUIPanel.Instance.Load();

        if (BuildingShopPanel.Instance == null)
        {
            DynamicPanelController.Instance.CreatePanel("BuildingShopPanel", CommonRoot.Instance.transform);
        }
        BuildingShopPanel.Instance.Load();
        
        AndroidManager.Instance.GetProductDetails();
    }

    private IEnumerator OnDisableAction()
    {
        // Short pause so the full bar is seen before teardown.
        yield return new WaitForSeconds(0.35f);

        // Stops the name-started coroutines before their targets are destroyed.
        StopCoroutine("BigGearRotate");
        StopCoroutine("SmallGearRotate");
        StopCoroutine("ConnectionTimeout");
        DestroyImmediate(BigGear.gameObject);
        DestroyImmediate(SmallGear.gameObject);
        DestroyImmediate(ProgressBar.transform.parent.gameObject);
        // Nulling the fields makes OnGUI skip the bar and makes the gear coroutines end if they
        // run again.
        ProgressBar = null;
        BigGear = null;
        SmallGear = null;
        DestroyImmediate(Panel);
        Panel = null;
        // Destroys the root that DontDestroyOnLoad kept alive, which also removes this component's
        // GameObject.
        DestroyImmediate(gameObject.transform.parent.gameObject);
        Resources.UnloadUnusedAssets();
        GC.Collect();
        // Marks the login flow as finished for GlobalContext.
        GlobalContext.Current.LoginGame = true;
    }

    void OnGUI()
    {
        if (ProgressBar != null)
        {
            if (NetworkDataAcquisition.Progress < 1)
            {
                // SmoothStep with t = 0.2 closes about 10.4% of the gap per call: from a fill of 0
                // toward Progress 0.5 it gives 0.052. Since OnGUI can run several times per frame,
                // the speed depends on GUI events.
                ProgressBar.fillAmount = Mathf.SmoothStep(ProgressBar.fillAmount, NetworkDataAcquisition.Progress, 0.2f);
            }
            else
            {
                // Once Progress is 1, the bar grows by 0.01 per call and is clamped at 1, which
                // lets the fill condition in Update become true.
                ProgressBar.fillAmount += 0.01f;
                ProgressBar.fillAmount = ProgressBar.fillAmount > 1 ? 1 : ProgressBar.fillAmount;
            }
        }

        // Starts a tip cycle only when tips were loaded and no cycle is pending.
        if (!_isTipsShown && _tips != null && _tips.Length > 0)
        {
            StartCoroutine(RandomTips());
            _isTipsShown = true;
        }
    }

    private IEnumerator BigGearRotate()
    {
        if (BigGear != null)
        {
            // The negative angle turns the big gear the opposite way from the small one.
            BigGear.transform.localRotation = Quaternion.Euler(0, 0, (4.5f * _bigFrame) * -1);
            _bigFrame++;
            yield return new WaitForSeconds(RotationFrameTime);
            // Restarts itself by name after each step, so StopCoroutine by name can end the chain;
            // it also ends when BigGear becomes null.
            StartCoroutine("BigGearRotate");
        }
    }
    
    private IEnumerator SmallGearRotate()
    {
        if (SmallGear != null)
        {
            SmallGear.transform.localRotation = Quaternion.Euler(0, 0, (4.5f * _smallFrame));
            _smallFrame++;
            yield return new WaitForSeconds(RotationFrameTime);
            // Same self-restarting pattern as the big gear, with a positive angle.
            StartCoroutine("SmallGearRotate");
        }
    }

    private void LoadTips()
    {
        try
        {
            // If reading the tips fails, the exception is swallowed and _tips stays null, so OnGUI
            // never starts a tip cycle.
            DDayByteReader reader = new DDayByteReader(Resources.Load<TextAsset>("Data/Tips"));
            _tips = reader.ReadArray();
        }
        catch (Exception)
        {
        }
    }

    private IEnumerator RandomTips()
    {
        if (_tips == null || _tips.Length <= 0)
        {
            yield return 0;
        }
        if (Tips != null)
        {
            // The text is set through the main-thread queue and checked again inside, since Tips
            // may be gone by the time the delegate runs.
            Loom.QueueOnMainThread(delegate
            {
                if (Tips != null)
                {
                    Tips.text = DDayLocalization.GetString(_tips[UnityEngine.Random.Range(0, _tips.Length)]);
                }
            });
            // A tip shows for 4.5 seconds plus 0.5 seconds before the flag resets, so a new random
            // tip appears about every 5 seconds; if Tips is gone, the flag stays set and cycling
            // stops.
            yield return new WaitForSeconds(4.5f);
            if (Tips != null)
            {
                yield return new WaitForSeconds(.5f);
                _isTipsShown = false;
            }
        }
    }

    private IEnumerator ConnectionTimeout()
    {
        // After 126 seconds without _isLoaded, the timeout dialog appears. Branches that wait on
        // the player (login buttons, under-attack dialog) stop this coroutine first.
        yield return new WaitForSeconds(126);
        if (_isLoaded)
        {
            yield break;
        }
        TimeOutAction();
    }

    private void TimeOutAction()
    {
        _timeout = true;
        // Disposes the network client before showing the dialog.
        GlobalContext.DDayNetClient.Dispose();
        GameObject canvas = Resources.Load<GameObject>("Prefabs/New/ConnectionTimeoutCanvas");
        GameObject tempCanvas = (GameObject)Instantiate(canvas);
        UnityEngine.UI.Button button = tempCanvas.transform.FindChild("Frame").FindChild("Button").GetComponent<UnityEngine.UI.Button>();
        // The retry button clears the timeout, resets Progress, sets the landing to Home and
        // reloads this scene, so connection starts over.
        button.onClick.AddListener(delegate()
            {
                _timeout = false;
                NetworkDataAcquisition.Progress = 0;
                Islands.CurrentLanding = LandingType.Home;
                Application.LoadLevel("Loading");
            });
    }

    private void ConnectToServer()
    {
        AEDebugger.Info("connect server");
        GlobalContext.DDayNetClient.Connect();
    }

    private void SendLogin(string deviceId)
    {
        if (GlobalContext.Current.IsTest)
        {
            // In test mode a fixed test id replaces the given device id.
            deviceId = GlobalContext.Current.TestID;
        }
        AEDebugger.Info("send login:" + deviceId);
        string country = string.Empty;
        country = GlobalContext.Current.Country;

        string ip = IpHelper.GetIpAddress();

        // The server's reply is handled by the string overload of Login.
        OnlineActionHelper.Login(deviceId, country, ip, new Action<string>(Login));
    }
    private void GetBindStatus()
    {
        // 非第一次访问，第一次访问Account为null
        string account = string.Empty;
        if (Persistence.ExistKey("Account"))
        {
            account = Persistence.Get<string>("Account");
        }
        // Sends the stored account, or an empty string when none is saved, along with this
        // device's id.
        OnlineActionHelper.GetBindStatus(account, SystemInfo.deviceUniqueIdentifier, new Action<string>(GetBindStatusCallBack));
    }
    private void GetBindStatusCallBack(string content)
    {
        Loom.QueueOnMainThread(() =>
            {


                // Any exception while reading ErrorCode or the Result fields, such as a missing
                // key, is treated the same as a nonzero ErrorCode.
                JObject j = JObject.Parse(content);
                BindState state = new BindState();
                try
                {
                    if (j["ErrorCode"].ToString() == "0")
                    {
                        state.BindAccount = j["Result"]["BindAccount"].ToString();
                        state.BindDeviceId = j["Result"]["BindDeviceId"].ToString();
                    }
                    else
                    {
                        state.Error = "Error";
                    }

                }
                catch
                {
                    state.Error = "Error";
                }
                // Choices are made in this order: a server-bound device id wins; then a
                // server-bound account is compared with the local one; then a local account with
                // no server binding is bound; then LoginJustify logs in by device id; otherwise
                // the login buttons appear.
                if (string.IsNullOrEmpty(state.Error))
                {
                    NetworkDataAcquisition.Progress = 0.15f;
                    if (state.BindAccount == null)
                    {
                        state.BindAccount = string.Empty;
                    }
                    if (state.BindDeviceId == null)
                    {
                        state.BindDeviceId = string.Empty;
                    }

                    state.BindAccount = state.BindAccount.Trim();
                    state.BindDeviceId = state.BindDeviceId.Trim();

                    if (!string.IsNullOrEmpty(state.BindDeviceId))
                    {
                        //绑定设备
                        GlobalContext.Current.UserBindState.BindAccount = Persistence.Get<string>("Account");
                        // Logs in with the device id the server has on record, not this device's
                        // own id.
                        GlobalContext.Current.UserBindState.BindDeviceId = state.BindDeviceId;
                        SendLogin(GlobalContext.Current.UserBindState.BindDeviceId);
                    }
                    else if (!string.IsNullOrEmpty(state.BindAccount))
                    {
                        // 匹配
                        string account = string.Empty;
                        if (Persistence.ExistKey("Account"))
                        {
                            account = Persistence.Get<string>("Account");
                        }
                        if (!string.IsNullOrEmpty(account))
                        {
                            // If the local account differs from the server's, it is bound and
                            // BindCallBack reloads the scene. If they match, login uses this
                            // device's id.
                            if (account != state.BindAccount)
                            {
                                string country = string.Empty;
                                country = GlobalContext.Current.Country;
                                OnlineActionHelper.Bind(account, string.Empty, country, new Action<string>(BindCallBack));
                            }
                            else
                            {
                                GlobalContext.Current.UserBindState.BindAccount = account;
                                GlobalContext.Current.UserBindState.BindDeviceId = SystemInfo.deviceUniqueIdentifier;
                                SendLogin(GlobalContext.Current.UserBindState.BindDeviceId);
                            }
                        }
                        else
                        {
                            // With a server account but none saved locally, only the Facebook and
                            // AE buttons appear, with Facebook moved into the guest button's
                            // place. The timeout is stopped because the screen now waits on the
                            // player.
                            FBBtn.gameObject.SetActive(true);
                            FBBtn.transform.position = GuestBtn.transform.position;
                            AEBtn.gameObject.SetActive(true);
                            ProgressBar.transform.parent.gameObject.SetActive(false);
                            GuestBtn.gameObject.SetActive(false);

                            StopCoroutine("ConnectionTimeout");
                        }
                    }
                    else if (Persistence.ExistKey("Account"))
                    {
                        // 绑定服务器没账户，本地存账户，绑账户
                        string country = string.Empty;
                        country = GlobalContext.Current.Country;
                        string account = Persistence.Get<string>("Account");
                        // The local account has no server binding yet, so it is bound to this
                        // device's id.
                        OnlineActionHelper.Bind(account, SystemInfo.deviceUniqueIdentifier, country, new Action<string>(BindCallBack));
                    }
                    else if (Persistence.ExistKey("LoginJustify"))
                    {
                        GlobalContext.Current.UserBindState.BindDeviceId = SystemInfo.deviceUniqueIdentifier;
                        SendLogin(GlobalContext.Current.UserBindState.BindDeviceId);
                    }
                    else
                    {
                        GuestBtn.gameObject.SetActive(true);
                        FBBtn.gameObject.SetActive(true);
                        AEBtn.gameObject.SetActive(true);
                        ProgressBar.transform.parent.gameObject.SetActive(false);

                        StopCoroutine("ConnectionTimeout");
                    }
                }
                else
                {
                    // Failed bind-status replies retry until loginTime reaches 2, then the timeout
                    // dialog appears.
                    if (loginTime < 2)
                    {
                        GetBindStatus();
                    }
                    else
                    {
                        TimeOutAction();
                    }
                    loginTime += 1;
                }
            });



    }

    private void BindCallBack(string content)
    {
        Loom.QueueOnMainThread(() =>
                 {

                     JObject j = JObject.Parse(content);
                     BindState state = new BindState();
                     try
                     {
                         if (j["ErrorCode"].ToString() == "0")
                         {
                             state.BindAccount = j["Result"]["Account"].ToString();
                             state.BindDeviceId = j["Result"]["DeviceId"].ToString();
                         }
                         else
                         {
                             state.Error = "Error";
                         }

                     }
                     catch
                     {
                         state.Error = "Error";
                     }
                     if (string.IsNullOrEmpty(state.Error))
                     {
                         // On success the returned account is saved and the scene reloads,
                         // starting the chain again from connection with Progress at 0.
                         Persistence.Save("Account", state.BindAccount.Trim());
                         NetworkDataAcquisition.Progress = 0;
                         Application.LoadLevel("Loading");
                     }
                     else
                     {
                         // On error a localized message is shown and there is no retry here;
                         // ConnectionTimeout, if still running, later shows the timeout dialog.
                         GlobalContext.WaringMessager.NewMessage(DDayLocalization.GetString(state.Error), false);
                     }
                 });


    }
    private void Login(string content)
    {
        Loom.QueueOnMainThread(() =>
                {


                    JObject j = JObject.Parse(content);
                    string error = (string)j["ErrorCode"];

                    switch (error)
                    {
                        // Here ErrorMessage carries the remaining wait in seconds as a number. For
                        // example, "45" becomes a PlayerInAttacked response with WaitForCombatEnd
                        // of 45, which starts a 45-second countdown.
                        case "-100007":
                            //正在被攻击
                            string message = (string)j["ErrorMessage"];
                            double waitSeconds = Convert.ToDouble(message, System.Globalization.CultureInfo.InvariantCulture);

                            PlayerData playerData = new PlayerData() { WaitForCombatEnd = (int)waitSeconds };
                            Login(new LoginResponse()
                            {
                                ErrorCode = DDayError.PlayerInAttacked,
                                Player = playerData
                            }, null);
                            break;
                        // Code "32" is forwarded to the typed overload as ForceUpdate.
                        case "32":
                            //版本过低
                            Login(new LoginResponse()
                            {
                                ErrorCode = DDayError.ForceUpdate,
                            }, null);
                            break;
                        case "0":
                            loginTime = 0;
                            string onlineTime = (string)j["OnlineTime"];
                            GlobalContext.Current.TodayOnLineTime = Convert.ToInt32(onlineTime, System.Globalization.CultureInfo.InvariantCulture);
                            GlobalContext.DDayNetClient.ClientStatus = ClientStatus.Login;

                            // If loading has already finished, a late login reply does not restart
                            // the time sync or lower Progress.
                            if (NetworkDataAcquisition.Progress >= 1)
                            {
                                return;
                            }
                            NetworkDataAcquisition.Progress = 0.25f;
                            AEDebugger.Info("登陆成功！,开始对时...");
                            // Login is followed by a time request whose reply goes to GetUtcTime.
                            GlobalContext.DDayNetClient.SendCommand(DDayCommand.Time, string.Empty, new Action<string>(GetUtcTime), false);
                            break;
                        default://需要重新登陆
                            AEDebugger.Info("出错信息,ErrorCode:" + j["ErrorCode"]);
                            // Other codes resend the login with the stored bound device id until
                            // the retry limit is reached.
                            if (loginTime < 2)
                            {
                                SendLogin(GlobalContext.Current.UserBindState.BindDeviceId);
                            }
                            else
                            {
                                TimeOutAction();
                            }
                            loginTime += 1;
                            break;
                    }
                });
    }

    private void GetUtcTime(string content)
    {
        Loom.QueueOnMainThread(() =>
                 {
                     JObject j = JObject.Parse(content);
                     // A failed time reply requests the time again, sharing the same retry limit
                     // as the earlier steps.
                     if ((string)j["ErrorCode"] != "0")
                     {
                         if (loginTime < 2)
                         {
                             GlobalContext.DDayNetClient.SendCommand(DDayCommand.Time, string.Empty, new Action<string>(GetUtcTime), false);
                         }
                         else
                         {
                             TimeOutAction();
                         }
                         loginTime += 1;
                     }
                     else
                     {
                         loginTime = 0;
                         NetworkDataAcquisition.Progress = 0.35f;
                         string n = (string)j["Result"]["Time"];
                         // Parsed with the invariant culture so the decimal separator does not
                         // depend on the device locale.
                         double time = Double.Parse(n, System.Globalization.CultureInfo.InvariantCulture);
                         GlobalContext.ServerTime.SetUtcTimestamp(time);
                         GlobalContext.Current.Step = 1;
                         AEDebugger.Info("对时成功！时间:" + time + ",开始取数据...");
                     }
                 });
    }

    /// <summary>
    /// Handles the response from the server to the login attempt.
    /// </summary>
    /// <param name="x">The response from the server to the login attempt</param>
    /// <param name="e">Any error during the procedure</param>
    private void Login(LoginResponse x, Exception e)
    {
        Loom.QueueOnMainThread(() =>
                {
                    if (e == null)
                    {
                        switch (x.ErrorCode)
                        {
                            case DDayError.PlayerInAttacked:
                                AEDebugger.Info("正在被攻击！");

                                // Shows the under-attack dialog with the wait in seconds from the
                                // response.
                                ShowAttackedDialog(x.Player.WaitForCombatEnd);
                                break;
                            case DDayError.PlayerKeepOnline:
                                AEDebugger.Info("用户在线，重新登陆！");
                                Invoke("sendLogin", 3);
                                break;
                            case DDayError.Unknown:
                                AEDebugger.Info("登陆 - 未知错误！");
                                break;
                            case DDayError.None:
                                // A late success reply after loading finished is ignored.
                                if (NetworkDataAcquisition.Progress >= 1)
                                {
                                    return;
                                }
                                AEDebugger.Info("登陆成功！,下载用户数据。");
                                GlobalContext.Current.TodayOnLineTime = x.Player.OnlineTime;
                                GlobalContext.Current.Step = 1;
                                break;
                            case DDayError.ForceUpdate:
                                AEDebugger.Info("需要更新游戏");
                                GlobalContext.Current.UpdateGame();
                                break;
                        }
                    }
                    else
                    {
                        AEDebugger.Info("登陆错误：" + e.Message);
                    }
                });
    }

    private void ShowAttackedDialog(int waitForCombatEnd)
    {
        if (GetInstanceID() == 0)
            return;
        // The countdown, not the connection timeout, now governs the wait; setting ReLoadingTime
        // above 0 makes Update start counting.
        StopCoroutine("ConnectionTimeout");
        BeAttackObj.SetActive(true);
        ReLoadingTime = waitForCombatEnd;
    }
    /// <summary>
    /// Fires when the client has connected to the server. 
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="error"></param>
    private void BoomBeachNetClient_Connected(object sender, Exception error)
    {
        // Events arriving after OnDestroy are dropped before anything is queued.
        if (GetInstanceID() == 0 || _beDestroyed)
        {
            return;
        }
        AEDebugger.Info("Connected");
        Loom.QueueOnMainThread(() =>
                {
                    if (error == null)
                    {
                        // A successful connect resets the retry counter and starts the bind-status
                        // step at Progress 0.1.
                        loginTime = 0;
                        NetworkDataAcquisition.Progress = 0.1f;
                        GetBindStatus();
                    }
                    else
                    {
                        // A connection error is only logged; the ConnectionTimeout coroutine
                        // handles the stalled screen.
                        AEDebugger.Info("连接出错:" + error.Message);
                    }
                });
    }

    /// <summary>
    /// Fires when the time is synchronized.
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void ServerTime_Synchronized(object sender, NetworkTimeEventArgs e)
    {
        if (GetInstanceID() == 0 || _beDestroyed)
        {
            return;
        }
    }
}

/*
 * Displays one leaderboard row for a player and lets the viewer visit that player's base. Load
 * copies rank, level, name and medal into labels, stripes the row by the rank argument and hides
 * the visit button on the viewer's own row. OnVisit fires the caller's callback and fetches the
 * other player's data. On success it switches global state into visiting mode and loads the next
 * scene through the loading scene. On failure it calls the failed callback.
 */
using System;
using UnityEngine;

public class RankCard : MonoBehaviour {

    public UILabel Rank;
    public UILabel Level;
    public UILabel NameLabel;
    public UILabel Medal;
    public UILabel BtnVisitLabel;
    public GameObject BtnVisit;
    public GameObject Bg;

    private GameServer.DataObjects.PlayerData data;
    private Action callback;
    private Action failedCallback;
    /// <summary>
    /// Blocks repeated visit clicks. Nothing in this class sets it back to true.
    /// </summary>
    public bool IsCanVisit = true;

    public void Load(GameServer.DataObjects.PlayerData _data, int rank, Action _callback, Action _failedCallback) {
        data = _data;
        callback = _callback;
        failedCallback = _failedCallback;

        Rank.text = data.Rank.ToString();
        Level.text = "LV." + data.Level.ToString();
        NameLabel.text = data.Name;
        Medal.text = data.Medal.ToString();

        // The rank parameter, not data.Rank, picks the stripe, so even positions show the
        // background.
        if (rank % 2 == 0) {
            Bg.SetActive(true);
        } else {
            Bg.SetActive(false);
        }

        // The viewer's own row gets no visit button.
        if (data.Id == NetworkDataAcquisition.LogonUserJson.Id) {
            BtnVisit.SetActive(false);
        } else {
            BtnVisitLabel.text = DDayLocalization.GetString("Visit");
            BtnVisit.SetActive(true);
        }
    }

    /// <summary>
    /// 访问的按钮
    /// </summary>
    public void OnVisit() {

        if (!IsCanVisit) return;

        IsCanVisit = false;

        // The callback fires before the request is sent, whether or not the request succeeds.
        if (callback != null) {
            callback();
        }

        AEDebugger.Info("访问玩家:" + data.Id);
        NetworkDataAcquisition.GetOtherUserInfo(data.Id, result => {
            if (result) {
                GlobalContext.Current.IsIsland = true;
                GlobalContext.Current.LoadName = "Scout";
                AttackScene.IsVisitOtherUser = true;
                Islands.CurrentLanding = LandingType.Detect;

                // NextScene is set before LoadingCloud starts loading asynchronously.
                LoadingCloud.NextScene = "newplayerbase";
                Application.LoadLevelAsync("LoadingCloud");
            } else {
                if (failedCallback != null) {
                    failedCallback();
                }
            }
        });
    }
}

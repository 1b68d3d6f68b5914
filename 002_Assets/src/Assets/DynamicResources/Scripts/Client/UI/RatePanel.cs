/*
 * A rating prompt that blocks island gestures while it is open: Start disables them. RateGame and
 * OnCancelClick both re-enable gestures and hide the DisablePanel. RateGame also records the
 * rating in PlayerPrefs and opens an external page, while OnCancelClick destroys the prompt.
 */
using UnityEngine;

/// <summary>
/// 游戏评価面板
/// </summary>
public class RatePanel : MonoBehaviour
{
    public static RatePanel Instance;

    void Awake()
    {
        Instance = this;
    }

    void Start()
    {
        Islands.IslandsGestureDisabled = true;
    }

    /// <summary>
    /// 评価游戏
    /// </summary>
    public void RateGame()
    {
        PlayerPrefs.SetInt("Rate", 1);
        PlayerPrefs.Save();
        Islands.IslandsGestureDisabled = false;
        Application.OpenURL("https://play.google.com/store/apps/details?id=com.drasavex.Strategy.DDay");
        SetDisPanel(false);
    }

    /// <summary>
    /// 取消评価
    /// </summary>
    public void OnCancelClick()
    {
        SetDisPanel(false);
        gameObject.SetActive(false);
        GameObject.Destroy(gameObject);
        Instance = null;
        Islands.IslandsGestureDisabled = false;
    }

    /// <summary>
    /// Showing creates the DisablePanel on first use; hiding does nothing when no DisablePanel
    /// exists.
    /// </summary>
    public void SetDisPanel(bool isActive)
    {
        if (isActive)
        {
            if (DisablePanel.Instance == null)
            {
                DynamicPanelController.Instance.CreatePanel("DisablePanel", CommonRoot.Instance.transform);
            }
            DisablePanel.Instance.Show();
        }
        else
        {
            if (DisablePanel.Instance != null)
            {
                DisablePanel.Instance.Hide();
            }
        }
    }
}

using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 给代码创建的 Text 设置游戏字体
/// </summary>
public class AutoFont : MonoBehaviour
{
    void Awake()
    {
        GetComponent<Text>().font = Resources.Load<Font>(Constants.FontPath + "ARIBLK");
    }
}

public class UnityConfig
{
    /// <summary>
    /// 游戏版本号
    /// </summary>
    public const string GameVersion = "1.2.4.0";

    /// <summary>
    /// 邮箱地址
    /// </summary>
    public const string EmailToUs = "support@studio.example";

    public static int[] WorkerPrice = new int[] { 800, 2500 };

    /// <summary>
    /// 最大工人数
    /// </summary>
    public const int MaxWorkers = 3;

    /// <summary>
    /// 网格宽度
    /// </summary>
    public const int GridWidth = 40;

    /// <summary>
    /// 网格高度
    /// </summary>
    public const int GridHight = 40;

    // 摘要:
    //     是否控制建筑物.
    public static bool ControlObject = false;

    // 摘要:
    //     是否通过弹出页面实现.
    public static bool PopUpScene = false;
}

/// <summary>
/// 屏幕提示（Prefabs/New/WarningCanvas），由 Messager 排队显示
/// </summary>
public class WarningMessage : Messager
{
    public void NewMessage(string message, bool localize = true)
    {
        Show(localize ? DDayLocalization.GetString(message) : message);
    }
}

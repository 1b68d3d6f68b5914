/// <summary>
/// 输入模式，见 InputManager.SetMode
/// </summary>
public enum InputMode
{
    WorldMap
}

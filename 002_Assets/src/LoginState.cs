/// <summary>
/// AELoginHelper 的结果：Error 为空表示成功
/// </summary>
public class LoginState
{
    public string Email { get; set; }

    public string Error { get; set; }
}

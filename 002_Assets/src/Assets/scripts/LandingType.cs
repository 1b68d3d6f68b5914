/// <summary>
/// 登陆类型：当前场景的模式（主岛、世界地图、进攻、侦察、参观、资源岛、复仇、回放）
/// </summary>
public enum LandingType
{
    Home,
    WorldMap,
    Attack,
    Detect,
    VisitPlayer,
    Resource,
    /// <summary>
    /// Set by the revenge flow before the attacked player's base scene loads.
    /// </summary>
    Revenge,
    Replay
}

/// <summary>
/// Six game modes, from viewing and control to attacks and replays.
/// </summary>
public enum GameState
{
    View,
    Control,
    Attack,
    ViewAsBelong,
    AttackReplay,
    AttackView
}

// Scaffold: declarations of the missing types of area (h), to be replaced by real files.
public class AudioManager : UnityEngine.MonoBehaviour { }
public enum GameState { Attack, AttackReplay, AttackView, Control, View, ViewAsBelong }
public class TrackData { }
public class WarningMessage : UnityEngine.MonoBehaviour { }
public class MoveData { }
public class AutoFont : UnityEngine.MonoBehaviour { }

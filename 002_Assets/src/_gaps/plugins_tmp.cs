// Scaffold only: plug-in type names until the stand-ins land.
using UnityEngine;
using System.Collections.Generic;
public class UIWidget : MonoBehaviour { }
public class UILabel : UIWidget { }
public class UISprite : UIWidget { }
public class UI2DSprite : UIWidget { }
public class UIButton : MonoBehaviour { }
public class UIInput : MonoBehaviour { }
public class UIProgressBar : MonoBehaviour { }
public class UIGrid : MonoBehaviour { }
public class UITable : MonoBehaviour { }
public class UIScrollView : MonoBehaviour { }
public class UIDragScrollView : MonoBehaviour { }
public class UICamera : MonoBehaviour { public class MouseOrTouch { } }
public class UITweener : MonoBehaviour { }
public class TweenPosition : UITweener { }
public class TweenColor : UITweener { }
public class EventDelegate { }
public class iTween : MonoBehaviour { public enum EaseType { linear } public enum LoopType { pingPong } }
public class Loom : MonoBehaviour { }
public class FingerGestures { }
public class NcSpriteAnimation : MonoBehaviour { }
public class NcParticleSystem : MonoBehaviour { }

// Scaffold: declarations of the missing types of area (c), to be replaced by real files.
public class Islands : UnityEngine.MonoBehaviour { }
public class InteractController : UnityEngine.MonoBehaviour { }
public enum ConfirmAction { AllReinforce, AllReinforceComplete, Build, BuyWorker, CancelBuild, CancelReinforce, CancelUpgrade, CancleTechnology, FindNewOtherPlayer, FindOtherPlayerByDiamond, FinishBuildNow, FinishReinforceNow, FinishTechnologyNow, FinishUpgradeNow, GoldLack, InstantUpgrade, LongTimeNoOperation, Reinforce, RemoveNaturalProducts, UnlockZone, Upgrade }
public enum BuildBoardType { Headquarters, Max, Mine, Resource1, Resource2, Resource3, Unlock }
public class ButtonToggle : UnityEngine.MonoBehaviour { }
public enum BugUpgradeStatus { Fix, HandedUp, Pinned, Upgrade }
public class FixScrollViewAnchor : UnityEngine.MonoBehaviour { }
public class ResourcesManager : UnityEngine.MonoBehaviour { }
public class BezierMove : UnityEngine.MonoBehaviour { }
public class PopupButtonList : UnityEngine.MonoBehaviour { }
public class UnLockCard : UnityEngine.MonoBehaviour { }

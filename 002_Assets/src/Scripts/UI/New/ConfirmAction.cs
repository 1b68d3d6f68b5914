/// <summary>
/// What ConfirmCanvasController asks the player to confirm.
/// </summary>
public enum ConfirmAction
{
    /// <summary>
    /// Values follow declaration order, from 0 (Build) to 20 (LongTimeNoOperation), so inserting a
    /// member renumbers every later one.
    /// </summary>
    Build,
    CancelBuild,
    FinishBuildNow,
    Upgrade,
    CancelUpgrade,
    FinishUpgradeNow,
    InstantUpgrade,
    RemoveNaturalProducts,
    Reinforce,
    CancelReinforce,
    FinishReinforceNow,
    AllReinforce,
    AllReinforceComplete,
    FinishTechnologyNow,
    CancleTechnology,
    BuyWorker,
    GoldLack,
    UnlockZone,
    FindNewOtherPlayer,
    FindOtherPlayerByDiamond,
    LongTimeNoOperation
}

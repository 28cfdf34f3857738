// Why a bundle purchase was refused.
public enum ShopPurchaseFailureType
{
    ItemExpired,
    OverPurchaseLimit,
    EventTriggeredOverDue,
    EventTriggeredConditionNotFulfilled,
    NotEnoughPremiumCurrency,
}

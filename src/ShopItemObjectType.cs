// The buttons of the shop's main list.
public enum ShopItemObjectType
{
    ShopButtonIAP,
    ShopButtonBundle,
    ShopButtonEnergy,
    ShopButtonHeroPower,
    ShopButtonIncreaseUnitInventoryCapacity,
    ShopButtonIncreaseFriendCapacity,
}

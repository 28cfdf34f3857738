// Where a hero power list is shown; NONE is a purchase from outside either list.
public enum HeroPowerScrollPanelLocation
{
    NONE,
    SHOP,
    BATTLE,
}

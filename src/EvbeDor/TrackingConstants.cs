// The analytics vocabulary: where things change, and which resources are earned and spent on what.
namespace EvbeDor.Analytics
{
    /// <summary>
    /// Each nested enum's members carry no explicit numbers, so they take their places in order
    /// from 0 (AREA.UNITS is 0, AREA.GACHA 1), and a member inserted mid-list shifts the numbers of
    /// those after it.
    /// </summary>
    public static class TrackingConstants
    {
        public enum AREA
        {
            UNITS,
            GACHA
        }

        public enum ITEM_TYPE
        {
            CONSUMABLE
        }

        public enum RESOURCE_TYPE
        {
            GOLD,
            PREMIUM_CURRENCY,
            SOCIAL_POINTS
        }

        public enum EARN_EVENT
        {
            MISSION_LOG,
            PURCHASE_PRISMS,
            UNIT_SALE
        }

        /// <summary>
        /// Members are in alphabetical order, as in EARN_EVENT; adding at the end keeps the
        /// existing numbers.
        /// </summary>
        public enum SPEND_EVENT
        {
            BUNDLE,
            ENHANCE_UNIT,
            EVOLVE_UNIT,
            EXTEND_FRIEND_LIST,
            EXTEND_UNIT_INVENTORY,
            HERO_POWER_UP_PURCHASE,
            PREMIUM_GACHA,
            RESTORE_STAMINA,
            RETRY_BATTLE,
            SOCIAL_GACHA
        }
    }
}

// The framework's own tracking: each event goes with its values to the analytics file (AnalyticsFileManager).
using System.Collections.Generic;

namespace EvbeDor.Analytics
{
    /// <summary>
    /// Enum values are written by name; ids and amounts as numbers.
    /// </summary>
    public static class EvbeDorTracking
    {
        // Screen views of this run, by location.
        private static Dictionary<string, int> s_viewCounts = new Dictionary<string, int>();

        public static void TrackLogin()
        {
            Track("login");
        }

        public static void TrackTutorial(int node, int step)
        {
            Track("tutorial", "node", node, "step", step);
        }

        public static void TrackPlayerLevel(int previousLevel, int currentLevel, int expGained)
        {
            Track("player_level", "previous_level", previousLevel, "level", currentLevel, "exp_gained", expGained);
        }

        /// <summary>
        /// Views are counted per location for this run only, in the static dictionary. TryGetValue
        /// leaves count at 0 for a new location, so its first view is sent as 1 and its next as 2.
        /// location must not be null, since Dictionary rejects a null key.
        /// </summary>
        public static void TrackViewCount(string location)
        {
            int count;
            s_viewCounts.TryGetValue(location, out count);
            s_viewCounts[location] = ++count;
            Track("view", "location", location, "count", count);
        }

        public static void TrackPayment(string productId, int amount, string locale, string currency, float price)
        {
            Track("payment", "product_id", productId, "amount", amount, "locale", locale, "currency", currency, "price", price);
        }

        public static void TrackResourceSpending(TrackingConstants.SPEND_EVENT spendEvent, TrackingConstants.RESOURCE_TYPE resourceType, int spent)
        {
            Track("resource_spending", "spend_event", spendEvent.ToString(), "resource", resourceType.ToString(), "amount", spent);
        }

        public static void TrackUnits(int unitId, int unitUid, TrackingConstants.AREA area, int amountChanged)
        {
            Track("units", "unit_id", unitId, "unit_uid", unitUid, "area", area.ToString(), "amount", amountChanged);
        }

        public static void TrackItems(int itemId, int itemUid, TrackingConstants.ITEM_TYPE type, TrackingConstants.AREA area, int amountChanged)
        {
            Track("items", "item_id", itemId, "item_uid", itemUid, "item_type", type.ToString(), "area", area.ToString(), "amount", amountChanged);
        }

        public static void TrackMissionEnter(int missionId, int allyLeaderId, int unit1, int unit2, int unit3, int unit4, int unit5)
        {
            // The five unit ids go into a single "units" array, kept in the order they were
            // passed.
            Track("mission_enter", "mission_id", missionId, "ally_leader_id", allyLeaderId, "units", new int[] { unit1, unit2, unit3, unit4, unit5 });
        }

        public static void TrackMissionExit(int missionId, bool success, int gold)
        {
            // success is passed on as a bool, not turned into a number or a name.
            Track("mission_exit", "mission_id", missionId, "success", success, "gold", gold);
        }

        public static void TrackUnitEvolution(int unitId, int resultUnitId, List<int> materials)
        {
            Track("unit_evolution", "unit_id", unitId, "result_unit_id", resultUnitId, "materials", materials);
        }

        public static void TrackUnitFusion(int unitId, int exp, List<int> materials)
        {
            Track("unit_fusion", "unit_id", unitId, "exp", exp, "materials", materials);
        }

        // keysAndValues: name, value, name, value...
        private static void Track(string eventName, params object[] keysAndValues)
        {
            Dictionary<string, object> values = new Dictionary<string, object>();
            // Pairs are read as even index for the name and odd index for the value. The i + 1 <
            // Length test drops a trailing name that has no value: with 5 items, pairs start at 0
            // and 2, and item 4 is ignored. With no items, as in TrackLogin, an empty dictionary
            // is written.
            for (int i = 0; i + 1 < keysAndValues.Length; i += 2)
            {
                // A repeated name keeps its last value. Every name must be a string, or the cast
                // throws InvalidCastException.
                values[(string)keysAndValues[i]] = keysAndValues[i + 1];
            }
            // Every Track* method ends here, so each event goes to the analytics file as its name
            // plus one dictionary of values.
            AnalyticsFileManager.Write(eventName, values);
        }
    }
}

/*
 * Turns game events into analytics records, sending many of them both to EvbeDorTracking and to
 * the shared DMOAnalytics logger. Most game events become a dictionary with some of the keys
 * action, type, message, level and context, passed to LogGameAction. Player-centred events such as
 * login, page views, navigation, payments and currency changes go to LogAnalyticsEventWithContext
 * under a named event. Most of these are sent only when EvbeDorUtilities.getPlayerKey() returns a
 * non-empty key. The only state written here is ftueTracker, which the three first-time step
 * methods overwrite with the step they log.
 */
using UnityEngine;
using System.Collections.Generic;
using EvbeDor.Analytics;
using Cytera.DMOAnalytics;
using EvbeDor;

public static class AnalyticsManager
{
    /// <summary>
    /// Holds the step number most recently passed to any of the three trackFirstTimeUser methods,
    /// whatever its context; it starts at 0 and is only ever overwritten, never reset here.
    /// </summary>
    public static int ftueTracker = 0;
    public static bool firstSwapTracked = false;
    // Native tracking
    public static void trackLogin()
    {
        // The native login call runs every time, even when no player key exists yet; only the DMO
        // player_info event below waits for the key.
        EvbeDorTracking.TrackLogin();
        if (!string.IsNullOrEmpty(EvbeDorUtilities.getPlayerKey()))
        {

            // Soft and hard currencies are nested as their own string-to-string dictionaries, so
            // every balance is sent as text, not as a number.
            Dictionary<string, string> QASoftCurrencyTypes = new Dictionary<string, string> ();
            QASoftCurrencyTypes.Add ("ally_points", GameUtility.GetGamePlayer().social_currency.ToString());
            QASoftCurrencyTypes.Add ("gold", GameUtility.GetGamePlayer().resources ["resource1"].ToString());

            Dictionary<string, string> QAHardCurrencyTypes = new Dictionary<string, string> ();  
            QAHardCurrencyTypes.Add ("prisms", GameUtility.GetGamePlayer().premium_currency.ToString());  

            Dictionary<string, object> playerInfo = new Dictionary<string, object> ();  
            playerInfo.Add("player_id", EvbeDorUtilities.getPlayerKey());
            // The Facebook user fields are added only while logged in, so player_info carries
            // either two extra keys or none; each key is added once, since Dictionary.Add throws
            // on a duplicate key.
            if(FB.IsLoggedIn){
               playerInfo.Add("user_id", FB.UserId);
               playerInfo.Add("user_id_domain", "Facebook");  
            }
            // "level" is the NodeId of the latest completed level, while "score" carries the
            // player's own level.
            playerInfo.Add("level",Service.Get<QuestService>().GetLatestCompleteLevel().NodeId);
            playerInfo.Add("score",GameUtility.GetGamePlayer().level);
            playerInfo.Add("soft_currency",QASoftCurrencyTypes);
            playerInfo.Add("hard_currency",QAHardCurrencyTypes);

            DMOAnalytics.SharedAnalytics.LogAnalyticsEventWithContext ("player_info", playerInfo);
        }
    }

    /// <summary>
    /// Forwards every tutorial step to native tracking, then maps selected node and step pairs to
    /// numbered first-time steps; pairs not listed, and nodes outside 0 to 9, reach native tracking
    /// only.
    /// </summary>
    public static void trackTutorial(int node, int step)
    {
        EvbeDorTracking.TrackTutorial(node, step);

        // Nodes 0 to 5 map to the quest context, 6 to 8 to the team context and 9 to the lucky_cat
        // context; for example node 4, step 3 logs quest step 46 with type
        // "46_activate_bot_skill_done".
        switch(node){
        case 0:
            switch(step){
            case 2:
                trackFirstTimeUserQuestExperience(5,"first_move_succeed");         
                break;
            case 4:
                trackFirstTimeUserQuestExperience(6,"second_move_succeed");                 
                break;
            case 5:
                trackFirstTimeUserQuestExperience(7,"health_bar_tutorial_done");          
                break;
            case 6:
                trackFirstTimeUserQuestExperience(8,"turn_counter_tutorial_1");                  
                break;
            case 7:
                trackFirstTimeUserQuestExperience(9,"turn_counter_tutorial_2");                  
                break;
            case 8:
                trackFirstTimeUserQuestExperience(10,"third_move_succeed");             
                break;
            case 9:
                trackFirstTimeUserQuestExperience(11,"heart_tutorial_move_done");                  
                break;
            }
            break;
        case 1:
            switch(step){
            case 0:
                trackFirstTimeUserQuestExperience(19,"level_1_start_wave_1");           
                break;
            case 1:
                trackFirstTimeUserQuestExperience(20,"match_4_tutorial_done");                
                break;
            }
            break;
        case 2:
            switch(step){
            case 1:
                trackFirstTimeUserQuestExperience(28,"match_shape_tutorial_done");              
                break;
            }
            break;
        case 3:
            switch(step){
            case 1:
                trackFirstTimeUserQuestExperience(36,"match_5_tutorial_done");                 
                break;
            }
            break;
        case 4:
            switch(step){
            case 1:
                trackFirstTimeUserQuestExperience(44,"combine_specials_tutorial_done"); 
                break;
            case 3:
                trackFirstTimeUserQuestExperience(46,"activate_bot_skill_done");          
                break;
            case 4:
                trackFirstTimeUserQuestExperience(47,"use_skill_confirm_use");            
                break;
            }
            break;
        case 5:
            switch(step){
            case 2:
                trackFirstTimeUserQuestExperience(54,"use_hero_powerup");              
                break;
            }
            break;
        case 6:
            switch(step){
            case 1:
                // The team sequence numbers restart low here (4, 5, then 8 to 15), separate from
                // the quest numbering above, but they still overwrite the same ftueTracker.
                trackFirstTimeUserTeamExperience(4,"free_slot_tapped");              
                break;
            case 2:
                trackFirstTimeUserTeamExperience(5,"pipebot_added_to_team");                
                break;
            }
            break;
        case 7:
            switch(step){
            case 0:
                trackFirstTimeUserTeamExperience(8,"confirmed_newbot_received");                
                break;
            case 1:
                trackFirstTimeUserTeamExperience(9,"pipebot_selected");           
                break;
            case 2:
                trackFirstTimeUserTeamExperience(10,"fuse_bot_selected");           
                break;
            case 3:
                trackFirstTimeUserTeamExperience(11,"level_up_pressed");            
                break;
            }
            break;
        case 8:
            switch(step){
            case 1:
                trackFirstTimeUserTeamExperience(13,"pipe_selected");            
                break;
            case 2:
                trackFirstTimeUserTeamExperience(15,"evolve_activated");             
                break;
            }
            break;
        case 9:
            switch(step){
            case 0:
                // Gacha steps are numbered 1, 2 and 6; nothing in this switch sends steps 3 to 5.
                trackFirstTimeUserGachaExperience(1,"enter_lucky_cat_tab");            
                break;
            case 1:
                trackFirstTimeUserGachaExperience(2,"prism_selected");             
                break;
            case 3:
                trackFirstTimeUserGachaExperience(6,"returned_to_map");             
                break;
            }
            break;
        default:
            break;
        }
    }

    // Team-track steps that callers name instead of numbering.
    public static class SCREEN
    {
        public const int TUTORIAL = 16;
    }

    /// <summary>
    /// The three first-time methods differ only in the context value: "team" here, "lucky_cat" and
    /// "ftue" in the next two.
    /// </summary>
    public static void trackFirstTimeUserTeamExperience(int step, string step_name)
    {
        ftueTracker = step;
        Dictionary<string, System.Object> GameAction = new Dictionary<string, System.Object>();
        GameAction.Add("action", "ftue");
        // Number and name are joined with an underscore, e.g. step 9 and "pipebot_selected" give
        // "9_pipebot_selected".
        GameAction.Add("type", step+"_"+step_name);
        GameAction.Add("context", "team");

        DMOAnalytics.SharedAnalytics.LogGameAction (GameAction);
    }
    public static void trackFirstTimeUserGachaExperience(int step, string step_name)
    {
        ftueTracker = step;
        Dictionary<string, System.Object> GameAction = new Dictionary<string, System.Object>();
        GameAction.Add("action", "ftue");
        GameAction.Add("type", step+"_"+step_name);
        GameAction.Add("context", "lucky_cat");

        DMOAnalytics.SharedAnalytics.LogGameAction (GameAction);
    }
    public static void trackFirstTimeUserQuestExperience(int step, string step_name)
    {
        ftueTracker = step;
        Dictionary<string, System.Object> GameAction = new Dictionary<string, System.Object>();
        GameAction.Add("action", "ftue");
        GameAction.Add("type", step+"_"+step_name);
        GameAction.Add("context", "ftue");

        DMOAnalytics.SharedAnalytics.LogGameAction (GameAction);
    }

    /// <summary>
    /// Here "type" carries the new level and "context" the leader ID as text.
    /// </summary>
    public static void trackPlayerLevelUp(bool isQuest, MLevelStats mission, uint leaderID, int level)
    {
        Dictionary<string, System.Object> GameAction = new Dictionary<string, System.Object>();
        GameAction.Add("action", "level_up");
        GameAction.Add("type", level);
        // The same choice recurs in every mission method: a quest reports mission.ID, anything
        // else reports mission.NodeId, both cast to int; a null mission throws here.
        GameAction.Add("level", (int)(isQuest ? mission.ID : mission.NodeId));
        GameAction.Add("context", leaderID.ToString());

        DMOAnalytics.SharedAnalytics.LogGameAction (GameAction);
    }

    /// <summary>
    /// Sent only to native tracking; no DMO event is built for level changes.
    /// </summary>
    public static void trackPlayerLevel(int previousLevel, int currentLevel, int expGained)
    {
        EvbeDorTracking.TrackPlayerLevel(previousLevel, currentLevel, expGained);
    }

    /// <summary>
    /// The native view count is always recorded; the DMO page_view event needs a non-empty player
    /// key.
    /// </summary>
    public static void trackViewCount(string location)
    {
        EvbeDorTracking.TrackViewCount(location);
        if (!string.IsNullOrEmpty(EvbeDorUtilities.getPlayerKey()))
        {
            Dictionary<string, object> pageView = new Dictionary<string, object> ();
            pageView.Add ("player_id", EvbeDorUtilities.getPlayerKey());
            pageView.Add ("location", location);
            DMOAnalytics.SharedAnalytics.LogAnalyticsEventWithContext ("page_view", pageView);
        }
    }

    // DMO tracking
    public static void trackAge(int age)
    {
        // An age equal to AGE_GATE passes; only ages strictly below it log "no_pass", and the age
        // itself goes in "type".
        bool passed = true;
        if(age < BH6Constants.AGE_GATE)
            passed = false;

        Dictionary<string, System.Object> GameAction = new Dictionary<string, System.Object>();
        GameAction.Add("action", passed ? "pass" : "no_pass");
        GameAction.Add("type", age);
        GameAction.Add("context", "age_gate");

        DMOAnalytics.SharedAnalytics.LogGameAction (GameAction);
    }

    /// <summary>
    /// Only action and context are set; no level or player key is attached.
    /// </summary>
    public static void trackPlayPressed()
    {
        Dictionary<string, System.Object> GameAction = new Dictionary<string, System.Object>();
        GameAction.Add("action", "press_play");
        GameAction.Add("context", "hub");

        DMOAnalytics.SharedAnalytics.LogGameAction (GameAction);
    }

    /// <summary>
    /// No native counterpart; the whole event is skipped when there is no player key.
    /// </summary>
    public static void trackNavigate(string buttonPressed, string fromLocation, string toLocation)
    {
        if (!string.IsNullOrEmpty(EvbeDorUtilities.getPlayerKey()))
        {   
            Dictionary<string, object> pageView = new Dictionary<string, object> ();
            pageView.Add("player_id", EvbeDorUtilities.getPlayerKey());
            pageView.Add("button_pressed", buttonPressed);
            pageView.Add("from_location", fromLocation);
            pageView.Add("to_location", toLocation);
            DMOAnalytics.SharedAnalytics.LogAnalyticsEventWithContext ("navigation_action", pageView);
        }
    }

    /// <summary>
    /// Logged without the player-key check, and with "fb" as the domain, whereas trackLogin writes
    /// "Facebook".
    /// </summary>
    public static void trackFacebookLogin(string userID)
    {
        Dictionary<string, System.Object> userInfo = new Dictionary<string, System.Object>();
        userInfo.Add("user_id", userID);
        userInfo.Add("user_id_domain", "fb");
        DMOAnalytics.SharedAnalytics.LogAnalyticsEventWithContext ("user_info", userInfo);
    }

    /// <summary>
    /// Native tracking gets the real amount; the DMO payment_action below is sent only with a
    /// player key and always reports a single item.
    /// </summary>
    public static void trackPayment(string currency, string locale, float price, string productId, int amount, string launchLocation)
    {
        EvbeDorTracking.TrackPayment(productId, amount, locale, currency, price);
        if (!string.IsNullOrEmpty(EvbeDorUtilities.getPlayerKey()))
        {
            Dictionary<string, System.Object> item = new Dictionary<string, System.Object>();
            item.Add("item_id", productId);
            // item_count is fixed at 1; the amount argument reaches only the native call above.
            item.Add("item_count", 1);
            // Console output only; converting the float to double can show its binary rounding,
            // e.g. 4.99f prints as 4.98999977111816.
            Debug.Log ("ANALYTICS PRICE "+ System.Convert.ToDouble(price).ToString ());
            Dictionary<string, System.Object> payment = new Dictionary<string, System.Object>();
            payment.Add("player_id", EvbeDorUtilities.getPlayerKey());
            payment.Add ("currency", currency);
            payment.Add ("locale", locale);
            // The price goes out as text with a leading minus and two decimals, e.g. 4.99f becomes
            // "-4.99".
            payment.Add("amount_paid",  "-" + price.ToString("F2"));
            payment.Add ("item", item);
            payment.Add ("type", "prism_pack");
            payment.Add ("subtype", "consumable");
            payment.Add("level", Service.Get<QuestService>().GetLatestCompleteLevel().NodeId);
            payment.Add ("context", launchLocation);

            DMOAnalytics.SharedAnalytics.LogAnalyticsEventWithContext ("payment_action", payment);
        }
    }

    /// <summary>
    /// Delegates with isQuest false and a null mission, so the record's level falls back to the
    /// latest completed level.
    /// </summary>
    public static void trackResourceEarning(TrackingConstants.EARN_EVENT eventEarned, TrackingConstants.RESOURCE_TYPE resourceType, int earnValue, bool bought = false)
    {
        trackResourceEarning(eventEarned,resourceType,earnValue,bought,false,null);
    }
    /// <summary>
    /// Unlike spending, earnings have no native tracking call; only the DMO in_app_currency_action
    /// event is built.
    /// </summary>
    public static void trackResourceEarning(TrackingConstants.EARN_EVENT eventEarned, TrackingConstants.RESOURCE_TYPE resourceType, int earnValue, bool bought, bool isQuest, MLevelStats mission)
    {
        if (!string.IsNullOrEmpty(EvbeDorUtilities.getPlayerKey()))
        {
            Dictionary<string, object> resourceEarning = new Dictionary<string, object> ();
            resourceEarning.Add("player_id", EvbeDorUtilities.getPlayerKey ());
            resourceEarning.Add("amount", earnValue);

            // Balances are read after the change has been applied, if the caller applied it before
            // calling. Resource types other than these three add neither currency nor balance.
            switch (resourceType){
            case TrackingConstants.RESOURCE_TYPE.PREMIUM_CURRENCY:
                resourceEarning.Add("currency", "prisms");
                resourceEarning.Add("balance", GameUtility.GetGamePlayer().premium_currency);
                break;
            case TrackingConstants.RESOURCE_TYPE.GOLD:
                resourceEarning.Add("currency", "coins");
                resourceEarning.Add("balance", GameUtility.GetGamePlayer().resources ["resource1"]);
                break;
            case TrackingConstants.RESOURCE_TYPE.SOCIAL_POINTS:
                resourceEarning.Add("currency", "ally_points");
                resourceEarning.Add("balance", GameUtility.GetGamePlayer().social_currency);
                break;
            default:
                break;
            }

            // "buy" marks currency that was paid for; anything else is "earn".
            resourceEarning.Add("type", bought ? "buy" : "earn");
            // The earn event's enum member name becomes the context text.
            resourceEarning.Add ("context", eventEarned.ToString());
            resourceEarning.Add ("subtype", "consumable");
            // A non-null mission decides the level as in the mission methods; without one the
            // latest completed level's NodeId is used.
            if(mission != null)
                resourceEarning.Add("level", (int)(isQuest ? mission.ID : mission.NodeId)); 
            else
                resourceEarning.Add("level",Service.Get<QuestService>().GetLatestCompleteLevel().NodeId);

            DMOAnalytics.SharedAnalytics.LogAnalyticsEventWithContext ("in_app_currency_action", resourceEarning);
        }
    }

    /// <summary>
    /// Same fallback as the earning overload: no quest flag, null mission.
    /// </summary>
    public static void trackResourceSpending(TrackingConstants.SPEND_EVENT eventSpent, TrackingConstants.RESOURCE_TYPE resourceType, int spentValue, string boughtItemID, int boughtAmount)
    {
        trackResourceSpending(eventSpent,resourceType,spentValue,boughtItemID,boughtAmount,false,null);
    }

    public static void trackResourceSpending(TrackingConstants.SPEND_EVENT eventSpent, TrackingConstants.RESOURCE_TYPE resourceType, int spentValue, string boughtItemID, int boughtAmount, bool isQuest, MLevelStats mission)
    {
        // Native spend tracking runs before the player-key check, so it is sent even when the DMO
        // event is skipped.
        EvbeDorTracking.TrackResourceSpending(eventSpent, resourceType, spentValue);

        if (!string.IsNullOrEmpty(EvbeDorUtilities.getPlayerKey()))
        {
            Dictionary<string, object> resourceSpending = new Dictionary<string, object> ();
            resourceSpending.Add("player_id", EvbeDorUtilities.getPlayerKey ());
            // Spent amounts are negated, so spending 50 is logged as -50, matching the sign
            // convention of amount_paid in payments.
            resourceSpending.Add("amount", -spentValue);

            // "type" is set to "use" only inside these cases; for any other resource type the
            // record has no type key at all.
            switch (resourceType){
            case TrackingConstants.RESOURCE_TYPE.PREMIUM_CURRENCY:
                resourceSpending.Add("currency", "prisms");
                resourceSpending.Add("balance", GameUtility.GetGamePlayer().premium_currency);
                resourceSpending.Add("type", "use");
                break;
            case TrackingConstants.RESOURCE_TYPE.GOLD:
                resourceSpending.Add("currency", "coins");
                resourceSpending.Add("balance", GameUtility.GetGamePlayer().resources ["resource1"]);
                resourceSpending.Add("type", "use");
                break;
            case TrackingConstants.RESOURCE_TYPE.SOCIAL_POINTS:
                resourceSpending.Add("currency", "ally_points");
                resourceSpending.Add("balance", GameUtility.GetGamePlayer().social_currency);
                resourceSpending.Add("type", "use");
                break;
            default:
                break;
            }

            resourceSpending.Add ("context", eventSpent.ToString());
            resourceSpending.Add ("subtype", "consumable");
            // The item sub-dictionary is attached only for a positive boughtAmount; zero or
            // negative amounts leave the key out and boughtItemID is ignored.
            if (boughtAmount > 0) {
                Dictionary<string, object> boughtItem = new Dictionary<string, object> ();
                boughtItem.Add ("item_id", boughtItemID);
                boughtItem.Add ("item_count", boughtAmount);

                resourceSpending.Add ("item", boughtItem);
            }   
            if(mission != null)
                resourceSpending.Add("level", (int)(isQuest ? mission.ID : mission.NodeId)); 
            else
                resourceSpending.Add("level",Service.Get<QuestService>().GetLatestCompleteLevel().NodeId); 

            DMOAnalytics.SharedAnalytics.LogAnalyticsEventWithContext ("in_app_currency_action", resourceSpending);
        }
    }

    /// <summary>
    /// IDs go through their decimal text to int.Parse, which throws OverflowException for values
    /// above int.MaxValue.
    /// </summary>
    public static void trackUnit(uint unitID, uint unitUID, TrackingConstants.AREA area, int amountChanged)
    {
        EvbeDorTracking.TrackUnits (int.Parse (unitID.ToString ()), int.Parse (unitUID.ToString ()), area, amountChanged);
    }

    public static void trackItems(uint itemID, uint itemUID, TrackingConstants.ITEM_TYPE type, TrackingConstants.AREA areaChanged, int amountChanged)
    {

        EvbeDorTracking.TrackItems (int.Parse (itemID.ToString ()), int.Parse (itemUID.ToString ()), type, areaChanged, amountChanged);
    }

    /// <summary>
    /// The mission must be non-null, since the level lookup dereferences it.
    /// </summary>
    public static void trackOutOfEnergy(bool isQuest, MLevelStats mission)
    {
        Dictionary<string, System.Object> GameAction = new Dictionary<string, System.Object>();
        GameAction.Add("action", "out_of_energy");
        GameAction.Add("level",(int)(isQuest ? mission.ID : mission.NodeId));
        GameAction.Add("context", "battle");

        DMOAnalytics.SharedAnalytics.LogGameAction (GameAction);
    }

    /// <summary>
    /// ally and ally.leader must be non-null; both the native call and the record read the ally
    /// leader's ID.
    /// </summary>
    public static void trackMissionEnter(bool isQuest, MLevelStats mission, uint heroID, SocialPlayer ally, uint unit1ID, uint unit2ID, uint unit3ID, uint unit4ID, uint unit5ID)
    {
        EvbeDorTracking.TrackMissionEnter((int)mission.ID, (int)ally.leader.ID, (int)unit1ID, (int)unit2ID, (int)unit3ID, (int)unit4ID, (int)unit5ID);

        Dictionary<string, System.Object> GameAction = new Dictionary<string, System.Object>();
        GameAction.Add("action", "game_start");
        // Friendship is checked against the current player's list by the ally's player key.
        GameAction.Add("type", GameUtility.GetGamePlayer().IsFriend(ally.playerKey) ? "ally_is_friend" : "ally_no_friend");
        // The five unit IDs and the ally leader ID are joined in that order with commas, e.g.
        // 3,7,0,0,12,45.
        GameAction.Add("message",unit1ID + "," + unit2ID + "," + unit3ID + "," + unit4ID + "," + unit5ID + "," + ally.leader.ID);
        GameAction.Add("level",(int)(isQuest ? mission.ID : mission.NodeId));
        // The hero ID is cast to the Hero enum, so context holds the member name, or the plain
        // number when no member has that value.
        GameAction.Add("context", ((Hero)heroID).ToString());

        DMOAnalytics.SharedAnalytics.LogGameAction (GameAction);
    }

    /// <summary>
    /// The native exit reports success with the reward gold converted to uint and then to int.
    /// </summary>
    public static void trackMissionSuccess(bool isQuest, MLevelStats mission, uint leaderID, int hpPercent, string hpLeftOverTotal, int xpGained, SecureUInt rewardGold)
    {
        // The native exit always uses mission.ID, even when the record's level below uses NodeId.
        EvbeDorTracking.TrackMissionExit((int)mission.ID, true, (int)(uint)rewardGold);
        Dictionary<string, System.Object> GameAction = new Dictionary<string, System.Object>();
        GameAction.Add("action", "success");
        GameAction.Add("type", hpPercent);
        GameAction.Add("message", hpLeftOverTotal);
        GameAction.Add("level",(int)(isQuest ? mission.ID : mission.NodeId));
        GameAction.Add("context", leaderID.ToString());

        DMOAnalytics.SharedAnalytics.LogGameAction (GameAction);
    }

    /// <summary>
    /// Same native exit as success, flagged false; the completed fraction is sent as a double in
    /// "type".
    /// </summary>
    public static void trackMissionFailed(bool isQuest, MLevelStats mission, uint leaderID, float percentageCompleted, bool giveup, SecureUInt rewardGold)
    {
        EvbeDorTracking.TrackMissionExit((int)mission.ID, false, (int)(uint)rewardGold);
        Dictionary<string, System.Object> GameAction = new Dictionary<string, System.Object>();
        GameAction.Add("action", "fail");
        GameAction.Add("type", System.Convert.ToDouble(percentageCompleted));
        // "hard" means the player gave up; any other failure is "soft".
        GameAction.Add("message", giveup ? "hard" : "soft");
        GameAction.Add("level",(int)(isQuest ? mission.ID : mission.NodeId));
        GameAction.Add("context", leaderID.ToString());

        DMOAnalytics.SharedAnalytics.LogGameAction (GameAction);
    }

    /// <summary>
    /// Logged as "extender", with the hero name in "type" and the leader ID in "context".
    /// </summary>
    public static void trackMissionRetry(bool isQuest, MLevelStats mission, uint leaderID, int heroID)
    {
        Dictionary<string, System.Object> GameAction = new Dictionary<string, System.Object>();
        GameAction.Add("action", "extender");
        GameAction.Add("type", ((Hero)heroID).ToString());
        GameAction.Add("level",(int)(isQuest ? mission.ID : mission.NodeId));
        GameAction.Add("context", leaderID.ToString());

        DMOAnalytics.SharedAnalytics.LogGameAction (GameAction);
    }

    /// <summary>
    /// Sends one bots_gained record for all non-null units, or nothing if none qualify.
    /// </summary>
    public static void trackMissionUnitsGained(bool isQuest, MLevelStats mission, uint leaderID, List<Unit> units)
    {
        // tier starts at 0 and becomes the highest RarityTier among non-null units, e.g. tiers 2
        // and 4 give 4.
        int tier = 0;
        string metaUnits = string.Empty;
        // Null entries are skipped, so units 12, null and 7 give "12,7".
        foreach(Unit unit in units) {
            if (unit != null)
            {
                metaUnits = metaUnits + unit.unit_id + ",";
                int newTier = unit.getMetaUnit().RarityTier;
                if(newTier > tier)
                    tier = newTier;
            }
        }
        // Removes the trailing separator left by the loop; TrimEnd strips every trailing comma.
        metaUnits = metaUnits.TrimEnd(',');

        // An empty list, or one holding only nulls, leaves the string empty and sends no event.
        if(metaUnits.Length > 0)
        {
            Dictionary<string, System.Object> GameAction = new Dictionary<string, System.Object>();
            GameAction.Add("action", "bots_gained");
            GameAction.Add("type", metaUnits);
            GameAction.Add("message", tier);
            GameAction.Add("level",(int)(isQuest ? mission.ID : mission.NodeId));
            GameAction.Add("context", leaderID.ToString());

            DMOAnalytics.SharedAnalytics.LogGameAction (GameAction);
        }
    }

    /// <summary>
    /// Builds a comma list of material IDs the same way as the units method, without a tier.
    /// </summary>
    public static void trackMissionMaterialsGained(bool isQuest, MLevelStats mission, uint leaderID, List<MEvolutionMaterial> materials)
    {
        string materialsString = string.Empty;

        foreach(MEvolutionMaterial material in materials) {
            if (material != null)
            {
                materialsString = materialsString + material.ID + ",";            
            }
        }
        materialsString = materialsString.TrimEnd(',');

        if(materialsString.Length > 0)
        {
            Dictionary<string, System.Object> GameAction = new Dictionary<string, System.Object>();
            GameAction.Add("action", "materials_gained");
            GameAction.Add("type", materialsString);
            GameAction.Add("level",(int)(isQuest ? mission.ID : mission.NodeId));
            GameAction.Add("context", leaderID.ToString());

            DMOAnalytics.SharedAnalytics.LogGameAction (GameAction);
        }
    }

    /// <summary>
    /// The use count goes in "message" and the hero name in "context".
    /// </summary>
    public static void trackMissionHeroSkillsUsed(bool isQuest, MLevelStats mission, int heroID, int count)
    {
        Dictionary<string, System.Object> GameAction = new Dictionary<string, System.Object>();
        GameAction.Add("action", "use_hero_skill");
        GameAction.Add("message", count);
        GameAction.Add("level",(int)(isQuest ? mission.ID : mission.NodeId));
        GameAction.Add("context", ((Hero)heroID).ToString());

        DMOAnalytics.SharedAnalytics.LogGameAction (GameAction);
    }

    /// <summary>
    /// Same shape as the hero version, but the context is the unit ID as text.
    /// </summary>
    public static void trackMissionUnitSkillsUsed(bool isQuest, MLevelStats mission, uint unitID, int count)
    {
        Dictionary<string, System.Object> GameAction = new Dictionary<string, System.Object>();
        GameAction.Add("action", "use_bot_skill");
        GameAction.Add("message", count);
        GameAction.Add("level",(int)(isQuest ? mission.ID : mission.NodeId));
        GameAction.Add("context", unitID.ToString());

        DMOAnalytics.SharedAnalytics.LogGameAction (GameAction);
    }

    /// <summary>
    /// The first star is always counted. STAR_TWO and STAR_THREE each add one, and the message
    /// records all three as flags.
    /// </summary>
    public static void trackMissionStarGrading(bool isQuest, MLevelStats mission, StarGrading grading)
    {
        // For example, STAR_TWO false and STAR_THREE true give 2 stars and message "1_0_1".
        int stars = 1;
        string message = "1_";
        if(grading.STAR_TWO)
        {
            stars++; 
            message = message + "1_"; 
        }
        else message = message + "0_";

        if(grading.STAR_THREE)
        {
            stars++; 
            message = message + "1"; 
        }
        else message = message + "0";

        Dictionary<string, System.Object> GameAction = new Dictionary<string, System.Object>();
        GameAction.Add("action", "star_rating");
        GameAction.Add("type", stars );
        GameAction.Add("message", message);
        GameAction.Add("level",(int)(isQuest ? mission.ID : mission.NodeId));
        GameAction.Add("context", "star_rating");

        DMOAnalytics.SharedAnalytics.LogGameAction (GameAction);
    }

    /// <summary>
    /// The quantity is stored under "level"; premium picks prism_activate, otherwise ally_activate.
    /// </summary>
    public static void trackGachaActivate(bool premium, string eventName, int quantity)
    {
        Dictionary<string, System.Object> GameAction = new Dictionary<string, System.Object>();
        GameAction.Add("action", premium ? "prism_activate" : "ally_activate");
        GameAction.Add("type", eventName);
        GameAction.Add("level",quantity);
        GameAction.Add("context", "lucky_cat");

        DMOAnalytics.SharedAnalytics.LogGameAction (GameAction);
    }

    /// <summary>
    /// The unit's rarity tier is stored under "level".
    /// </summary>
    public static void trackGachaReward(bool premium, Unit unit)
    {
        Dictionary<string, System.Object> GameAction = new Dictionary<string, System.Object>();
        GameAction.Add("action", premium ? "prism_reward" : "ally_reward");
        GameAction.Add("type", unit.unit_id);
        GameAction.Add("message", "Bot");
        GameAction.Add("level",unit.getMetaUnit().RarityTier);
        GameAction.Add("context", "lucky_cat");

        DMOAnalytics.SharedAnalytics.LogGameAction (GameAction);
    }

    // TEAM
    public static void trackUnitEvolution(Unit unit, uint resultantUnitID, List<uint> materialsUsed)
    {
        // Material IDs pass through their text to int.Parse to build the int list native tracking
        // takes; an ID above int.MaxValue throws.
        List<int> materialsInt = new List<int>();
        foreach(uint material in materialsUsed)
        {
            materialsInt.Add(int.Parse(material.ToString ()));
        }

        EvbeDorTracking.TrackUnitEvolution((int)unit.ID, int.Parse(resultantUnitID.ToString ()), materialsInt);

        Dictionary<string, System.Object> GameAction = new Dictionary<string, System.Object>();
        GameAction.Add("action", "evolve");
        GameAction.Add("type", (int)unit.ID);
        // Reports one tier above the passed unit's current rarity tier.
        GameAction.Add("level", unit.getMetaUnit().RarityTier + 1);
        GameAction.Add("context", "team");

        DMOAnalytics.SharedAnalytics.LogGameAction (GameAction);
    }

    /// <summary>
    /// The exp value passes through int.Parse. The multiplier goes out as a double in "message",
    /// and the unit's level in "level".
    /// </summary>
    public static void trackUnitFusion (Unit unit, float multiplier, uint exp, List<uint> materialsUsed)
    {
        List<int> materialsInt = new List<int>();
        foreach(uint material in materialsUsed)
        {
            materialsInt.Add(int.Parse(material.ToString ()));
        }

        EvbeDorTracking.TrackUnitFusion((int)unit.ID, int.Parse(exp.ToString ()), materialsInt);

        Dictionary<string, System.Object> GameAction = new Dictionary<string, System.Object>();
        GameAction.Add("action", "level_up");
        GameAction.Add("type", (int)unit.ID);
        GameAction.Add("message", System.Convert.ToDouble(multiplier));
        GameAction.Add("level", unit.level);
        GameAction.Add("context", "team");

        DMOAnalytics.SharedAnalytics.LogGameAction (GameAction);
    }

    /// <summary>
    /// The number of changed bots is stored under "level", and the leader ID is added as the uint
    /// itself, not as text.
    /// </summary>
    public static void trackEditTeam(uint leaderID, int botsChanged)
    {
        Dictionary<string, System.Object> GameAction = new Dictionary<string, System.Object>();
        GameAction.Add("action", "edit_team");
        GameAction.Add("type", leaderID);
        GameAction.Add("level", botsChanged);
        GameAction.Add("context", "team");

        DMOAnalytics.SharedAnalytics.LogGameAction (GameAction);

    }

    /// <summary>
    /// Sent without a player-key check or a level.
    /// </summary>
    public static void trackFriendRequestAccepted(string friendID)
    {
        Dictionary<string, System.Object> GameAction = new Dictionary<string, System.Object>();
        GameAction.Add("action", "friend_request_accepted");
        GameAction.Add("type", "in_game");
        GameAction.Add("message", friendID);
        GameAction.Add("context", "social");

        DMOAnalytics.SharedAnalytics.LogGameAction (GameAction);
    }

    /// <summary>
    /// Nothing is sent for a null mission. Unlike the other named events, player_id is added
    /// without checking that the key is non-empty.
    /// </summary>
    public static void trackPlayTime(bool isQuest, MLevelStats mission, bool success, float elapsedTime)
    {
        if (mission != null)
        {
            Dictionary<string, System.Object> stepTiming = new Dictionary<string, System.Object>();
            stepTiming.Add("context", success ? "success" : "fail");
            stepTiming.Add("level",(int)(isQuest ? mission.ID : mission.NodeId));
            stepTiming.Add("elapsed_time", System.Convert.ToDouble(elapsedTime));
            stepTiming.Add("player_id", EvbeDorUtilities.getPlayerKey ());

            DMOAnalytics.SharedAnalytics.LogAnalyticsEventWithContext("step_timing", stepTiming);
        }
    }
    /// <summary>
    /// Shares action "ftue" with the step methods but neither builds a numbered type nor touches
    /// ftueTracker.
    /// </summary>
    public static void trackStarterBotSelection(uint unit_id)
    {
        Dictionary<string, System.Object> GameAction = new Dictionary<string, System.Object>();
        GameAction.Add("action", "ftue");
        GameAction.Add("type", unit_id);
        GameAction.Add("context", "starter_bot");

        DMOAnalytics.SharedAnalytics.LogGameAction (GameAction);        
    }

    // DLC
    public static void trackDLCPopup()
    {
        // The three DLC events differ only in action, and each attaches the latest completed
        // level's NodeId.
        Dictionary<string, System.Object> GameAction = new Dictionary<string, System.Object>();
        GameAction.Add("action", "display_popup");
        GameAction.Add("context", "DLC");
        GameAction.Add("level",Service.Get<QuestService>().GetLatestCompleteLevel().NodeId);

        DMOAnalytics.SharedAnalytics.LogGameAction (GameAction);         
    }
    public static void trackDLCConfirmDownload()
    {
        Dictionary<string, System.Object> GameAction = new Dictionary<string, System.Object>();
        GameAction.Add("action", "accept_download");
        GameAction.Add("context", "DLC");
        GameAction.Add("level",Service.Get<QuestService>().GetLatestCompleteLevel().NodeId);

        DMOAnalytics.SharedAnalytics.LogGameAction (GameAction);                 
    }

    public static void trackDLCCancelDownload()
    {
        Dictionary<string, System.Object> GameAction = new Dictionary<string, System.Object>();
        GameAction.Add("action", "dismiss_download");
        GameAction.Add("context", "DLC");
        GameAction.Add("level",Service.Get<QuestService>().GetLatestCompleteLevel().NodeId);

        DMOAnalytics.SharedAnalytics.LogGameAction (GameAction);         
    }
}

/*
 * Collects the string names the game shares for meta tables, save keys and formation keys, plus
 * one array of unit level values. GameMetaManager uses the TABLE_ values it registers both as
 * dictionary keys and as file names, under LocalPath.DataPath and under the DefaultState
 * resources. Changing a value therefore changes which file is read, written and copied.
 * MAttackType and GamePlayerHandler also read their table names from here.
 */
using UnityEngine;

public static class GameConstant {
    public const string TABLE_PLAYER = "player";
    public const string TABLE_SKILLS_SUB_GROUP = "skill_sub_group";
    public const string TABLE_UNIT_MASTER_SKILLS = "unit_master_skills";
    /// <summary>
    /// StoryDetails looks up units with the literal "unit_stats" rather than this constant, so a
    /// change here has to be made there too.
    /// </summary>
    public const string TABLE_UNITS = "unit_stats";
    public const string TABLE_UNIT_GROWTH = "unit_growth";
    public const string TABLE_BATTLE_CONFIG = "battle_configs";
    public const string TABLE_BATTLE_PLACEMENT_BONUS = "battle_placement_bonus";
    public const string TABLE_BATTLE_HIDDEN_BONUS = "battle_hidden_bonus";
    public const string TABLE_BOSS_GROUP = "boss_group";
    public const string TABLE_ATTACK_TYPE = "attack_type";
    public const string TABLE_CLASS_TYPE = "class_type";
    public const string TABLE_ELEMENTS_MODS = "element_mods";
    public const string TABLE_LEVEL_REWARD = "level_rewards";
    public const string TABLE_FUSION_STATS = "fusion_stats";
    public const string TABLE_LEVEL_STATS = "level_stats";
    public const string TABLE_MOB_GROUP = "mob_group";
    public const string TABLE_PARENT_ZONE = "parent_zone";
    public const string TABLE_MATERIAL_LIST = "material_list";
    public const string TABLE_EVO_MATERIAL_LIST = "evo_material_list";
    public const string TABLE_ITEM_MAIN_GROUP = "items_main_group";
    public const string TABLE_ITEM_SUB_GROUP = "items_sub_group";
    public const string TABLE_MASTER_LOOT_LIST = "master_loot_list";
    public const string TABLE_RECIPE_LIST = "recipe_list";
    public const string TABLE_MOB_SPECIAL_COMPARISION = "mob_special_comparison";
    public const string TABLE_PLAYER_XP = "player_xp";
    public const string TABLE_UNIT_XP = "unit_xp";
    public const string TABLE_EVOLUTION_MATERIAL_REQ = "evo_material_requirements";
    public const string TABLE_EVOLUTION_MATERIAL_MAPPING = "evo_material_element_mapping";
    public const string TABLE_DAILY_BONUS = "daily_login_thirty_day";
    public const string TABLE_LEVEL_HERO = "level_hero";
	public const string TABLE_STORY = "story";
	public const string TABLE_GLOBAL = "dlc_global_assets";

    //Keys
    public const string KEY_BATTLE_ENERGY = "battle_energy";
    public const string KEY_ENERGY = "energy";
    public const string KEY_RESOURCE_COINS = "resource1";

    /// <summary>
    /// Unlike the names above, this is a static field holding an array, so its four elements are
    /// shared by every caller and can be written at runtime.
    /// </summary>
    public static int[] UNIT_LEVEL_JUMP = { 30, 60, 90, 120 };

    /// <summary>
    /// These keys are static fields, not const, so they are not compile-time constants and cannot
    /// be used where one is required, such as a switch case label.
    /// </summary>
    public static string KEY_DEFAULT_FORMATION = "def_formation";
    public static string KEY_CURRENT_FORMATION = "current_formation";
    public static string KEY_CURRENT_UNITS = "current_formation_units";
    public static string KEY_LEADER_ID = "leader_id";
}

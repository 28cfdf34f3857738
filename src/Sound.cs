/// <summary>
/// Holds the names of sound clips as public static strings, so callers can refer to a field instead
/// of repeating the literal name. Fields are grouped by feature, and many groups share a name
/// prefix on both the field and its value. Each value must match the clip name exactly, including
/// case, spaces and punctuation. The fields are neither const nor readonly, so any code may
/// reassign one at run time, and every later reader then sees the new name.
/// </summary>
public static class Sound
{
	/// <summary>
	/// Value and field name follow different spellings here, so search by the value when looking
	/// for the clip.
	/// </summary>
	public static string ButtonClick = "SFX_TAB_TAP";
	public static string LobbyAmbient = "Lobby_Ambient_Sound";
	public static string MachineSlide = "Machine_Slide";
	public static string LobbyToGame = "Click_Play_Button";
	public static string AdjustBetDown = "Adjust_Bet_Down";
	public static string AdjustBetUp = "Adjust_Bet_Up";
	public static string AdjustLinesDown = "Adjust_Lines_Down";
	public static string AdjustLinesUp = "Adjust_Lines_Up";
	public static string ConfirmLine = "Confirm_Line";
	public static string ConfirmBet = "Confirm_Bet";
	public static string Levelup = "Player_Level_Up";
	public static string LevelupBGM = "Player_Level_Up_ambience_Lp";
	public static string LevelupUnlockLine = "Player_Level_Up_Lines";
	public static string JackPotBGM = "Jackpot_sfx";
	public static string StartScene = "Jingle_Intro";
	public static string PurchaseBoost = "Purchase_of_Boost";
	/// <summary>
	/// Holds the same clip name as PurchaseBoost, so both fields play one sound; changing one does
	/// not change the other.
	/// </summary>
	public static string PurchaseDiamond = "Purchase_of_Boost";
	public static string PurchaseGold = "Purchase_of_gold_coins";
	public static string SendGift = "Send_Gift";
	public static string CollectGift = "Collect_Gift";
	public static string PlayerProfile = "Player_Profile_Opens";
	public static string SurpriseBox = "Surprise_Box";
	public static string SurpriseBoxRattle = "Surprise_Box_rattle";
	public static string PressSpinButton = "Press_Spin";
	public static string StripStop = "Wheels_Stop";
	public static string NormalWin = "Win_Small";
	public static string BigWin = "Win_Medium";
	public static string SuperWin = "Win_Big";
	/// <summary>
	/// Contains a composite format placeholder, so it must go through string.Format with an
	/// argument; a single digit after the 0 gives names such as FreeSpin_01 for an argument of 1.
	/// </summary>
	public static string FreeSpin = "FreeSpin_0{0}";
	public static string MachineIntro = "Intro";
	public static string RunningWon = "Coins_counting_up";
	/// <summary>
	/// The parentheses and the words inside them are part of the clip name and must be kept.
	/// </summary>
	public static string FlyWon = "Coins_fly_up_(play once)";
	public static string BonusTrigger = "Bonus_game_Trigger";
	public static string FreeSpinResult = "FREESPIN_RESULT";
	public static string FreeSpinTrigger = "Free_Spin_Trigger";
	public static string FreeSpinTriggerAlarm = "Free_Spin_Trigger_Alarm";
	public static string DailySpinSpinning = "SpinWheel_Spin_single_click";
	public static string DailySpinCeleberation = "Wheel_of_wealth_Jingle";
	public static string GeneralSparkle = "Generic_Sparkle";
	public static string FreeSpinJingle = "FREE_SPIN_Jingle";
	public static string BonusGameJingle = "BONUS_GAME_Jingle";
	public static string DrumRoll = "Drum_roll";
	public static string FiveOfAKind = "5_of_a_kind";
	/// <summary>
	/// Values in this group use hyphens inside the name while the field names use underscores.
	/// </summary>
	public static string WK11_TextIn = "WK11-minigame_text_slide-in";
	public static string WK11_MultiplierIn = "WK11-minigame_mulitplier_fly-in";
	public static string WK11_NextRound = "WK11-minigame_next_round_progress";
	public static string WK11_BonusResultTitle = "WK11_Bonus_Game_result_1";
	public static string WK11_BonusResultRound = "WK11_Bonus_Game_result_2";
	public static string WK11_BonusResultNumber = "WK11_Bonus_Game_result_3";
	public static string GG_DiceRoll = "GG_Dice_roll";
	public static string GG_Earthquake = "GG_Earthquake_rumble";
	public static string GG_Ambience1 = "GG_Minigame_Background_ambience_01_Lp";
	public static string GG_Ambience2 = "GG_Minigame_Background_ambience_02_Lp";
	public static string GG_Result1 = "GG_Minigame_final_result_1";
	public static string GG_Result2 = "GG_Minigame_final_result_2";
	public static string GG_Intro1 = "GG_Minigame_Intro_animation_1";
	public static string GG_Instruction = "GG_Minigame_Play_Instruction";
	public static string GG_DiceResult = "GG_Minigame_roll_dice_result";
	public static string GG_Lightning = "GG_Minigame_roll_lightning";
	public static string GG_PairMatch = "GG_Pair_match";
	public static string GG_EruptsInBG = "GG_Volcano_erupts_in_background";
	public static string FJ_TouchMeTrigger = "FJ_TOUCH_ME_trigger";
	public static string FJ_RevealMultiplier = "FJ_REVEAL_MULTIPLIER";
	public static string FJ_GameStart = "FJ_BONUS_GAME_Start";
	public static string DS_Transition = "DS_Minigame_Transition";
	public static string DS_Round1RadarPing = "DS_Round_1_Radar_Ping";
	public static string DS_Round1NextRound = "DS_Round_1_Result_Next_Round_Success";
	public static string DS_Round1Fail = "DS_Round_1_Result_Small";
	public static string DS_Round1Ambient = "DS_Round_1_Ambient_BG_sound";
	public static string DS_Round2TapDiver = "DS_Round_2_Diver_Selection";
	public static string DS_Round2DiverGoDown = "DS_Round_2_Diver_goes_down";
	/// <summary>
	/// This value and the next contain spaces where the round-one values use underscores; the
	/// spaces must stay for the name to match.
	/// </summary>
	public static string DS_Round2NextRound = "DS_Round_2_Result Next Round Success";
	public static string DS_Round2Fail = "DS_Round_2_Result Small";
	public static string DS_Round2Ambient = "DS_Round_2_Ambient_BG_sound";
	public static string DS_Round3OpenChest = "DS_Round_3_Chest_Opening";
	public static string DS_Round3Result = "DS_Round_3_Result_Finish";
	public static string DS_Round3Fail = "DS_Round_3_Result_Small";
	public static string DS_Round3Ambient = "DS_Round_3_Ambient_BG_sound";
	public static string OG_Transition = "OG_Minigame_Transition";
	public static string OG_TileBounce = "OG_Mahjong_Tile_Bounce";
	public static string OG_ResultRevelation = "OG_Result_Revelation";
	public static string OG_Shuffle = "OG_Mahjong_Shuffle";
	public static string OG_RevealAll = "OG_Reveal_all_Mahjong_Tiles";
	public static string OG_SelectedMahjong = "OG_Selected_Mahjong";
	public static string S7_Transition = "S7_Minigame_Transition";
	public static string S7_RoundIntro = "S7_Minigame_Round_Intro";
	public static string S7_CardReveal = "S7_Minigame_Card_Reveal";
	public static string S7_CardShuffle = "S7_Minigame_card_shuffle_sound";
	public static string MF_IntroRopesFlying = "MF_Minigame_Intro_Ropes_flying_in";
	/// <summary>
	/// The value has a space before the last word, unlike the underscores in the field name.
	/// </summary>
	public static string MF_IntroPinatasFlying = "MF_Minigame_Intro_Pinatas_flying in";
	public static string MF_PinataSelection = "MF_Pinata_Selection";
	public static string MF_Whack = "MF_Whack_1";
	public static string MF_Breaking = "MF_Pinata_breaking";
	public static string SS_Belt = "SS_Conveyor_Belt";
	public static string SS_StompingFeet = "SS_Sumo_wrestler_soundfx_01";
	public static string SS_Punches = "SS_Sumo_wrestler_soundfx_02";
	public static string SS_Removing = "SS_Sumo_wrestler_soundfx_03";
	public static string SS_EbiDancing = "SS_Referee_Dancing";
	public static string SS_Result = "SS_Mini_Game_Result";
	public static string HF_SheepScuffle = "HF_Sheep_Scuffle";
	public static string HF_SheepStrip = "HF_Sheep_strip_sound";
	public static string HF_Yelp = "HF_Sheep_yelp";
	public static string WOTW_Transition = "WOTW_Minigame_Transition";
	public static string WOTW_Round1Select = "WOTW_Round_1_Select_Destination";
	public static string WOTW_Round1NextRound = "WOTW_Round_1_Result_Next_Round_Success";
	public static string WOTW_Round1Fail = "WOTW_Round_1_Result_Small";
	public static string WOTW_Round2Flipping = "WOTW_Round_2_Departure_Chart_Selection";
	/// <summary>
	/// A space sits between the round number and Result in this value only, among the round results
	/// of this group.
	/// </summary>
	public static string WOTW_Round2NextRound = "WOTW_Round_2 Result_Next_Round_Success";
	public static string WOTW_Round2Fail = "WOTW_Round_2_Result_Small";
	public static string WOTW_Round2Ambient = "WOTW_Round_2_Ambient_BG_sound";
	public static string WOTW_Round3Stamp = "WOTW_Round_3_Passport_Stamp";
	public static string WOTW_Round3Result = "WOTW_Round_3_Result_Finish";
	public static string D_Transition = "D_Minigame_Transition";
	public static string D_OviraptorScreech = "D_Oviraptor_screech";
	public static string D_EggCrack = "D_Egg_crack";
	public static string D_DinosaurBabyScreech = "D_Dinosaur_baby_screech";
	public static string D_Ambient = "D_ambient_jungle_waterfall";
	/// <summary>
	/// The value contains spaces, unlike the underscores elsewhere in this group.
	/// </summary>
	public static string FG_Ambient = "FG_Garden ambient sound";
	public static string FG_MultiplierShow = "FG_Mulitplier_received";
	public static string FG_PlantBloom = "FG_plant_bloom";
	public static string FG_SelectPot = "FG_Select_pot";
	public static string FG_WaterFX = "FG_water_sfx";
	public static string HSD_BettingSlipSlider = "HSD_Betting_Slip_slide";
	public static string HSD_GatesOpen = "HSD_Gates_Open";
	public static string HSD_HorsesGallop = "HSD_Horse_Gallop";
	public static string HSD_Intro = "HSD_mini-game_intro_song";
	public static string HSD_PickHorse = "HSD_Pick_Horse";
	public static string HSD_RaceEndLose = "HSD_Race_End_Lose";
	public static string HSD_RaceEndWin = "HSD_Race_End_Win";
	public static string HSD_RaceStart = "HSD_Race_Start";
	public static string HSD_CrowdCheer = "HSD_Crowd_Cheer";
	public static string HSD_RaceEndBigWin = "HSD_Race_End_BIG_WIN";
	public static string HSD_Umpire = "HSD_Umpire";
	public static string H_Ambiant_Sound = "H_Ambiant_Sound";
	public static string H_Bonus_Game_Transition = "H_Bonus_Game_Transition";
	public static string H_Bubbly_Spell = "H_Bubbly_Spell";
	public static string H_Cauldron_Splash = "H_Cauldron_Splash";
	public static string H_Selecting_Ingredient_01 = "H_Selecting_Ingredient_01";
	public static string H_Selecting_Ingredient_02 = "H_Selecting_Ingredient_02";
	public static string H_Wsh_Bonus_Smoke = "H_Wsh_Bonus_Smoke";
	public static string H_Wsh_Multipliers = "H_Wsh_Multipliers";
	public static string H2_Ambient_Sound = "H2_Ambient_Sound";
	public static string H2_Bonus_Game_Transition = "H2_Bonus_Game_Transition";
	public static string H2_Candy_Pourring_Forth = "H2_Candy_Pourring_Forth";
	public static string H2_Dice_Roll = "H2_Dice_Roll";
	public static string H2_Game_Over = "H2_Game_Over";
	public static string H2_Ghost_Show_Up = "H2_Ghost_Show_Up";
	public static string H2_Spooky_Celebration_Sound = "H2_Spooky_Celebration_Sound";
	public static string H2_Sumbie_Footsteps = "H2_Sumbie_Footsteps";
	/// <summary>
	/// The value contains spaces where the field name has underscores.
	/// </summary>
	public static string H2_Trick_or_treat = "H2_Trick or treat";
	/// <summary>
	/// The field name uses Revealed while the value uses lower-case revealed, so both spellings
	/// must stay as they are.
	/// </summary>
	public static string CNY_Bonus_Revealed = "CNY_Bonus_revealed";
	public static string CNY_Game_Appears = "CNY_Game_Appears";
	public static string CNY_Game_End = "CNY_Game_End";
	public static string CNY_Packets_Appears = "CNY_Packets_Appears";
	public static string CNY_Packets_Selection = "CNY_Packets_Selection";
	public static string CNY_Fuse = "CNY_Fuse";
	public static string CNY_Firecrackers = "CNY_Firecrackers";
}

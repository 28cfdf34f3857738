/*
 * Builds the unit and squad screens out of bare GameObjects, sets their serialized fields by name
 * before they wake, and drives them with the messages NGUI and the engine would send. After each
 * step the tests check the player's data and the labels. UnitScreenTest holds the building helpers
 * and clears static screen state for each test. UnitScreenTests covers sorting, the detail page
 * and its lock, enhance, evolve, sell, buying inventory space and the codex. Every test begins
 * with StartPlayer, so the player and its services exist before any unit is added.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

// The unit screens and the squad screens, built as their prefabs would build them, on a started player.
public abstract class UnitScreenTest : GameTest
{
	/// <summary>
	/// UnitSelectedList and UnitSoloDisplay.unitdata are static, so without this the picks or the
	/// held unit of an earlier test would carry into this one.
	/// </summary>
	protected UnitScreenTest()
	{
		UnitSelectedList.ClearList();
		UnitSoloDisplay.unitdata = null;
	}

	// A screen object whose fields are set before it wakes, as a prefab's are.
	protected static T Build<T>(string name, Action<T> setup, Transform parent = null) where T : Component
	{
		GameObject go = new GameObject(name);
		// Unity holds back Awake and OnEnable of a component on an inactive object, so T wakes
		// only at SetActive(true), after setup, which may be null, has set its fields.
		go.SetActive(false);
		go.transform.parent = parent;
		T part = go.AddComponent<T>();
		if (setup != null)
			setup(part);
		go.SetActive(true);
		return part;
	}

	protected static T Child<T>(Component parent, string name) where T : Component
	{
		T part = Make<T>(name);
		part.transform.parent = parent.transform;
		return part;
	}

	protected static UILabel[] Labels(int count)
	{
		return Enumerable.Range(0, count).Select(i => Make<UILabel>("Label" + i)).ToArray();
	}

	/// <summary>
	/// Empty transforms used as the slot positions that the animations' m_slots take.
	/// </summary>
	protected static Transform[] Places(int count)
	{
		return Enumerable.Range(0, count).Select(i => new GameObject("Place" + i).transform).ToArray();
	}

	/// <summary>
	/// Returns an inactive object; tests pass these as layers the code under test opens, then read
	/// activeSelf.
	/// </summary>
	protected static GameObject Hidden(string name)
	{
		GameObject go = new GameObject(name);
		go.SetActive(false);
		return go;
	}

	// A unit list as its prefab lays it out: the list beside the "Target" selector, items made from a
	// template with the item script T, its drag content D, a collider, a thumbnail and labels.
	protected static L UnitList<L, T, D>(Action<L> setup, string labelField = "m_sortlabel") where L : Component where T : Component where D : DragContent
	{
		GameObject screen = new GameObject("Screen");
		new GameObject("Target").transform.parent = screen.transform;
		// The template stays inactive at the scene root and not under the list, so Items, which
		// reads the list's own children, never sees it.
		GameObject item = Hidden("Item");
		T row = item.AddComponent<T>();
		item.AddComponent<BoxCollider>();
		D content = item.AddComponent<D>();
		Set(row, "m_texture", Child<UITexture>(item.transform, "Thumb"));
		Set(row, labelField, Child<UILabel>(item.transform, "Stat"));
		// The drag content shares the row's thumbnail texture rather than having its own.
		Set(content, "m_texture", Get<UITexture>(row, "m_texture"));
		content.m_label = Child<UILabel>(item.transform, "Pick");
		// The grid is 5 columns with 4 visible rows; setup runs last, so a test can override these
		// or add fields before the list wakes.
		return Build<L>("List", delegate(L list)
		{
			list.gameObject.AddComponent<DraggablePanel>();
			Set(list, "m_item", item);
			Set(list, "m_maxCol", 5);
			Set(list, "m_visibleRowCol", 4);
			if (setup != null)
				setup(list);
		}, screen.transform);
	}

	/// <summary>
	/// The plain unit list uses the general item and drag content scripts.
	/// </summary>
	protected static L UnitList<L>(Action<L> setup) where L : Component
	{
		return UnitList<L, UnitScrollListItem, UnitDragContent>(setup);
	}

	/// <summary>
	/// Only active direct children count, so items the list has hidden are left out; the order
	/// follows the hierarchy.
	/// </summary>
	protected static List<GameObject> Items(Component list)
	{
		return list.transform.Cast<Transform>().Select(t => t.gameObject).Where(g => g.activeSelf).ToList();
	}

	/// <summary>
	/// Matches the unit by reference in each item's drag content; First throws if no shown item
	/// holds it, which fails the test.
	/// </summary>
	protected static GameObject ItemOf(Component list, Unit unit)
	{
		return Items(list).First(i => Get<object>(i.GetComponent<DragContent>(), "m_objectData") == unit);
	}

	// A tap on a button or list entry: NGUI sends OnClick to the touched object.
	protected static void Tap(GameObject touched)
	{
		touched.SendMessage("OnClick");
	}

	// The step ends by opening a popup (success or shortfall). Popups are prefabs, engine content
	// that is not written, so instantiating one fails as it would in the engine without it.
	protected static void ThenPopup(Action step)
	{
		// Only a TargetInvocationException that wraps an ArgumentException is swallowed, which is
		// what a reflective call raises when the method it runs throws; any other exception still
		// fails the test.
		try
		{
			step();
		}
		catch (TargetInvocationException e) when (e.InnerException is ArgumentException)
		{
		}
	}

	// A clip as its prefab holds it. The stand-in applies no curves, so a clip plays its events only.
	protected static AnimationClip Clip(string name, string clipEvent = null)
	{
		AnimationClip clip = new AnimationClip();
		clip.name = name;
		// Without clipEvent the clip has no events; with one, it gets a single event at time 0
		// that calls that function name.
		if (clipEvent != null)
		{
			AnimationEvent e = new AnimationEvent();
			e.functionName = clipEvent;
			clip.AddEvent(e);
		}
		return clip;
	}

	protected void StartPlayer()
	{
		StartGame();
		// The tutorial step is forced to GACHA_COMPLETE after StartGame, so every test starts its
		// screens from that step.
		EvbeDor.Service.Get<TutorialService>().CurrentTutorialStep = TutorialService.TUTORIALSTEP.GACHA_COMPLETE;
	}
}

public class UnitScreenTests : UnitScreenTest
{
	[Fact]
	public void TheUnitListSortsByEachOrderAndKeepsTheAddEntryLast()
	{
		StartPlayer();
		// XP and stat gains are set on some units so the level, HP, attack and recovery orders
		// have values to compare.
		Player.AddUnit(33);
		Player.AddUnit(13).AddXP(2000);
		Player.AddUnit(14).hp_gained = 500;
		Unit drone = Player.AddUnit(101);
		drone.recovery_gained = 100;
		drone.attack_gained = 200;
		UILabel sortLabel = Make<UILabel>("SortLabel");
		UnitDynamicListHandler list = UnitList<UnitDynamicListHandler>(l => Set(l, "m_sortlabel", sortLabel));
		EngineLoop.Step(Frame);

		// One key per OrderType, indexed by its ordinal, so keys[(int)order] is the value that
		// order must sort on, highest first.
		Func<Unit, long>[] keys = { u => u.ID, u => u.GetCurrentLevel(), u => u.GetTotalHP(), u => u.getMetaUnit().RarityTier,
			u => u.getMetaUnit().Cost, u => u.GetTotalAttack(), u => u.GetTotalRecovery() };
		// Eight presses over seven orders: press 7 wraps to order 0, which checks that Sort cycles
		// back to the first order.
		for (int press = 0; press <= 7; press++)
		{
			OrderType order = (OrderType)(press % 7);
			// The label shows the localized prefix, a space and the enum name of the current
			// order.
			Assert.Equal(Text.Get("BM_USL_SORT") + " " + order, sortLabel.text);
			List<Unit> shown = list.ObjectList;
			// The last entry is null, the add entry, and it stays last in every order.
			Assert.Null(shown[shown.Count - 1]);
			List<Unit> units = shown.Take(shown.Count - 1).ToList();
			// Both sides are sorted by ID, so this checks the list holds exactly the player's
			// units whatever the order.
			Assert.Equal(Player.GetAllUnits().Values.OrderBy(u => u.ID), units.OrderBy(u => u.ID));
			for (int i = 1; i < units.Count; i++)
				Assert.True(keys[(int)order](units[i - 1]) >= keys[(int)order](units[i]), order + " at " + i);
			foreach (GameObject item in Items(list))
			{
				UnitScrollListItem row = item.GetComponent<UnitScrollListItem>();
				// Each shown row must hold the same unit object as the list at its own index, so
				// the rows follow the sort.
				Assert.Same(shown[row.CurrentIndex], row.UnitData);
			}
			// Sort moves to the next order for the next pass.
			list.gameObject.SendMessage("Sort");
		}
	}

	[Fact]
	public void TheDetailOpensOnTheTappedUnitAndItsLockKeepsItFromSale()
	{
		StartPlayer();
		Unit first = Player.AddUnit(13);
		Unit tapped = Player.AddUnit(61);
		Player.AddUnit(22);
		// Sixteen stat labels, read by index below.
		UILabel[] info = Labels(16);
		UISprite lockIcon = Make<UISprite>("LockIcon");
		GameObject page = Hidden("Page");
		// The inactive page template carries both the list item and the display it is given.
		Set(page.AddComponent<UnitDetailListItem>(), "m_unitdetaildisplay", page.AddComponent<UnitDetailDisplay>());
		UnitDetailListControl detail = Build<UnitDetailListControl>("Detail", d =>
		{
			Set(d, "m_listitem", page);
			Set(d, "m_unitinfo", Build<UnitDetailInfo>("Info", i => { Set(i, "m_statsDisplay", info); Set(i, "m_star", new GameObject[0]); }));
			// Two page buttons named -1 and 1.
			Set(d, "m_button", new[] { new GameObject("-1"), new GameObject("1") });
			Set(d, "m_lockaction", Make<UIButtonAction>("Lock"));
			Set(d, "m_lock", lockIcon);
			Set(d, "m_dragSnapHandler", Make<DragSnapHandler>("Pages"));
			Set(d, "m_infobox", new GameObject("InfoBox"));
		});
		// A tap in the unit list opens the detail popup (a prefab) and hands it the unit and the order.
		UnitAllControlLayer.VIEW_UNITS.InvokeEvent(tapped, (int)OrderType.NEW);
		EngineLoop.Step(Frame);

		// Index 0 is level over max level, 1 the total HP, and 5 is # with the number the unit was
		// added with.
		Assert.Equal("1/25", info[0].text);
		Assert.Equal(tapped.GetTotalHP().ToString(), info[1].text);
		Assert.Equal("6", info[4].text);
		Assert.Equal("#61", info[5].text);
		// Class names are indexed from class_type 1, so class_type 1 reads Guardian.
		Assert.Equal(new[] { "Guardian", "Striker", "Healer", "Balanced", "Vanguard" }[(int)tapped.class_type - 1], info[8].text);
		Assert.Equal("unlocked_icon", lockIcon.spriteName);
		// SetLock locks the unit on display and swaps the icon.
		detail.gameObject.SendMessage("SetLock");
		Assert.True(tapped.is_locked);
		Assert.Equal("locked_icon", lockIcon.spriteName);

		UnitSellDynamicListHandler sale = UnitList<UnitSellDynamicListHandler>(l => Set(l, "m_sell", true));
		EngineLoop.Step(Frame);
		// In the sale list the locked unit's collider is off, so it cannot be tapped, while the
		// unlocked unit stays tappable.
		Assert.False(ItemOf(sale, tapped).GetComponent<BoxCollider>().enabled);
		Assert.True(ItemOf(sale, first).GetComponent<BoxCollider>().enabled);
		// RemoveUnit refuses a locked unit and leaves it among the player's units.
		Assert.False(Player.RemoveUnit(tapped));
		Assert.Same(tapped, Player.GetUnit(tapped.ID));

		// The enhance and evolve screens unlock the unit they hold with UnitLockDisplay.
		UnitSoloDisplay.unitdata = tapped;
		UISprite soloIcon = Make<UISprite>("SoloLock");
		UnitLockDisplay soloLock = Build<UnitLockDisplay>("SoloLock", l => Set(l, "m_lockDisplay", soloIcon));
		// UnitLockDisplay uses its own sprite names, icon_lock while the unit is locked, and
		// LockDisplay unlocks it.
		Assert.Equal("icon_lock", soloIcon.spriteName);
		soloLock.gameObject.SendMessage("LockDisplay");
		Assert.False(tapped.is_locked);
		Assert.Equal("icon_unlock", soloIcon.spriteName);
		// Once unlocked, the same unit can be removed.
		Assert.True(Player.RemoveUnit(tapped));
	}

	[Fact]
	public void EnhanceSpendsCoinsAndTheMaterialsAndRaisesTheUnit()
	{
		StartPlayer();
		Unit unit = Player.AddUnit(13);
		Unit chip = Player.AddUnit(205);
		Unit drone = Player.AddUnit(101);
		UnitSoloDisplay.unitdata = unit;
		UILabel cost = Make<UILabel>("Cost");
		UnitMaterialList materials = Build<UnitMaterialList>("Materials", m =>
		{
			m.m_width = 0;
			Set(m, "m_costprice", new[] { cost, null });
			Set(m, "m_success", Make<UILabel>("Success"));
		});
		UnitSellDynamicListHandler list = UnitList<UnitSellDynamicListHandler>(null);
		UILabel[] preview = Labels(4);
		UnitSoloNewDisplay after = Build<UnitSoloNewDisplay>("After", d =>
		{
			Set(d, "m_statsDisplay", preview);
			Set(d, "m_diffDisplay", Labels(4));
			Set(d, "m_slider", Slider());
		});
		GameObject levelUp = Hidden("LevelUp");
		UnitEnhanceAnimation_V2 animation = Build<UnitEnhanceAnimation_V2>("Animation", a =>
		{
			Set(a, "m_currentdisplay", Make<UnitStatsDisplay>("Now"));
			Set(a, "m_newDisplay", after);
			Set(a, "m_materialList", materials);
			Set(a, "m_slider", Slider());
			Set(a, "m_lvlAnimation", Make<Animation>("LevelLabel"));
			Set(a, "m_slots", Places(5));
			Set(a, "m_templateObj", new GameObject("Card"));
		}, levelUp.transform);
		GameObject enhanceLayer = new GameObject("EnhanceLayer");
		UnitEnhanceControlLayer enhance = Build<UnitEnhanceControlLayer>("Enhance", e =>
		{
			Set(e, "m_selectedList", materials);
			Set(e, "m_list", list);
			Set(e, "m_limit", 5);
			Set(e, "m_choosebutton", Make<UIButton>("Choose"));
			Set(e, "m_newstats", after);
			Set(e, "m_curstats", Build<UnitSoloDisplay>("Current", d => { Set(d, "m_statsDisplay", new UILabel[0]); Set(d, "m_displayPrefab", false); }));
			Set(e, "m_tframe", Enumerable.Range(0, 5).Select(i => Make<UITexture>("Frame" + i)).ToArray());
			Set(e, "m_attention", new GameObject("Attention"));
			Set(e, "m_enhanceAnimation", animation);
			Set(e, "m_animateLevelup", levelUp);
			Set(e, "m_enhancelayer", enhanceLayer);
		});
		// InitUnitDisplay gives the screen the unit to raise, which is then left out of its
		// material list.
		enhance.InitUnitDisplay(unit);
		EngineLoop.Step(Frame);

		Assert.DoesNotContain(unit, list.ObjectList);
		Tap(ItemOf(list, chip));
		Tap(ItemOf(list, drone));
		// Two materials cost 200 coins, and the preview already shows the level the base exp would
		// give, 8 of 15.
		Assert.Equal("200", cost.text);
		Assert.Equal("8/15", preview[0].text);
		// The drone was picked second, so its pick label reads 2.
		Assert.Equal("2", ItemOf(list, drone).GetComponent<UnitDragContent>().m_label.text);

		// With no coins, Okay changes nothing: exp stays 0, the material stays owned and the
		// level-up layer stays hidden.
		enhance.gameObject.SendMessage("Okay");
		Assert.Equal(0, unit.exp);
		Assert.Same(chip, Player.GetUnit(chip.ID));
		Assert.False(levelUp.activeSelf);

		Player.AddCoins(250);
		enhance.gameObject.SendMessage("Okay");
		// 250 coins less the 200 cost leaves 50, and both materials are used up.
		Assert.Equal(50, Player.GetCoins());
		Assert.Null(Player.GetUnit(chip.ID));
		Assert.Null(Player.GetUnit(drone.ID));
		// 2000 x 1.5 for the chip and 200 x 1.5 for the drone, doubled or raised by half on a lucky roll.
		int level;
		// Each possible exp is paired with the level it must give: 3300 to 8, as in the preview,
		// 4950 to 10 and 6600 to 12.
		Assert.True(new Dictionary<int, int> { { 3300, 8 }, { 4950, 10 }, { 6600, 12 } }.TryGetValue(unit.exp, out level), "exp " + unit.exp);
		Assert.Equal(level, unit.level);
		Assert.True(unit.hp_gained > 0 && unit.attack_gained > 0);
		// On success the level-up layer opens and the enhance layer closes.
		Assert.True(levelUp.activeSelf);
		Assert.False(enhanceLayer.activeSelf);
	}

	[Fact]
	public void EvolveSpendsTheMaterialsAndTurnsTheUnitIntoItsNextForm()
	{
		StartPlayer();
		Unit spark = Player.AddUnit(13);
		// XP and coins are added before evolving; after the change the test expects level 1 and
		// exp 0.
		spark.AddXP(12000);
		Player.AddCoins(10000);
		UnitSoloDisplay.unitdata = spark;
		UILabel[] counts = Labels(2);
		UnitEvolutionMaterialList needs = Build<UnitEvolutionMaterialList>("Needs", m => Set(m, "m_slots",
			counts.Select(c => Build<UnitEvolveMaterial>("Slot", s => Set(s, "m_itemcount", c)).gameObject).ToArray()));
		GameObject mergeLayer = Hidden("MergeLayer");
		UILabel rarity = Make<UILabel>("Rarity");
		// The robot display sits under the merge layer and writes the evolved unit's rarity to its
		// label.
		Transform robot = Build<UnitAnimationDisplay>("Robot", d => Set(d, "m_label", rarity), mergeLayer.transform).transform;
		// A material fades in (clip event Move: ready), flies to the robot and bounces (EndAnimation).
		GameObject chip = Hidden("Chip");
		Animation clips = chip.AddComponent<Animation>();
		clips.AddClip(Clip("fade", "Move"), "1_whitealpha_in");
		clips.AddClip(Clip("bounce", "EndAnimation"), "2_bounce_in");
		UnitEvolveMatAnim material = chip.AddComponent<UnitEvolveMatAnim>();
		Set(material, "m_portrait", Child<UITexture>(chip.transform, "Portrait"));
		Set(material, "m_animation", clips);
		Set(material, "m_target", robot);
		Set(material, "m_timeInterval", 0.3f);
		UnitEvolveAnimation_V2 merge = Build<UnitEvolveAnimation_V2>("Merge", a =>
		{
			Set(a, "m_evomatList", needs);
			Set(a, "m_slots", Places(5));
			Set(a, "m_templateObj", chip);
		}, mergeLayer.transform);
		// The evolve popup: a camera with its clip for each count of materials (2 to 5), and the
		// unit's clip for each.
		GameObject popup = Hidden("UnitEvolvePopUp");
		Animation unitClips = Child<Animation>(popup.transform, "Unit");
		string[] unitClipNames = new string[4];
		GameObject[] cameras = new GameObject[4];
		// Index i is for i + 2 materials, matching unit_2 to unit_5 and camera_2 to camera_5; the
		// cameras start hidden.
		for (int i = 0; i < 4; i++)
		{
			unitClipNames[i] = "unit_" + (i + 2);
			unitClips.AddClip(Clip(unitClipNames[i]), unitClipNames[i]);
			Animation camera = Child<Animation>(popup.transform, "Camera" + (i + 2));
			camera.clip = Clip("camera_" + (i + 2));
			// Each camera clip is both the default clip and added under its own name, so it plays
			// whether started by default or by name.
			camera.AddClip(camera.clip, camera.clip.name);
			cameras[i] = camera.gameObject;
			cameras[i].SetActive(false);
		}
		UnitEvolveAnimationPanel panel = popup.AddComponent<UnitEvolveAnimationPanel>();
		Set(panel, "m_cameras", cameras);
		Set(panel, "m_clipname", unitClipNames);
		Set(panel, "m_unitanim", unitClips);
		Set(panel, "m_parent", unitClips.transform);
		Content("Popup/UnitEvolvePopUp", popup);
		GameObject evolveLayer = new GameObject("EvolveLayer");
		UnitEvolve evolve = Build<UnitEvolve>("Evolve", e =>
		{
			Set(e, "m_evolveMatList", needs);
			Set(e, "m_animationlayer", mergeLayer);
			Set(e, "m_evolvelayer", evolveLayer);
			Set(e, "m_animate", merge);
		});
		// Red Core, then Red Chip.
		Assert.Equal("0 / 1", counts[0].text);
		Assert.Equal("0 / 2", counts[1].text);

		// With no materials held, Evolve leaves the merge layer hidden and unit_id at 13.
		evolve.gameObject.SendMessage("Evolve");
		Assert.False(mergeLayer.activeSelf);
		Assert.Equal(13u, spark.unit_id);

		// 3 of item 1 and 1 of item 2; after evolving, 3 − 2 leaves 1 of item 1 and 1 − 1 removes
		// item 2, so item 1 is the need of 2 and item 2 the need of 1.
		Player.AddEvolutionItem(1, 3);
		Player.AddEvolutionItem(2, 1);
		evolve.gameObject.SendMessage("Evolve");
		Assert.True(mergeLayer.activeSelf);
		Assert.False(evolveLayer.activeSelf);

		// The materials land and fly to the robot; the popup's camera and unit clips play and the
		// robot shows the unit evolved.
		Assert.True(EngineLoop.StepUntil(() => spark.unit_id == 14u, Frame, 150));
		Assert.Equal(1, spark.level);
		Assert.Equal(0, spark.exp);
		Assert.Equal(1, Player.GetEvolutionItemFromInventory(1).amount);
		Assert.Null(Player.GetEvolutionItemFromInventory(2));
		// The evolved form is recorded as possessed, and the robot label shows its rarity.
		Assert.Equal(UnitKnowledgeType.Possess, Player.GetPlayerUnitKnowledge(14));
		Assert.Equal("Uncommon", rarity.text);
	}

	[Fact]
	public void SellRemovesThePickedUnitsAndPaysForThem()
	{
		StartPlayer();
		Unit spark = Player.AddUnit(13);
		Unit sparkII = Player.AddUnit(14);
		sparkII.AddXP(400);
		Unit kept = Player.AddUnit(22);
		UILabel price = Make<UILabel>("Price");
		UILabel picks = Make<UILabel>("Picks");
		UnitSellList selected = Build<UnitSellList>("Selected", l => { l.m_width = 0; Set(l, "m_salePrice", new[] { price, null }); });
		UnitSellDynamicListHandler list = UnitList<UnitSellDynamicListHandler>(l => Set(l, "m_sell", true));
		GameObject done = Hidden("Done");
		UnitSellControlLayer sell = Build<UnitSellControlLayer>("Sell", c =>
		{
			Set(c, "m_selectedList", selected);
			Set(c, "m_sellList", list);
			Set(c, "m_limit", 10);
			Set(c, "m_unitCount", picks);
			Set(c, "m_sellDoneLayer", done);
		});
		EngineLoop.Step(Frame);

		Tap(ItemOf(list, spark));
		Tap(ItemOf(list, sparkII));
		// Tapping kept twice picks it and then drops it, leaving two picks out of the limit of 10.
		Tap(ItemOf(list, kept));
		Tap(ItemOf(list, kept));
		Assert.Equal("2/10", picks.text);
		// level x 50 x rarity: 1 x 50 x 1 and 3 x 50 x 2
		Assert.Equal("350", price.text);
		// SellConfirm pays the price shown and removes the sold units.
		sell.gameObject.SendMessage("SellConfirm");

		// Coins equal the price, so the player held none before the sale.
		Assert.Equal(350, Player.GetCoins());
		Assert.Null(Player.GetUnit(spark.ID));
		Assert.Null(Player.GetUnit(sparkII.ID));
		Assert.Same(kept, Player.GetUnit(kept.ID));
		Assert.True(done.activeSelf);
		// The sell list keeps only the unsold unit and, unlike the main unit list, has no null add
		// entry.
		Assert.Equal(new[] { kept }, list.ObjectList);
	}

	[Fact]
	public void TheAddEntryBuysUnitInventorySpaceForPremiumCurrency()
	{
		StartPlayer();
		Player.AddUnit(13);
		Player.AddPremiumCurrency(1);
		UILabel count = Make<UILabel>("Count");
		UnitDynamicListHandler list = UnitList<UnitDynamicListHandler>(l => Set(l, "m_countlabel", count));
		Build<UnitAllControlLayer>("Units", c => Set(c, "m_list", list));
		EngineLoop.Step(Frame);
		ShopService shop = EvbeDor.Service.Get<ShopService>();
		// One unit against a cap of 50.
		Assert.Equal("1/50", count.text);

		// The entry asks the shop for its confirmation popup, whose Buy button makes the purchase.
		Tap(Items(list).Last());
		// The purchase spends the one premium currency held and raises the cap by 5, from 50 to
		// 55, which the count label then shows.
		ThenPopup(() => Call(shop, "PurchaseUnitInventoryCapacity"));
		Assert.Equal(0, Player.premium_currency);
		Assert.Equal(55, Player.GetTotalUnitInventoryCapacityCap());
		Assert.Equal("1/55", count.text);

		// With no premium currency left, the second purchase changes neither the balance nor the
		// cap.
		Tap(Items(list).Last());
		ThenPopup(() => Call(shop, "PurchaseUnitInventoryCapacity"));
		Assert.Equal(0, Player.premium_currency);
		Assert.Equal(55, Player.GetTotalUnitInventoryCapacityCap());
	}

	[Fact]
	public void TheCodexShowsOwnedUnitsInColourSeenOnesGreyAndHidesTheRest()
	{
		StartPlayer();
		Player.AddUnit(13);
		Player.SetPlayerUnitKnowledge(22, UnitKnowledgeType.Seen);
		CodexUnitDynamicListHandler codex = UnitList<CodexUnitDynamicListHandler, CodexUnitScrollListItem, CodexUnitDragContent>(null, "m_label");
		// The codex popup has its list filled when it opens.
		codex.gameObject.SendMessage("Refresh");

		// Items are keyed by meta unit ID, and ToDictionary throws if two items show the same
		// unit.
		Dictionary<uint, GameObject> items = Items(codex).ToDictionary(i => i.GetComponent<CodexUnitScrollListItem>().m_MUnit.ID);
		// The four lowest IDs shown include 14, which is neither owned nor seen, so the codex
		// lists unknown units too.
		Assert.Equal(new uint[] { 7, 13, 14, 22 }, items.Keys.OrderBy(id => id).Take(4));
		// The number is zero-padded to four digits.
		Assert.Equal("No. 0013", items[13].GetComponentInChildren<UILabel>().text);
		// Owned units are white and seen units grey.
		Assert.Equal(Color.white, items[13].GetComponentInChildren<UITexture>().color);
		Assert.Equal(Color.grey, items[22].GetComponentInChildren<UITexture>().color);
		Func<uint, Texture> shown = id => items[id].GetComponentInChildren<UITexture>().mainTexture;
		Func<uint, Texture> thumbnail = id => ((MUnit)GameUtility.GetMetaManager().GetMetaObject(id, "unit_stats")).GetIconThumbnailTexture();
		Assert.Same(thumbnail(13), shown(13));
		Assert.Same(thumbnail(22), shown(22));
		// Unit 14 has a thumbnail, yet its item shows another texture, so an unknown unit's
		// picture is hidden.
		Assert.NotSame(thumbnail(14), shown(14));
		Assert.NotNull(thumbnail(14));
	}

	/// <summary>
	/// An NGUI slider with a Fill sprite as its foreground, set as the UnitSlider's exp bar.
	/// </summary>
	static UnitSlider Slider()
	{
		UISlider bar = Make<UISlider>("Bar");
		bar.foreground = Child<UISprite>(bar, "Fill").transform;
		return Build<UnitSlider>("Slider", s => Set(s, "m_expBar", bar));
	}
}

/*
 * Drives the squad screens on a started player who holds five units. SquadEditControl turns taps
 * into a pick order that Confirm stores. The slot choice list fills the one formation slot that
 * SQUAD_EDIT_SELECT names. SquadEditHandler shows a page per formation and fires SQUAD_EDIT_CLOSE
 * on cancel. Each test compares Player.formations with five-entry ID lists from Squad after each
 * step, and reads the labels and active flags the screens set.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class SquadTests : UnitScreenTest
{
	// Level 1 allows a squad cost of 20.
	Unit m_spark, m_blaze, m_scout, m_blazeX, m_sparkII;

	/// <summary>
	/// Gives the player five units in a fixed order, kept in fields so each test can pick them,
	/// compare them and find their items by reference through ItemOf.
	/// </summary>
	void AddUnits()
	{
		m_spark = Player.AddUnit(13);
		m_blaze = Player.AddUnit(61);
		m_scout = Player.AddUnit(33);
		m_blazeX = Player.AddUnit(62);
		m_sparkII = Player.AddUnit(14);
	}

	/// <summary>
	/// A formation is five unit IDs with 0 for an empty slot, so a null argument becomes 0 and the
	/// list is padded with zeros; more than five units are kept as given, not cut.
	/// </summary>
	List<int> Squad(params Unit[] units)
	{
		List<int> ids = units.Select(u => u == null ? 0 : (int)u.ID).ToList();
		while (ids.Count < 5)
			ids.Add(0);
		return ids;
	}

	[Fact]
	public void SquadEditPutsThePicksInOrderWithTheFirstAsLeaderWithinTheCostCap()
	{
		StartPlayer();
		AddUnits();
		UILabel cost = Make<UILabel>("Cost");
		GameObject squadPage = Hidden("SquadPage");
		// The squad edit list has its own item and drag content scripts, and its drag content
		// label shows each unit's pick number.
		SquadEditDynamicListHandler list = UnitList<SquadEditDynamicListHandler, SquadEditScrollListItem, SquadEditDragContent>(null);
		SquadEditControl edit = Build<SquadEditControl>("Edit", e =>
		{
			// Five slot objects from Slot, each with Portrait and Frame textures, match the limit
			// of five picks.
			Set(e, "m_squad", Enumerable.Range(0, 5).Select(i => Slot(i)).ToArray());
			Set(e, "m_limit", 5);
			Set(e, "m_teamcap", cost);
			Set(e, "m_screen1", squadPage);
		});
		EngineLoop.Step(Frame);

		Tap(ItemOf(list, m_blaze));
		Tap(ItemOf(list, m_spark));
		Tap(ItemOf(list, m_scout));
		// After three picks the cost label reads the localized prefix, then the picked cost over
		// the cap of 20.
		Assert.Equal(Text.Get("BM_SQUAD_SELECT_COST") + "18/20", cost.text);
		Tap(ItemOf(list, m_spark));
		// Dropping spark, the second pick, renumbers the rest, so scout moves from third to
		// second.
		Assert.Equal("2", ItemOf(list, m_scout).GetComponent<DragContent>().m_label.text);
		Tap(ItemOf(list, m_blazeX));
		// The picks are now blaze, scout and blazeX, and the test expects Confirm to leave the
		// formation all empty, so these picks are not stored.
		edit.gameObject.SendMessage("Confirm");
		Assert.Equal(Squad(), Player.formations[Player.curr_formation_id]);

		Tap(ItemOf(list, m_scout));
		// With scout dropped, Confirm stores the picks in tap order with blaze as leader, hides
		// the edit screen and shows the squad page.
		edit.gameObject.SendMessage("Confirm");
		Assert.Equal(Squad(m_blaze, m_blazeX), Player.formations[Player.curr_formation_id]);
		Assert.True(squadPage.activeSelf);
		Assert.False(edit.gameObject.activeSelf);
	}

	[Fact]
	public void ASlotTakesTheChosenUnitWithinTheCostCapAndTheLeaderSlotIsNeverEmptied()
	{
		StartPlayer();
		AddUnits();
		Player.ChangeFormation(0, Squad(m_spark, m_blaze));
		Build<SquadControlLayer>("Choice", c => Set(c, "m_backbutton", new GameObject("Back")));
		SquadDynamicListHandler list = UnitList<SquadDynamicListHandler, SquadScrollListItem, SquadDragContent>(null);
		EngineLoop.Step(2, Frame);
		// The first active item is the clear entry, which holds no unit; four items show in all
		// for five units, two of them already in formation 0.
		GameObject clear = Items(list)[0];
		Assert.Null(Get<object>(clear.GetComponent<DragContent>(), "m_objectData"));
		Assert.Equal(4, Items(list).Count);

		// A tapped slot on the squad page opens this choice and names the slot.
		SquadEditHandler.SQUAD_EDIT_SELECT.InvokeEvent(2, true);
		Tap(ItemOf(list, m_scout));
		Assert.Equal(Squad(m_spark, m_blaze, m_scout), Player.formations[0]);
		Assert.True(m_scout.isInSquad);

		SquadEditHandler.SQUAD_EDIT_SELECT.InvokeEvent(0, true);
		// Slot 0 is the leader: blazeX is refused there and the formation stays the same, while
		// sparkII replaces spark and spark leaves the squad.
		Tap(ItemOf(list, m_blazeX));
		Assert.Equal(Squad(m_spark, m_blaze, m_scout), Player.formations[0]);
		Tap(ItemOf(list, m_sparkII));
		Assert.Equal(Squad(m_sparkII, m_blaze, m_scout), Player.formations[0]);
		Assert.False(m_spark.isInSquad);
		// Clearing the leader slot is ignored.
		Tap(clear);
		Assert.Equal(Squad(m_sparkII, m_blaze, m_scout), Player.formations[0]);

		SquadEditHandler.SQUAD_EDIT_SELECT.InvokeEvent(1, true);
		// A non-leader slot does clear, and the gap stays at index 1 instead of the later units
		// moving up.
		Tap(clear);
		Assert.Equal(Squad(m_sparkII, null, m_scout), Player.formations[0]);
	}

	[Fact]
	public void TheSquadPagePicksTheActiveSquadAndClosesOnlyWithLeaders()
	{
		StartPlayer();
		AddUnits();
		Player.ChangeFormation(0, Squad(m_spark, m_blaze));
		Player.ChangeFormation(1, Squad(m_scout));
		UILabel title = Make<UILabel>("Title");
		DragSnapHandler pages = Make<DragSnapHandler>("Pages");
		SquadNode card = Child<SquadNode>(pages, "Card");
		Set(card, "m_cost", Child<UILabel>(card, "Cost"));
		Set(card, "m_leaderName", Child<UILabel>(card, "Leader"));
		GameObject dots = new GameObject("Dots");
		// Five dots named 1 to 5 under the dotted scroll.
		for (int i = 1; i <= 5; i++)
			Child<UISprite>(dots.transform, i.ToString());
		SquadEditHandler squads = Build<SquadEditHandler>("Squads", h =>
		{
			Set(h, "m_top", new GameObject("Top"));
			Set(h, "m_screen1", new GameObject("Screen1"));
			Set(h, "m_screen2", new GameObject("Screen2"));
			Set(h, "m_dotted_scroll", dots);
			Set(h, "m_squadNode", card.gameObject);
			Set(h, "m_drag_handler", pages);
			Set(h, "m_buttons", new[] { new GameObject("Edit"), new GameObject("Back"), new GameObject("Done") });
			Set(h, "m_squadlabel", title);
		});
		int closed = 0;
		GalnovoAction onClose = d => closed++;
		SquadEditHandler.SQUAD_EDIT_CLOSE += onClose;
		EngineLoop.Step(Frame);

		// The test expects five active cards, one per formation, in formation order.
		List<SquadNode> cards = pages.GetComponentsInChildren<SquadNode>().Where(n => n.gameObject.activeSelf).ToList();
		Assert.Equal(5, cards.Count);
		Assert.Equal("10/20", Get<UILabel>(cards[0], "m_cost").text);
		Assert.Equal(Text.Get(m_scout.getMetaUnit().UnitName), Get<UILabel>(cards[1], "m_leaderName").text);
		// The title counts formations from 1, so formation 0 shows as team 1.
		Assert.Equal(Text.Get("BM_SQUAD_TEAMNUM") + " 1", title.text);

		// The target page is named by the object's name, and the switch is not immediate, so the
		// test steps up to 60 frames for curr_formation_id to become 1.
		squads.gameObject.SendMessage("OnSquadShift", new GameObject("1"));
		Assert.True(EngineLoop.StepUntil(() => Player.curr_formation_id == 1, Frame, 60));
		Assert.Equal(Text.Get("BM_SQUAD_TEAMNUM") + " 2", title.text);
		squads.gameObject.SendMessage("OnSquadCancel", new GameObject("Close"));
		Assert.Equal(1, closed);
		// Every stored formation has a leader, so cancel closes once, and the units of formations
		// 0 and 1 are all marked as in a squad.
		Assert.True(m_spark.isInSquad && m_blaze.isInSquad && m_scout.isInSquad);

		// Formation 2 now has sparkII in slot 1 but no leader, so cancel does not close and the
		// count stays 1.
		Player.ChangeFormation(2, Squad(null, m_sparkII));
		squads.gameObject.SendMessage("OnSquadCancel", new GameObject("Close"));
		Assert.Equal(1, closed);
		// The close event is static, so the handler is removed to keep it from counting in later
		// tests.
		SquadEditHandler.SQUAD_EDIT_CLOSE -= onClose;
	}

	/// <summary>
	/// Builds one squad slot object for m_squad, with Portrait and Frame textures as its children.
	/// </summary>
	static GameObject Slot(int i)
	{
		GameObject slot = new GameObject("Slot" + i);
		Child<UITexture>(slot.transform, "Portrait");
		Child<UITexture>(slot.transform, "Frame");
		return slot;
	}
}

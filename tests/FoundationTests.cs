using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class FoundationTests : EngineTest
{
	/// <summary>
	/// Writes each enter and exit into a list shared with the test, so the order of callbacks
	/// across state changes can be compared in one assert.
	/// </summary>
	class LoggingState : InstFiniteState
	{
		readonly List<string> m_log;
		public LoggingState(int id, InstFSMManager fsm, List<string> log) : base(id, fsm) { m_log = log; }
		public override void onEnterState() { m_log.Add("enter " + GetId()); }
		public override void onExitState() { m_log.Add("exit " + GetId()); }
	}

	[Fact]
	public void StateMachineExitsTheOldStateBeforeEnteringTheNewAndRejectsUnknownIds()
	{
		var log = new List<string>();
		var fsm = new InstFSMManager(2);
		fsm.AddState(new LoggingState(0, fsm, log));
		fsm.AddState(new LoggingState(1, fsm, log));
		fsm.AddState(new LoggingState(5, fsm, log));
		Assert.Null(fsm.GetCurrentState());

		fsm.ChangeState(0);
		fsm.ChangeState(1);
		// Changing to the state that is already current still runs its exit and then its enter,
		// which gives "exit 1", "enter 1" in the log, and the previous id then equals the current
		// one, 1.
		fsm.ChangeState(1);
		// Id 7 was never added, so the change does nothing: the log gets no entry and the current
		// state stays 1.
		fsm.ChangeState(7);

		Assert.Equal(new[] { "enter 0", "exit 0", "enter 1", "exit 1", "enter 1" }, log);
		Assert.Equal(1, fsm.GetCurrentStateId());
		Assert.Equal(1, fsm.GetPreviousStateId());
		Assert.Null(fsm.GetState(5));
	}

	[Fact]
	public void RotateWidgetTurnsOncePerSecondAndResetsToZero()
	{
		var widget = new GameObject("spinner").AddComponent<RotateWidget>();
		EngineLoop.Step(8, 1f / 32f);   // the eighth frame turns by 7/32 of a turn, about the -z axis
		// 7/32 of 360 degrees is 78.75; a turn that size about -z reads back as Euler z 281.25,
		// compared to one decimal place.
		Assert.Equal(360f - 7f / 32f * 360f, widget.transform.localRotation.eulerAngles.z, 1);

		widget.Reset();
		EngineLoop.Step(4, 1f / 32f);
		Assert.Equal(0f, widget.transform.localRotation.eulerAngles.z, 3);
	}

	[Fact]
	public void DontDestoryKeepsItsObjectAcrossALevelLoad()
	{
		var kept = new GameObject("kept");
		kept.AddComponent<DontDestory>();
		var dropped = new GameObject("dropped");

		Application.LoadLevelAsync("HQuestScene");
		EngineLoop.Step(2, Frame);

		// The engine's equality on objects reports a destroyed object as null, so these asserts
		// tell kept from dropped.
		Assert.True(kept != null);
		Assert.True(dropped == null);
		Assert.Equal("HQuestScene", Application.loadedLevelName);
	}
}

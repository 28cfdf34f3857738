/*
 * Runs coroutine task groups on one owner component and records their progress in a shared log.
 * Linked and series groups run their jobs one after another. A parallel group starts all its jobs
 * at once. Single tasks can be killed or paused.
 */
using System.Collections;
using System.Collections.Generic;
using EvbeDor;
using UnityEngine;
using Xunit;

public class TaskTests : EngineTest
{
	readonly List<string> m_log = new List<string>();
	readonly MonoBehaviour m_owner = new GameObject("owner").AddComponent<DontDestory>();

	/// <summary>
	/// Logs start, waits one frame for each yield up to the given count, then logs end; a job of 0
	/// frames ends in the frame it starts.
	/// </summary>
	IEnumerator Job(string name, int frames)
	{
		m_log.Add(name + " start");
		for (int i = 0; i < frames; i++)
			yield return null;
		m_log.Add(name + " end");
	}

	[Fact]
	public void LinkedAndSeriesTasksRunOneAfterAnother()
	{
		var linked = new LinkListTask(m_owner);
		linked.addTask(Job("a", 2));
		linked.addTask(Job("b", 1));
		var series = new SeriesTasks(m_owner);
		series.addTask(Job("c", 1));
		series.addTask(Job("d", 1));

		linked.Start();
		EngineLoop.StepUntil(() => !linked.Running, Frame, 20);
		series.Start();
		EngineLoop.StepUntil(() => !series.Running, Frame, 20);

		// The series group starts only after the linked group stops, so all eight entries come in
		// strict order.
		Assert.Equal(new[] { "a start", "a end", "b start", "b end", "c start", "c end", "d start", "d end" }, m_log);
	}

	[Fact]
	public void ParallelTasksStartTogetherAndFinishWhenTheLongestEnds()
	{
		var parallel = new ParallelTasks(m_owner);
		parallel.addTask(Job("long", 5));
		parallel.addTask(Job("short", 1));
		bool done = false;
		Task.Create(m_owner, Wait(parallel, () => done = true));

		// After three frames the one-frame job has ended but the five-frame job has not, so Wait,
		// which yields on UntilDone, has not yet set done.
		EngineLoop.Step(3, Frame);
		Assert.Equal(new[] { "long start", "short start", "short end" }, m_log);
		Assert.False(done);

		EngineLoop.StepUntil(() => done, Frame, 20);
		Assert.Equal("long end", m_log[3]);
	}

	IEnumerator Wait(ParallelTasks tasks, System.Action then)
	{
		tasks.Start();
		yield return tasks.UntilDone;
		then();
	}

	[Fact]
	public void AKilledTaskStopsAndAPausedOneWaits()
	{
		var killed = Task.Create(m_owner, Job("killed", 10));
		var paused = Task.Create(m_owner, Job("paused", 1));
		paused.Pause();
		EngineLoop.Step(2, Frame);
		killed.Kill();
		// Twelve more frames would be enough to finish a ten-frame job, so the missing end entry
		// shows the kill stopped it; the paused one-frame job is still running.
		EngineLoop.Step(12, Frame);

		Assert.False(killed.Running);
		Assert.True(paused.Running);
		Assert.DoesNotContain("killed end", m_log);
		paused.UnPause();
		EngineLoop.StepUntil(() => !paused.Running, Frame, 5);
		Assert.Contains("paused end", m_log);
	}
}

// A task that runs its tasks one after another, in the order they were added.
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using EvbeDor;

/// <summary>
/// Each task starts as soon as the one before it ends, in the same frame. Pause, UnPause and Kill
/// pass on to the task that is running.
/// </summary>
public class SeriesTasks : Task
{
    private List<Task> m_tasks = new List<Task>();

    public SeriesTasks(MonoBehaviour monoClass)
        : base(monoClass)
    {
    }

    public void addTask(Task task)
    {
        if (task != null)
        {
            m_tasks.Add(task);
        }
    }

    public void addTask(IEnumerator coroutine)
    {
        if (coroutine != null)
        {
            m_tasks.Add(new Task(m_monoClass, coroutine));
        }
    }

    protected override IEnumerator DoTask()
    {
        foreach (Task task in m_tasks)
        {
            if (!m_running)
            {
                yield break;
            }
            task.Start();
            while (task.Running)
            {
                if (!m_running)
                {
                    task.Kill();
                    yield break;
                }
                if (m_paused)
                {
                    task.Pause();
                }
                else
                {
                    task.UnPause();
                }
                yield return null;
            }
        }
        m_running = false;
    }
}

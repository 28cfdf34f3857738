// A task that runs its tasks all at once and ends when the last of them ends.
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using EvbeDor;

/// <summary>
/// Tasks added here are started by Start (a task that is already started keeps running). Pause,
/// UnPause and Kill pass on to the tasks still running.
/// </summary>
public class ParallelTasks : Task
{
    private List<Task> m_tasks = new List<Task>();

    public ParallelTasks(MonoBehaviour monoClass)
        : base(monoClass)
    {
    }

    public int taskCnt
    {
        get { return m_tasks.Count; }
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
            task.Start();
        }

        while (m_running)
        {
            bool anyRunning = false;
            foreach (Task task in m_tasks)
            {
                if (task.Running)
                {
                    anyRunning = true;
                    if (m_paused)
                    {
                        task.Pause();
                    }
                    else
                    {
                        task.UnPause();
                    }
                }
            }
            if (!anyRunning)
            {
                m_running = false;
                yield break;
            }
            yield return null;
        }

        // Killed: the tasks still running are killed too.
        foreach (Task task in m_tasks)
        {
            if (task.Running)
            {
                task.Kill();
            }
        }
    }
}

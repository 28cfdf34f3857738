// One link of a LinkListTask: a task and the link that runs after it.
using System.Collections;
using UnityEngine;

namespace EvbeDor
{
    /// <summary>
    /// Wraps a Task; LinkListTask starts next when this one stops running.
    /// </summary>
    public class LinkTask
    {
        private Task m_task;
        public LinkTask next;

        public LinkTask(Task task)
        {
            m_task = task;
        }

        public LinkTask(MonoBehaviour monoClass, IEnumerator coroutine)
        {
            m_task = new Task(monoClass, coroutine);
        }

        public bool Running
        {
            get { return m_task.Running; }
        }

        public void setNext(LinkTask linkTask)
        {
            next = linkTask;
        }

        public void Start()
        {
            m_task.Start();
        }

        public void Kill()
        {
            m_task.Kill();
        }

        public void Pause()
        {
            m_task.Pause();
        }

        public void UnPause()
        {
            m_task.UnPause();
        }
    }
}

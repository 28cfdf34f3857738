// A coroutine that can be started, paused, killed and waited for (UntilDone), run by the engine.
using System;
using System.Collections;
using UnityEngine;

namespace EvbeDor
{
    /// <summary>
    /// The coroutine runs on m_monoClass through StartCoroutine; Task.Create(coroutine) uses a
    /// hidden runner kept across level loads. Running is true from Start until the coroutine ends
    /// or Kill is called; a paused task skips frames. An exception in the coroutine is logged and
    /// ends the task. A task starts once: Start on a started task does nothing.
    /// </summary>
    public class Task
    {
        public class Runner : MonoBehaviour
        {
        }

        private static Runner s_runner;

        protected MonoBehaviour m_monoClass;
        protected bool m_running;
        protected bool m_paused;
        private bool m_started;
        private IEnumerator m_coroutine;

        public Task(MonoBehaviour monoClass)
        {
            m_monoClass = monoClass != null ? monoClass : HiddenRunner;
        }

        public Task(MonoBehaviour monoClass, IEnumerator coroutine, bool autoStart = false)
            : this(monoClass)
        {
            m_coroutine = coroutine;
            if (autoStart)
            {
                Start();
            }
        }

        public static Task Create(IEnumerator coroutine)
        {
            return new Task(HiddenRunner, coroutine, true);
        }

        public static Task Create(MonoBehaviour monoClass, IEnumerator coroutine, bool autoStart = true)
        {
            return new Task(monoClass, coroutine, autoStart);
        }

        static MonoBehaviour HiddenRunner
        {
            get
            {
                if (s_runner == null)
                {
                    GameObject go = new GameObject("TaskRunner");
                    UnityEngine.Object.DontDestroyOnLoad(go);
                    s_runner = go.AddComponent<Runner>();
                }
                return s_runner;
            }
        }

        public bool Running
        {
            get { return m_running; }
        }

        /// <summary>
        /// Yield this to wait until the task is no longer running.
        /// </summary>
        public Coroutine UntilDone
        {
            get { return m_monoClass.StartCoroutine(WaitUntilDone()); }
        }

        public virtual void Start()
        {
            if (m_started)
            {
                return;
            }
            m_started = true;
            m_running = true;
            m_monoClass.StartCoroutine(DoTask());
        }

        public void Kill()
        {
            m_running = false;
            m_paused = false;
        }

        public void Pause()
        {
            m_paused = true;
        }

        public void UnPause()
        {
            m_paused = false;
        }

        protected virtual IEnumerator DoTask()
        {
            while (m_running)
            {
                if (m_paused)
                {
                    yield return null;
                    continue;
                }
                bool moved = false;
                try
                {
                    moved = m_coroutine != null && m_coroutine.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogError(e.ToString());
                }
                if (!moved)
                {
                    m_running = false;
                    yield break;
                }
                yield return m_coroutine.Current;
            }
        }

        IEnumerator WaitUntilDone()
        {
            while (m_running)
            {
                yield return null;
            }
        }
    }
}

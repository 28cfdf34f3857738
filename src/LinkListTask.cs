/*
 * A Task that runs a singly linked chain of LinkTask nodes one at a time in first-in-first-out
 * order. The addTask overloads wrap a Task or coroutine in a node, or append a given node or
 * another list's whole chain, at the tail. DoTask checks the current node every frame: it passes
 * the list's pause state to a running node, and when the node stops it unlinks it and starts the
 * next. The list stops after the last node, or kills the running node if m_running is cleared from
 * outside. Finished nodes are dropped and m_current stays on the last one, so a finished list
 * cannot replay its chain.
 */
using UnityEngine;
using System.Collections;
using EvbeDor;

/// <summary>
/// 連結リスト。
/// 非同期実行用の命令first-in-first-outを実装します。
/// 繰り返す処理には向いていないので注意。
/// </summary>
public class LinkListTask : Task
{
    // current task
    private LinkTask m_current;

    // last task
    private LinkTask m_tail;


    /// <summary>
    /// コンストラクタ
    /// </summary>
    /// <param name="monoClass">MonoBehaviorのinstance。</param>
    public LinkListTask(MonoBehaviour monoClass)
        : base(monoClass)
    {
        m_current = null;
        m_tail = null;
    }

    /// <summary>
    /// 参照を返す。
    /// </summary>
    public LinkTask current
    {
        get { return m_current; }
    }
    /// <summary>
    /// 参照を返す。
    /// </summary>
    public LinkTask tail
    {
        get { return m_tail; }
    }

    /// <summary>
    /// タスクが登録されているかどうか。
    /// </summary>
    public bool isEmpty
    {
        // Both ends are null only before anything is added; after a run m_current still holds the
        // last node, so the list is not reported empty.
        get { return (m_current == m_tail) && (m_tail == null); }
    }

    /// <summary>
    /// Task.Start()より呼び出されます。
    /// 継承先クラスで動作タスクを記述して下さい。
    /// </summary>
    public override void Start()
    {
        m_running = true;

        m_monoClass.StartCoroutine(DoTask());
    }
    /// <summary>
    /// 動作タスク。
    /// </summary>
    protected override IEnumerator DoTask()
    {
        // A list with no nodes finishes at once without waiting a frame.
        if (m_current == null)
        {
            m_running = false;
            yield break;
        }

        m_current.Start();

        while (m_running)
        {
            // タスクの実行中の処理
            if (m_current.Running)
            {
                // Pause state is forwarded every frame, so Pause or UnPause repeats while the
                // state holds.
                if (m_paused)
                {
                    m_current.Pause();
                }
                else
                {
                    m_current.UnPause();
                }
            }
            else
            {
                // この部分は実行させない
                if (m_paused)
                {
                }
                // 最終タスクの終了でない場合の処理
                else if (m_current.next != null)
                {
                    // Unlinking the finished node leaves no way back to it, and the next node
                    // starts in the same frame.
                    LinkTask previous = m_current;
                    m_current = m_current.next;
                    previous.next = null;
                    m_current.Start();
                }
                // 最終タスクの終了
                else
                {
                    m_running = false;
                }
            }
            yield return null;
        }

        // Reached with a running node only when m_running was cleared while that node worked; it
        // is killed and given one frame.
        if (m_current.Running)
        {
            m_current.Kill();
            yield return null;
        }
    }


    /// <summary>
    /// タスクを一つ追加します。
    /// </summary>
    /// <param name="task">追加したいタスク。</param>
    public void addTask(EvbeDor.Task task)
    {
        if (task == null)
        {
            return;
        }

        LinkTask linkTask = new LinkTask(task);

        if (m_tail != null)
        {
            // Nodes link through setNext, so the new node becomes reachable from the current chain
            // before the tail moves.
            m_tail.setNext(linkTask);
            m_tail = linkTask;
        }
        else
        {
            m_current = linkTask;
            m_tail = linkTask;
        }
    }
    /// <summary>
    /// リンクタスクを追加します。
    /// </summary>
    /// <param name="linkListTask">追加したいリンクタスク。</param>
    public void addTask(LinkListTask linkListTask)
    {
        // The other list's nodes are linked in, not copied, so both lists share them from here on.
        if (linkListTask == null || linkListTask.isEmpty)
        {
            return;
        }

        if (m_tail != null)
        {
            m_tail.setNext(linkListTask.current);
            m_tail = linkListTask.tail;
        }
        else
        {
            m_current = linkListTask.current;
            m_tail = linkListTask.tail;
        }
    }
    /// <summary>
    /// リンクタスクを追加します。
    /// </summary>
    /// <param name="linkTask">追加したいリンクタスク。</param>
    public void addTask(LinkTask linkTask)
    {
        if (linkTask == null)
        {
            return;
        }

        if (m_tail != null)
        {
            m_tail.setNext(linkTask);
            m_tail = linkTask;
        }
        else
        {
            m_current = linkTask;
            m_tail = linkTask;
        }
    }
    /// <summary>
    /// コルーチンを追加します。
    /// </summary>
    /// <param name="coroutine">追加したいコルーチン。</param>
    public void addTask(IEnumerator coroutine)
    {
        if (coroutine == null)
        {
            return;
        }

        // The coroutine runs on this list's MonoBehaviour.
        LinkTask linkTask = new LinkTask(m_monoClass, coroutine);

        if (m_tail != null)
        {
            m_tail.setNext(linkTask);
            m_tail = linkTask;
        }
        else
        {
            m_current = linkTask;
            m_tail = linkTask;
        }
    }
}

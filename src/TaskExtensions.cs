// StartTask: runs a coroutine as an EvbeDor.Task on a MonoBehaviour.
using System.Collections;
using UnityEngine;
using EvbeDor;

/// <summary>
/// this.StartTask(Flow()) and Flow().StartTask(this) both start the coroutine at once on the given
/// behaviour and return its Task, so a caller can yield task.UntilDone or Kill it.
/// </summary>
public static class TaskExtensions
{
    public static Task StartTask(this MonoBehaviour monoClass, IEnumerator coroutine)
    {
        return Task.Create(monoClass, coroutine, true);
    }

    public static Task StartTask(this IEnumerator coroutine, MonoBehaviour monoClass)
    {
        return Task.Create(monoClass, coroutine, true);
    }
}

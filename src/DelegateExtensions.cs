// Null-safe raising of the game's events and callbacks.
using System;

/// <summary>
/// InvokeEvent calls the delegate only when it has a handler, so callers may raise an event that
/// nobody subscribed to.
/// </summary>
public static class DelegateExtensions
{
    public static void InvokeEvent(this GalnovoAction action, params object[] args)
    {
        if (action != null)
        {
            action(args);
        }
    }

    public static void InvokeEvent(this Action action)
    {
        if (action != null)
        {
            action();
        }
    }
}

/*
 * Calling Raise on a null delegate does nothing instead of throwing.
 */
using System;

public static class ActionExtensions
{
    public static void Raise(this Action action)
    {
        if (action != null) action();
    }

    public static void Raise<T>(this Action<T> action, T value)
    {
        if (action != null) action(value);
    }
}

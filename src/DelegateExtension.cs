/*
 * Extension methods that invoke a delegate only when it is non-null, so a caller can fire a
 * callback or event without writing its own null check. The overloads cover Action with zero to
 * three arguments and EventHandler<T>.
 */
using System;

public static class DelegateExtension
{
    public static void SafeInvoke(this Action handler)
    {
        if (handler != null)
            handler();
    }

    /// <summary>
    /// T is constrained to EventArgs to match the EventHandler&lt;T&gt; signature; the sender is
    /// passed through unchanged.
    /// </summary>
    public static void SafeInvoke<T>(this EventHandler<T> handler, object sender, T args)
        where T : EventArgs
    {
        if (handler != null)
            handler(sender, args);
    }

    public static void SafeInvoke<T>(this Action<T> handler, T arg)
    {
        if (handler != null)
            handler(arg);
    }

    public static void SafeInvoke<T1, T2>(this Action<T1, T2> handler, T1 arg1, T2 arg2)
    {
        if (handler != null)
            handler(arg1, arg2);
    }

    public static void SafeInvoke<T1, T2, T3>(this Action<T1, T2, T3> handler, T1 arg1, T2 arg2, T3 arg3)
    {
        if (handler != null)
            handler(arg1, arg2, arg3);
    }
}

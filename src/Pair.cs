/*
 * Immutable two-value holder with value equality. Equals compares both items with their default
 * comparers, and GetHashCode mixes the two hashes. ToString renders the items as JSON-like text.
 * Both fields are hidden from debugger views.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

internal sealed class Pair<T0, T1>
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    readonly T0 item0;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    readonly T1 item1;

    [DebuggerHidden]
    public Pair(T0 item0, T1 item1)
    {
        this.item0 = item0; this.item1 = item1;
    }

    public T0 First() => item0;
    public T1 Second() => item1;

    [DebuggerHidden]
    public override bool Equals(object obj)
    {
        var other = obj as Pair<T0, T1>;
        // The same instance is equal at once. Null or another type gives false, and since the
        // class is sealed no subclass can match.
        return this == other ||
            (other != null &&
            EqualityComparer<T0>.Default.Equals(item0, other.item0) &&
            EqualityComparer<T1>.Default.Equals(item1, other.item1));
    }

    [DebuggerHidden]
    public override int GetHashCode()
    {
        // The result is seed + h0, then multiplied by -1521134295 and added to h1, wrapping on
        // overflow. Null items hash as 0 through the default comparers.
        int hash = 1901095618;
        unchecked
        {
            hash = hash + EqualityComparer<T0>.Default.GetHashCode(item0);
            hash = hash * -1521134295 + EqualityComparer<T1>.Default.GetHashCode(item1);
        }
        return hash;
    }

    [DebuggerHidden]
    public override string ToString()
    {
        // Doubled braces print literal braces, and null items print as nothing: Pair(1, "a") gives
        // { "Item0": 1, "Item1": a }.
        return string.Format(null, "{{ " + "\"Item0\": {0}" + ", " + "\"Item1\": {1}" + " }}"
        , item0 == null ? null : item0.ToString(),
        item1 == null ? null : item1.ToString()
        );
    }
}

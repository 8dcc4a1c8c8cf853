/*
 * Keeps a small stack of StringBuilder instances for reuse, guarded by one lock. Rent pops a
 * cleared builder or creates one with capacity 1024. Return, an extension method, takes out the
 * text and then decides whether to keep the builder. Builders above the capacity limit are
 * dropped, and when the pool is full a builder only gets in by replacing a smaller-capacity entry.
 */
using System;
using System.Collections.Generic;
using System.Text;

internal static class StringBuilderPool
{
    private static readonly Stack<StringBuilder> pool = new Stack<StringBuilder>();
    private static readonly object sync = new object();
    private static int maxCount = 4;
    private static int maxCapacity = 85000;

    public static int GetMaxCount()
    {
        return maxCount;
    }

    public static void SetMaxCount(int value)
    {
        // The count has a floor of 1. Lowering it does not trim builders already pooled.
        maxCount = Math.Max(1, value);
    }

    public static int GetMaxCapacity()
    {
        return maxCapacity;
    }

    public static void SetMaxCapacity(int value)
    {
        // The capacity has a floor of 1024, the size Rent gives new builders.
        maxCapacity = Math.Max(1024, value);
    }

    public static StringBuilder Rent()
    {
        lock (sync)
        {
            if (pool.Count == 0)
            {
                return new StringBuilder(1024);
            }
            return pool.Pop().Clear();
        }
    }

    public static string Return(this StringBuilder builder)
    {
        // The text is captured before pooling, so it is returned whether the builder is kept or
        // dropped.
        string text = builder.ToString();
        lock (sync)
        {
            int count = pool.Count;
            if (builder.Capacity <= maxCapacity)
            {
                if (count == maxCount)
                {
                    ReplaceSmallest(builder);
                }
                else if (count < Math.Min(2, maxCount) || pool.Peek().Capacity < builder.Capacity)
                {
                    pool.Push(builder);
                }
            }
        }
        return text;
    }

    private static void ReplaceSmallest(StringBuilder builder)
    {
        int capacity = builder.Capacity;
        StringBuilder[] items  = StringBuilderPool.pool.ToArray();
        // The index is that of the smallest capacity strictly below the new builder's. It is -1
        // when none is smaller, and then the pool is unchanged and the builder is dropped.
        int             index  = StringBuilderPool.FindSmallestIndex(items, capacity);
        if (index > -1)
            StringBuilderPool.Rebuild(builder, items, index);
    }

    /// <summary>
    /// Stack.ToArray lists the top first, so pushing from the last index down restores the original
    /// order minus items[skipIndex], and the new builder ends on top. For example, items A, B, C, D
    /// with skipIndex 1 are pushed as D, C, A, then the new builder.
    /// </summary>
    private static void Rebuild(StringBuilder builder, StringBuilder[] items, int skipIndex)
    {
        StringBuilderPool.pool.Clear();
        int index = items.Length - 1;

        while (index > skipIndex)
            StringBuilderPool.pool.Push(items[index--]);

        while (index > 0)
            StringBuilderPool.pool.Push(items[--index]);

        StringBuilderPool.pool.Push(builder);
    }

    /// <summary>
    /// The capacity parameter is lowered as smaller entries are found, so the loop ends on the
    /// minimum.
    /// </summary>
    private static int FindSmallestIndex(StringBuilder[] items, int capacity)
    {
        int result = -1;
        for (int i = 0; i < items.Length; i++)
        {
            int current = items[i].Capacity;
            if (current < capacity)
            {
                capacity = current;
                result   = i;
            }
        }
        return result;
    }
}

/*
 * Groups several sT items into one node that matches a settings object when any member does, and
 * writes the members one after another.
 */
using System.IO;
using System.Collections.Generic;

internal sealed class CompositeItem : sT, IWritableNode
{
    private readonly sT[] items;

    public CompositeItem(IEnumerable<sT> items)
    {
        // Copying into an array takes a snapshot, so later changes to the source sequence do not
        // affect this item.
        this.items = new List<sT>(items).ToArray();
    }

    /// <summary>
    /// Stops at the first matching item; an empty group never matches.
    /// </summary>
    public bool Matches(SettingsBase settings)
    {
        sT[] array = this.items;
        foreach (sT item in array)
        {
            if (item.Matches(settings))
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Looked-up text goes between items only, so three items get two separators, and an empty
    /// group writes nothing.
    /// </summary>
    public void WriteTo(TextWriter writer, WriteContext context)
    {
        bool first = true;
        sT[] array = this.items;
        foreach (sT item in array)
        {
            if (first)
            {
                first = false;
            }
            else
            {
                writer.Write(StringLookup.Z(-1718205795));
            }
            item.WriteTo(writer, context);
        }
    }
}

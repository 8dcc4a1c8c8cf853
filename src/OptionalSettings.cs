/*
 * Holds six optional settings, where null means unset, and gives them value semantics. Equals and
 * GetHashCode both cover all six fields, so two instances that are equal always hash alike. Copy
 * duplicates every field. The fields are nullable value types, so a copy shares no state with its
 * source.
 */
using System;
using System.Collections.Generic;

internal sealed class OptionalSettings : h8
{
    public bool? IsEnabled;
    public Uj? Mode;
    public bool? IsLocked;
    public bool? IsHidden;
    public int? Level;
    public int? Index;
    public OptionalSettings()
    {
    }
    /// <summary>
    /// Each field adds its HasValue hash next to its own hash. For example, a null IsEnabled and a
    /// false IsEnabled both hash their value to 0, but the HasValue entry (false versus true) still
    /// tells them apart.
    /// </summary>
    public override int GetHashCode()
    {
        return HashCombiner.Z((new[] { IsEnabled.HasValue.GetHashCode(), IsEnabled.GetHashCode(), Mode.HasValue.GetHashCode(), Mode.GetHashCode(), IsLocked.HasValue.GetHashCode(), IsLocked.GetHashCode(), IsHidden.HasValue.GetHashCode(), IsHidden.GetHashCode(), Level.HasValue.GetHashCode(), Level.GetHashCode(), Index.HasValue.GetHashCode(), Index.GetHashCode() }));
    }
    public override bool Equals(object obj)
    {
        if (this == obj)
        {
            return true;
        }
        OptionalSettings other = obj as OptionalSettings;
        if (other == null)
        {
            return false;
        }
        bool? otherEnabled = ((OptionalSettings)obj).IsEnabled;
        bool? enabled = IsEnabled;
        // Nullable equality requires equal HasValue and equal values. Null equals only null, so a
        // null Level never matches Level 0. The '&' evaluates both comparisons, which here gives
        // the same truth value as '&&'.
        if (otherEnabled.GetValueOrDefault() == enabled.GetValueOrDefault()
            && otherEnabled.HasValue == enabled.HasValue
            && ((OptionalSettings)obj).Mode == Mode
            && (((OptionalSettings)obj).IsLocked == IsLocked & ((OptionalSettings)obj).IsHidden == IsHidden && ((OptionalSettings)obj).Level == Level))
        {
            int? otherIndex = ((OptionalSettings)obj).Index;
            int? index = Index;
            return otherIndex.GetValueOrDefault() == index.GetValueOrDefault() && otherIndex.HasValue == index.HasValue;
        }
        return false;
    }
    /// <summary>
    /// Every field is a nullable struct, so the copy can be changed without affecting this
    /// instance.
    /// </summary>
    public OptionalSettings Copy()
    {
        return new OptionalSettings() { IsEnabled = IsEnabled, Mode = Mode, IsLocked = IsLocked, IsHidden = IsHidden, Level = Level, Index = Index, };
    }
}

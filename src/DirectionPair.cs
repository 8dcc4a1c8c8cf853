/*
 * An immutable value pair of two Alignment parts, with nine predefined combinations of
 * Component.bds, Component.C and Component.bdr. Equality and hashing cover both parts in order. A
 * name property maps each predefined pair to a keyword and otherwise builds a name from the parts
 * themselves.
 */
using System;

internal struct DirectionPair : IEquatable<DirectionPair>, uy, Alignment
{
    /// <summary>
    /// Both parts are readonly, so a pair never changes after construction, and its hash stays
    /// stable while it is used as a key.
    /// </summary>
    readonly Alignment first;

    readonly Alignment second;

    public DirectionPair(Alignment first, Alignment second)
    {
        this.first = first;
        this.second = second;
    }

    public static readonly DirectionPair StartStart = new DirectionPair(Component.bds, Component.bds);

    public static readonly DirectionPair EndEnd = new DirectionPair(Component.bdr, Component.bdr);

    public static readonly DirectionPair CenterEnd = new DirectionPair(Component.C, Component.bdr);

    public static readonly DirectionPair CenterCenter = new DirectionPair(Component.C, Component.C);

    public static readonly DirectionPair EndCenter = new DirectionPair(Component.bdr, Component.C);

    public static readonly DirectionPair EndStart = new DirectionPair(Component.bdr, Component.bds);

    public static readonly DirectionPair CenterStart = new DirectionPair(Component.C, Component.bds);

    public static readonly DirectionPair StartCenter = new DirectionPair(Component.bds, Component.C);

    public static readonly DirectionPair StartEnd = new DirectionPair(Component.bds, Component.bdr);

    public string ToAlignmentName
    {
        get
        {
            // The pair is compared against the predefined pairs in turn, and the first match
            // returns its keyword. Each predefined pair is distinct, so the order of checks does
            // not change the result.
            if (Equals(DirectionPair.StartStart))
            {
                return TokenKeywords.Xh;
            }
            if (Equals(DirectionPair.StartCenter))
            {
                return TokenKeywords.zh;
            }
            if (Equals(DirectionPair.StartEnd))
            {
                return TokenKeywords.ah;
            }
            if (Equals(DirectionPair.EndStart))
            {
                return TokenKeywords.L;
            }
            if (Equals(DirectionPair.CenterStart))
            {
                return TokenKeywords.S;
            }
            if (Equals(DirectionPair.EndEnd))
            {
                return TokenKeywords.FB;
            }
            if (Equals(DirectionPair.CenterEnd))
            {
                return TokenKeywords.VB;
            }
            if (Equals(DirectionPair.CenterCenter))
            {
                return TokenKeywords.LB;
            }
            if (Equals(DirectionPair.EndCenter))
            {
                return TokenKeywords.fB;
            }
            // A pair outside the predefined set is named from its parts' K9FgZ values, joined by a
            // looked-up separator. The second part is omitted when it equals Component.bds, so a
            // pair of some other x with Component.bds yields only x's K9FgZ.
            if (!this.second.Equals(Component.bds))
            {
                return this.first.K9FgZ + StringLookup.Z(-1718199544) + this.second.K9FgZ;
            }
            return this.first.K9FgZ;
        }
    }

    public Alignment First()
    {
        return this.first;
    }

    public Alignment Second()
    {
        return this.second;
    }

    public static bool operator ==(DirectionPair left, DirectionPair right)
    {
        return left.Equals(right);
    }

    public static bool operator !=(DirectionPair left, DirectionPair right)
    {
        return !left.Equals(right);
    }

    public bool Equals(DirectionPair other)
    {
        // Each position is compared with its own Equals, so swapping the parts gives a different
        // pair.
        return this.first.Equals(other.first) && this.second.Equals(other.second);
    }

    public override bool Equals(object obj)
    {
        // The nullable as-cast gives null for any object that is not a boxed DirectionPair,
        // including null, so such objects compare unequal.
        DirectionPair? other = obj as DirectionPair?;
        return other != null && this.Equals(other.Value);
    }

    public override int GetHashCode()
    {
        // The parts are combined in order, starting from 629 (17 × 37) and multiplying by 37. For
        // example, part hashes 1 and 2 give (629 + 1) × 37 + 2 = 23312, while 2 and 1 give 23348.
        return (629 + this.first.GetHashCode()) * 37 + this.second.GetHashCode();
    }
}

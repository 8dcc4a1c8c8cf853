/*
 * Holds the tag name of marked content together with a role derived from that name. Equality and
 * hashing use the name only.
 */
namespace SautinSoft.Pdf.Content.Marked;

using System;
using SautinSoft.Pdf.Objects;

public struct PdfContentMarkTag : IEquatable<PdfContentMarkTag>
{
    private readonly PdfName name;
    private readonly PdfContentMarkTagRole role;

    public PdfContentMarkTag(PdfContentMarkTagRole value)
    {
        // Unknown is kept for names that match no role, so it can't be requested directly. Any
        // other role uses its enum member name as the tag name.
        if (value == PdfContentMarkTagRole.Unknown)
            throw new ArgumentException(paramName: nameof(value), message: $"Do not mark content with the role: {nameof(PdfContentMarkTagRole.Unknown)}");
        this.name = PdfName.Create(value.ToString());
        this.role = value;
    }

    public PdfContentMarkTag(string value)
    {
        if (value is null)
            throw new ArgumentNullException(nameof(value));
        this.name = PdfName.Create(value);
        // Parsing is case-sensitive: a name that matches no role member exactly keeps its name but
        // gets the role Unknown.
        if (!Enum.TryParse<PdfContentMarkTagRole>(value, false, out var role))
            role = PdfContentMarkTagRole.Unknown;
        this.role = role;
    }

    internal readonly PdfName GetName() => this.name;

    internal readonly PdfName Z() => this.name;

    public readonly PdfContentMarkTagRole Role => this.role;

    public override string ToString() => this.GetName().ToText();

    /// <summary>
    /// Both constructors derive the role from the name, so comparing names alone is enough and
    /// stays consistent with GetHashCode.
    /// </summary>
    public bool Equals(PdfContentMarkTag other)
    {
        return this.GetName().Equals(other.GetName());
    }

    public override bool Equals(object? obj)
    {
        if (obj is PdfContentMarkTag pdfContentMarkTag)
            return this.Equals(pdfContentMarkTag);
        return false;
    }

    public override int GetHashCode()
    {
        return this.GetName().GetHashCode();
    }

    public static bool operator ==(PdfContentMarkTag first, PdfContentMarkTag second) => first.Equals(second);

    public static bool operator !=(PdfContentMarkTag first, PdfContentMarkTag second) => !first.Equals(second);
}

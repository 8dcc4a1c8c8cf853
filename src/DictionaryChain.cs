/*
 * Extension methods that read an entry from a PdfDictionary under one of three rules about
 * indirect references. Each checks the resulting object's type against an optional list, then
 * either throws InvalidPdfDictionaryEntryException or returns null for a missing entry, depending
 * on optional. GetResolvedEntry requires an indirect reference and dereferences it, GetDirectEntry
 * rejects one, and GetEntryResolved accepts either. The overloads without optional pass false.
 * GetEntryOrDefault and SelectParent build on GetEntryResolved.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SautinSoft.Pdf;
using SautinSoft.Pdf.Objects;

/// <summary>
/// Dictionary access extension methods.
/// </summary>
static partial class DictionaryChain {
    /// <summary>
    /// An entry equal to PdfBasicObject.Null counts as absent, and so does a reference whose target
    /// is Null. An empty types array accepts any object type.
    /// </summary>
    public static SautinSoft.Pdf.Objects.PdfBasicObject GetResolvedEntry(this PdfDictionary dictionary, SautinSoft.Pdf.Objects.PdfName name, bool optional, params SautinSoft.Pdf.Objects.PdfBasicObjectType[] types) {
        if (dictionary.TryGetValue(name, out var value) && value != PdfBasicObject.Null) {
            // A present direct value is an error here, not a missing entry, so it throws even when
            // optional is true.
            if (!(value is PdfIndirectObject)) {
                throw InvalidPdfDictionaryEntryException.CreateUnexpectedType(dictionary, name, value, new PdfBasicObjectType[] { PdfBasicObjectType.IndirectObject });
            }
            value = value.Deref();
            if (value != SautinSoft.Pdf.Objects.PdfBasicObject.Null) {
                // The type check runs on the dereferenced object, so types must name the target's
                // type, not IndirectObject.
                if (types.Length != 0 && !System.Linq.Enumerable.Any<SautinSoft.Pdf.Objects.PdfBasicObjectType>(types, delegate (SautinSoft.Pdf.Objects.PdfBasicObjectType type) {
                    return type == value.ObjectType;
                })) {
                    throw SautinSoft.Pdf.InvalidPdfDictionaryEntryException.Create(dictionary, name, value, types);
                }
                return value;
            }
        }
        if (!optional) {
            throw InvalidPdfDictionaryEntryException.Create(dictionary, name, types);
        }
        return null;
    }

    public static SautinSoft.Pdf.Objects.PdfBasicObject GetResolvedEntry(this PdfDictionary dictionary, SautinSoft.Pdf.Objects.PdfName name, params SautinSoft.Pdf.Objects.PdfBasicObjectType[] types) {
        return dictionary.GetResolvedEntry(name, false, types);
    }

    public static SautinSoft.Pdf.Objects.PdfBasicObject GetDirectEntry(this PdfDictionary dictionary, SautinSoft.Pdf.Objects.PdfName name, bool optional, params SautinSoft.Pdf.Objects.PdfBasicObjectType[] types) {
        if (dictionary.TryGetValue(name, out var value) && value != SautinSoft.Pdf.Objects.PdfBasicObject.Null) {
            // The reverse of GetResolvedEntry: an indirect reference throws even when optional is
            // true, and a direct value is returned without dereferencing.
            if (value is PdfIndirectObject) {
                throw SautinSoft.Pdf.InvalidPdfDictionaryEntryException.CreateMissingValue(dictionary, name, value, types);
            }
            if (types.Length != 0 && !System.Linq.Enumerable.Any<SautinSoft.Pdf.Objects.PdfBasicObjectType>(types, delegate (SautinSoft.Pdf.Objects.PdfBasicObjectType type) {
                return type == value.ObjectType;
            })) {
                throw InvalidPdfDictionaryEntryException.Create(dictionary, name, value, types);
            }
            return value;
        }
        if (!optional) {
            throw SautinSoft.Pdf.InvalidPdfDictionaryEntryException.Create(dictionary, name, types);
        }
        return null;
    }

    public static SautinSoft.Pdf.Objects.PdfBasicObject GetDirectEntry(this PdfDictionary dictionary, SautinSoft.Pdf.Objects.PdfName name, params SautinSoft.Pdf.Objects.PdfBasicObjectType[] types) {
        return dictionary.GetDirectEntry(name, false, types);
    }

    public static SautinSoft.Pdf.Objects.PdfBasicObject GetEntryResolved(this PdfDictionary dictionary, SautinSoft.Pdf.Objects.PdfName name, bool optional, params SautinSoft.Pdf.Objects.PdfBasicObjectType[] types) {
        if (dictionary.TryGetValue(name, out var value)) {
            // Deref runs before the Null test, so a direct Null and a reference to Null both count
            // as absent.
            if ((value = value.Deref()) != SautinSoft.Pdf.Objects.PdfBasicObject.Null) {
                if (types.Length != 0 && !System.Linq.Enumerable.Any<SautinSoft.Pdf.Objects.PdfBasicObjectType>(types, delegate (SautinSoft.Pdf.Objects.PdfBasicObjectType type) {
                    return type == value.ObjectType;
                })) {
                    throw SautinSoft.Pdf.InvalidPdfDictionaryEntryException.Create(dictionary, name, value, types);
                }
                return value;
            }
        }
        if (!optional) {
            throw InvalidPdfDictionaryEntryException.Create(dictionary, name, types);
        }
        return null;
    }

    public static SautinSoft.Pdf.Objects.PdfBasicObject GetEntryResolved(this PdfDictionary dictionary, SautinSoft.Pdf.Objects.PdfName name, params SautinSoft.Pdf.Objects.PdfBasicObjectType[] types) {
        return dictionary.GetEntryResolved(name, false, types);
    }

    public static T GetEntryOrDefault<T>(this PdfDictionary dictionary, SautinSoft.Pdf.Objects.PdfName name, T defaultValue) where T : SautinSoft.Pdf.Objects.PdfBasicObject {
        // Looks the entry up as optional, with defaultValue's type as the only allowed type. A
        // present entry of another type throws instead of yielding the default. defaultValue must
        // not be null, because its ObjectType is read before the lookup.
        return (dictionary.GetEntryResolved(name, true, new PdfBasicObjectType[] { defaultValue.ObjectType }) as T) ?? defaultValue;
    }

    public static System.Collections.Generic.IEnumerable<PdfDictionary> EnumerateParents(this PdfDictionary dictionary, bool includeSelf) {
        // Passes includeSelf and SelectParent, as the step from one dictionary to the next, to
        // SelectChain.
        return DictionaryChain.SelectChain(dictionary, includeSelf, SelectParent);
    }

    private static SautinSoft.Pdf.Objects.PdfDictionary SelectParent(SautinSoft.Pdf.Objects.PdfDictionary dict) {
        // Returns null when Parent is absent or Null; a Parent of any type other than dictionary
        // throws.
        return (PdfDictionary)dict.GetEntryResolved(PdfName.Parent, true, new PdfBasicObjectType[] { PdfBasicObjectType.Dictionary });
    }
}

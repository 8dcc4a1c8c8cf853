/*
 * Extension methods that fetch an item from a PdfArray and check its shape. GetIndirectItem
 * requires an indirect reference and returns its target, GetDirectItem rejects references and
 * returns the item as stored, and GetResolvedItem accepts either and returns the dereferenced
 * object. An item counts as missing when the index is past the end or the item resolves to the
 * Null object. Each method has an overload that passes checkIndirectReference = false.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SautinSoft.Pdf;
using SautinSoft.Pdf.Objects;

internal static partial class ObjectEnumerations
{
    /// <summary>
    /// With checkIndirectReference true, a missing item returns null. With false, it throws
    /// ArgumentOutOfRangeException past the end and InvalidPdfArrayItemException otherwise. A
    /// present item of the wrong kind throws in both modes.
    /// </summary>
    public static PdfBasicObject GetIndirectItem(this PdfArray array, int index,
        bool checkIndirectReference, params PdfBasicObjectType[] validObjectTypes)
    {
        if (index < array.Count &&
            array[index].Deref() != PdfBasicObject.Null)
        {
            var directItem = array[index];

            if (!(directItem is PdfIndirectObject))
                throw InvalidPdfArrayItemException.CreateUnexpectedType(
                    array, index, directItem, new PdfBasicObjectType[] { PdfBasicObjectType.IndirectObject });

            directItem = directItem.Deref();

            if (directItem != PdfBasicObject.Null)
            {
                // An empty validObjectTypes list accepts any object type.
                if (validObjectTypes.Length > 0 &&
                    !validObjectTypes.Any(
                        type => type == directItem.ObjectType))
                        throw InvalidPdfArrayItemException.Create(
                            array, index, directItem, validObjectTypes);

                return directItem;
            }
        }

        if (!checkIndirectReference)
        {
            if (index >= array.Count)
                throw new ArgumentOutOfRangeException("index");
            else
                throw InvalidPdfArrayItemException.Create(array, index, validObjectTypes);
        }

        // Reached only when checkIndirectReference is true and the item is missing.
        return null;
    }

    public static PdfBasicObject GetIndirectItem(this PdfArray array, int index,
        params PdfBasicObjectType[] validObjectTypes)
    {
        return array.GetIndirectItem(index, false, validObjectTypes);
    }

    public static PdfBasicObject GetDirectItem(this PdfArray array, int index,
        bool checkIndirectReference, params PdfBasicObjectType[] validObjectTypes)
    {
        if (index < array.Count &&
            array[index].Deref() != PdfBasicObject.Null)
        {
            var directItem = array[index];
            // A reference here throws, because this variant accepts only values stored inline in
            // the array.
            if (directItem is PdfIndirectObject)
                throw InvalidPdfArrayItemException.CreateMissingValue(
                    array, index, directItem, validObjectTypes);

            if (validObjectTypes.Length > 0 &&
                !validObjectTypes.Any(
                    type => type == directItem.ObjectType))
                    throw InvalidPdfArrayItemException.Create(
                        array, index, directItem, validObjectTypes);

            return directItem;
        }

        if (!checkIndirectReference)
        {
            if (index >= array.Count)
                throw new ArgumentOutOfRangeException("index");
            else
                throw InvalidPdfArrayItemException.Create(array, index, validObjectTypes);
        }

        return null;
    }

    public static PdfBasicObject GetDirectItem(this PdfArray array, int index,
        params PdfBasicObjectType[] validObjectTypes)
    {
        return array.GetDirectItem(index, false, validObjectTypes);
    }

    public static PdfBasicObject GetResolvedItem(this PdfArray array, int index,
        bool checkIndirectReference, params PdfBasicObjectType[] validObjectTypes)
    {
        if (index < array.Count &&
            array[index].Deref() != PdfBasicObject.Null)
        {
            // The item is dereferenced before the type check, so the check applies to the target
            // and not to the reference.
            var directItem = array[index].Deref();

            if (validObjectTypes.Length > 0 &&
                !validObjectTypes.Any(
                    type => type == directItem.ObjectType))
                throw InvalidPdfArrayItemException.Create(
                    array, index, directItem, validObjectTypes);

            return directItem;
        }

        if (!checkIndirectReference)
        {
            if (index >= array.Count)
                throw new ArgumentOutOfRangeException("index");
            else
                throw InvalidPdfArrayItemException.Create(array, index, validObjectTypes);
        }

        return null;
    }

    public static PdfBasicObject GetResolvedItem(this PdfArray array, int index,
        params PdfBasicObjectType[] validObjectTypes)
    {
        return array.GetResolvedItem(index, false, validObjectTypes);
    }

    /// <summary>
    /// Returns defaultValue when the item is missing, and also when the resolved object has the
    /// default's ObjectType but is not a T. Passing true means a missing item never throws, but an
    /// item of a different ObjectType still throws.
    /// </summary>
    public static T GetItemOrDefault<T>(this PdfArray array, int index,
        T defaultValue) where T : PdfBasicObject
    {
        T result = array.GetResolvedItem(
            index, true, new PdfBasicObjectType[] { defaultValue.ObjectType }) as T;

        if (result == null)
            return defaultValue;

        return result;
    }
}

/*
 * Provides small extension helpers: a reflection dump of public properties to strings, index
 * lookup by enumeration, lazy prepend and exclude, dictionary reads that return null or a default
 * instead of throwing, a double clamp, and an enum-field attribute lookup. The helpers are
 * independent of one another and keep no shared state.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

internal static class CollectionExtensions
{
    /// <summary>
    /// Reads every public property through reflection; a null value is stored as the empty string.
    /// A null source gives an empty dictionary.
    /// </summary>
    public static Dictionary<string, string> ToPropertyDictionary(this object source)
    {
        var dictionary = new Dictionary<string, string>();
        if (source != null)
        {
            PropertyInfo[] properties = source.GetType().GetProperties();
            foreach (PropertyInfo propertyInfo in properties)
            {
                object obj = propertyInfo.GetValue(source, null) ?? string.Empty;
                dictionary.Add(propertyInfo.Name, obj.ToString());
            }
        }
        return dictionary;
    }

    public static T ElementAtIndex<T>(this IEnumerable<T> source, int index)
    {
        // A negative index, or one past the end, falls through to ArgumentOutOfRangeException. For
        // example, index 2 on {a, b, c} returns c on the third step.
        if (index >= 0)
        {
            int position = 0;
            foreach (T item in source)
            {
                if (position++ == index)
                {
                    return item;
                }
            }
        }
        throw new ArgumentOutOfRangeException(StringLookup.Z(-1718199174));
    }

    public static IEnumerable<T> Prepend<T>(this IEnumerable<T> source, T item)
    {
        // Lazy: nothing runs until enumeration, and item is yielded before source is touched.
        yield return item;
        foreach (T element in source)
        {
            yield return element;
        }
    }

    public static IEnumerable<T> Exclude<T>(this IEnumerable<T> source, T excludedValue)
    {
        foreach (T element in source)
        {
            // Uses reference identity, so for value types both sides are boxed separately and
            // never match. Equal strings held in different instances are also kept.
            if (!object.ReferenceEquals(element, excludedValue))
            {
                yield return element;
            }
        }
    }

    public static T? GetValueAs<T>(this IDictionary<string, object> dictionary, string key) where T : struct
    {
        object obj;
        // Returns null when the key is missing or when the stored object is not exactly a boxed T;
        // a boxed int does not match T = long.
        if (dictionary.TryGetValue(key, out obj) && obj is T)
        {
            return new T?((T)obj);
        }
        return null;
    }

    public static object GetObject(this IDictionary<string, object> dictionary, string key)
    {
        object result;
        dictionary.TryGetValue(key, out result);
        return result;
    }

    public static U GetValueOrDefault<T, U>(this IDictionary<T, U> dictionary, T key, U defaultValue)
    {
        U result;
        // A stored null or default value is returned as is; defaultValue is used only when the key
        // is absent.
        if (!dictionary.TryGetValue(key, out result))
        {
            return defaultValue;
        }
        return result;
    }

    public static double Clamp(this double value, double min, double max)
    {
        if (value < min)
        {
            return min;
        }
        if (value > max)
        {
            return max;
        }
        return value;
    }

    public static string GetDescription<T>(this T value) where T : struct
    {
        // The field is found by value.ToString(), so a combined flags value such as "A, B" finds
        // no field and gets the fallback string.
        FieldInfo field = IntrospectionExtensions.GetTypeInfo(typeof(T)).GetDeclaredField(value.ToString());
        if (field == null)
        {
            return StringLookup.Z(-1718199289);
        }
        // The fallback is used when attribute v is absent or its Z() returns null.
        return CustomAttributeExtensions.GetCustomAttribute<v>(field)?.Z() ?? StringLookup.Z(-1718199289);
    }
}

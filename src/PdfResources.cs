/*
 * Wraps a PDF resource dictionary and exposes six typed ResourceCollection views over its
 * ColorSpace, Pattern, Shading, XObject, Font and Properties entries. Each view is given callbacks
 * to get, create and remove its sub-dictionary, plus a converter from the raw stored object to the
 * typed resource. ExtGState entries are handled directly: GetExtGState looks up one state by name,
 * and SetExtGStates rebuilds the whole ExtGState dictionary from snapshots. Instances are obtained
 * through FromDictionary, which passes the private constructor to dictionary.GetOrCreate as the
 * factory.
 */
using System.Collections.Generic;
using SautinSoft.Pdf;
using SautinSoft.Pdf.Content;
using SautinSoft.Pdf.Content.Colors;
using SautinSoft.Pdf.Content.Marked;
using SautinSoft.Pdf.Content.Patterns;
using SautinSoft.Pdf.Content.Text;
using SautinSoft.Pdf.Objects;

/// <summary>
/// Resources indicate the values of the resources.
/// </summary>
internal sealed class PdfResources : PdfObject
{
	/// <summary>
	/// Shared instance built once in the static constructor over a newly created dictionary.
	/// </summary>
	public static readonly PdfResources Empty;

	private readonly PdfDictionary _dictionary;
	private readonly ResourceCollection<PdfColorSpace> _colorSpaces;
	private readonly ResourceCollection<PdfPattern> _patterns;
	private readonly ResourceCollection<PdfShading> _shadings;
	private readonly ResourceCollection<PdfExternalObject> _xObjects;
	private readonly ResourceCollection<PdfBasicFont> _fonts;
	private readonly ResourceCollection<PdfContentMarkProperties> _properties;

	static PdfResources()
	{
		PdfDictionary dictionary = PdfDictionary.Create();
		((PdfBasicContainer)dictionary).Z(true);
		Empty = FromDictionary(dictionary);
	}

	/// <summary>
	/// Registers this wrapper as the dictionary's owner, then wires each collection to its own get,
	/// create and remove callbacks.
	/// </summary>
	private PdfResources(PdfDictionary dictionary)
	{
		_dictionary = dictionary;
		_dictionary.SetOwner(this);

		_colorSpaces =
			new ResourceCollection<PdfColorSpace>(
				GetColorSpaceDictionary,
				CreateColorSpaceDictionary,
				RemoveColorSpaceDictionary,
				delegate(PdfBasicObject basic)
				{
					// A color space entry is either a name or an array; any other object type
					// makes the cast throw InvalidCastException.
					if (basic is PdfName name)
						return PdfColorSpace.FromName(name);

					return PdfColorSpace.FromArray((PdfArray)basic);
				}
			);
		_patterns =
			new ResourceCollection<PdfPattern>(
				GetPatternDictionary,
				CreatePatternDictionary,
				RemovePatternDictionary,
				delegate(PdfBasicObject basic)
				{
					// Tiling patterns are stored as streams and shading patterns as plain
					// dictionaries, so a stream is unwrapped to its dictionary before conversion.
					if (basic is PdfStream stream)
						return PdfPattern.FromDictionary(stream.Dictionary);

					return PdfPattern.FromDictionary((PdfDictionary)basic);
				}
			);
		_shadings =
			new ResourceCollection<PdfShading>(
				GetShadingDictionary,
				CreateShadingDictionary,
				RemoveShadingDictionary,
				delegate(PdfBasicObject basic)
				{
					// In PDF, shading types 4 to 7 are streams and types 1 to 3 are dictionaries;
					// both paths convert from the dictionary part.
					if (basic is PdfStream stream)
						return PdfShading.FromDictionary(stream.Dictionary);

					return PdfShading.FromDictionary((PdfDictionary)basic);
				}
			);
		_xObjects =
			new ResourceCollection<PdfExternalObject>(
				GetXObjectDictionary,
				CreateXObjectDictionary,
				RemoveXObjectDictionary,
				basic => PdfExternalObject.Z((PdfStream)basic)
			);
		_fonts =
			new ResourceCollection<PdfBasicFont>(
				GetFontDictionary,
				CreateFontDictionary,
				RemoveFontDictionary,
				basic => PdfBasicFont.FromDictionary((PdfDictionary)basic)
			);
		// Unlike the other getters, GetPropertiesCollection returns a general PdfBasicCollection,
		// which this converter passes on through FromCollection.
		_properties =
			new ResourceCollection<PdfContentMarkProperties>(
				GetPropertiesCollection,
				CreatePropertiesCollection,
				RemovePropertiesCollection,
				basic => PdfContentMarkProperties.FromCollection((PdfBasicCollection)basic)
			);
	}

	/// <summary>
	/// GetDictionary, GetCollection and GetBasicCollection all return the same underlying
	/// dictionary.
	/// </summary>
	internal PdfDictionary GetDictionary()
	{
		return _dictionary;
	}

	internal override PdfBasicCollection GetCollection()
	{
		return _dictionary;
	}

	internal override PdfBasicCollection GetBasicCollection()
	{
		return _dictionary;
	}

	/// <summary>
	/// Gets the child resources.
	/// </summary>
	public ResourceCollection<PdfColorSpace> ColorSpaces()
	{
		return _colorSpaces;
	}

	/// <summary>
	/// Gets the child resources.
	/// </summary>
	public ResourceCollection<PdfPattern> Patterns()
	{
		return _patterns;
	}

	/// <summary>
	/// Gets the child resources.
	/// </summary>
	public ResourceCollection<PdfShading> Shadings()
	{
		return _shadings;
	}

	/// <summary>
	/// Gets the child resources.
	/// </summary>
	public ResourceCollection<PdfExternalObject> XObjects()
	{
		return _xObjects;
	}

	/// <summary>
	/// Gets the child resources.
	/// </summary>
	public ResourceCollection<PdfBasicFont> Fonts()
	{
		return _fonts;
	}

	/// <summary>
	/// Gets the child resources.
	/// </summary>
	public ResourceCollection<PdfContentMarkProperties> MarkProperties()
	{
		return _properties;
	}

	/// <summary>
	/// Z, ico, icp, icq, icr and ics return the same collection instances as ColorSpaces, Patterns,
	/// Shadings, XObjects, Fonts and MarkProperties.
	/// </summary>
	public ResourceCollection<PdfColorSpace> Z() => _colorSpaces;

	public ResourceCollection<PdfPattern> ico() => _patterns;

	public ResourceCollection<PdfShading> icp() => _shadings;

	public ResourceCollection<PdfExternalObject> icq() => _xObjects;

	public ResourceCollection<PdfBasicFont> icr() => _fonts;

	public ResourceCollection<PdfContentMarkProperties> ics() => _properties;

	public void Z(IEnumerable<ExtGStateSnapshot> states) => SetExtGStates(states);

	/// <summary>
	/// Gets the ExtGState (8.4.5 Graphics State Parameter Dictionaries) by the specified name.
	/// </summary>
	public PdfDictionary GetExtGState(PdfName name)
	{	// dictionary[ExtGState][state_name]
		// Two-level lookup; the result is null when ExtGState is missing or not a dictionary, or
		// when the named state is absent or not a dictionary.
		if (DictionaryChain.GetEntryResolved(_dictionary, PdfName.ExtGState, true, new[] { PdfBasicObjectType.Dictionary }) is PdfDictionary children
			&& DictionaryChain.GetEntryResolved(children, name, true, new[] { PdfBasicObjectType.Dictionary }) is PdfDictionary state)
		{
			return state;
		}

		return null;
	}

	public void SetExtGStates(IEnumerable<ExtGStateSnapshot> states)
	{
		// An existing ExtGState dictionary is reused and cleared. Otherwise a new one is created
		// and attached, so the entry exists even when states is empty.
		var extGStates = DictionaryChain.GetEntryResolved(_dictionary, PdfName.ExtGState, true, new[] { PdfBasicObjectType.Dictionary }) as PdfDictionary;
		if (extGStates == null)
		{
			extGStates = PdfDictionary.Create();
			_dictionary[PdfName.ExtGState] = extGStates;
		}
		else
		{
			// Clearing drops every previously named state, so names that content streams used
			// before are gone unless they are rebuilt under the same names.
			extGStates.Clear();
		}

		var i = 0;
		foreach (ExtGStateSnapshot state in states)
		{
			var extGState = PdfDictionary.Create();
			// Only keys that appear in ExtGStateKeys and also have an accessor are written; keys
			// whose getter returns null are left out.
			foreach (PdfName name in ExtGStateSnapshot.ExtGStateKeys)
			{
				if (ExtGStateSnapshot.Accessors.TryGetValue(name, out var value))
				{
					var basic = value.Item1(state);
					if (basic != null)
						extGState[name] = basic;
				}
			}

			// Each name is formatted from a running counter, so the first snapshot gets index 0,
			// the second 1, and so on in enumeration order. Each state is stored as an indirect
			// object.
			extGStates[PdfName.Create(string.Format(StringLookup.Z(-1718226885), i++))] = extGState.MakeIndirect(true);
		}
	}

	public void Clear()
	{
		// Removes every entry, including all sub-dictionaries the collections read, so their
		// getters then return null until a create callback runs.
		_dictionary.Clear();
	}

	public static PdfResources FromDictionary(PdfDictionary dictionary)
	{
		return dictionary.GetOrCreate(() => new PdfResources(dictionary));
	}

	// PdfResources.ColorSpace
	private PdfBasicCollection GetColorSpaceDictionary()
	{
		// If the entry is missing, the resolved value is null, and this getter returns null.
		return (PdfDictionary)DictionaryChain.GetEntryResolved(_dictionary, PdfName.ColorSpace, true, new[] { PdfBasicObjectType.Dictionary });
	}

	private PdfBasicCollection CreateColorSpaceDictionary()
	{
		PdfDictionary colorSpaces = PdfDictionary.Create();
		// Assigning replaces any existing ColorSpace entry with the new empty dictionary.
		_dictionary[PdfName.ColorSpace] = colorSpaces;
		return colorSpaces;
	}

	private void RemoveColorSpaceDictionary()
	{
		// Drops the whole ColorSpace entry, not just its contents.
		_dictionary.Remove(PdfName.ColorSpace);
	}

	// PdfResources.Pattern
	private PdfBasicCollection GetPatternDictionary()
	{
		return (PdfDictionary)DictionaryChain.GetEntryResolved(_dictionary, PdfName.Pattern, true, new[] { PdfBasicObjectType.Dictionary });
	}

	private PdfBasicCollection CreatePatternDictionary()
	{
		PdfDictionary colorSpaces = PdfDictionary.Create();
		_dictionary[PdfName.Pattern] = colorSpaces;
		return colorSpaces;
	}

	private void RemovePatternDictionary()
	{
		_dictionary.Remove(PdfName.Pattern);
	}

	// PdfResources.Shading
	private PdfBasicCollection GetShadingDictionary()
	{
		return (PdfDictionary)DictionaryChain.GetEntryResolved(_dictionary, PdfName.Shading, true, new[] { PdfBasicObjectType.Dictionary });
	}

	private PdfBasicCollection CreateShadingDictionary()
	{
		PdfDictionary shadings = PdfDictionary.Create();
		_dictionary[PdfName.Shading] = shadings;
		return shadings;
	}

	private void RemoveShadingDictionary()
	{
		_dictionary.Remove(PdfName.Shading);
	}

	// PdfResources.XObject
	private PdfBasicCollection GetXObjectDictionary()
	{
		return (PdfDictionary)DictionaryChain.GetEntryResolved(_dictionary, PdfName.XObject, true, new[] { PdfBasicObjectType.Dictionary });
	}

	private PdfBasicCollection CreateXObjectDictionary()
	{
		PdfDictionary xObjects = PdfDictionary.Create();
		_dictionary[PdfName.XObject] = xObjects;
		return xObjects;
	}

	private void RemoveXObjectDictionary()
	{
		_dictionary.Remove(PdfName.XObject);
	}

	// PdfResources.Font
	private PdfBasicCollection GetFontDictionary()
	{
		return (PdfDictionary)DictionaryChain.GetEntryResolved(_dictionary, PdfName.Font, true, new[] { PdfBasicObjectType.Dictionary });
	}

	private PdfBasicCollection CreateFontDictionary()
	{
		PdfDictionary fonts = PdfDictionary.Create();
		_dictionary[PdfName.Font] = fonts;
		return fonts;
	}

	private void RemoveFontDictionary()
	{
		_dictionary.Remove(PdfName.Font);
	}

	// PdfResources.Properties
	private PdfBasicCollection GetPropertiesCollection()
	{
		return (PdfBasicCollection)DictionaryChain.GetEntryResolved(_dictionary, PdfName.Properties, true, new[] { PdfBasicObjectType.Dictionary });
	}

	private PdfBasicCollection CreatePropertiesCollection()
	{
		PdfDictionary properties = PdfDictionary.Create();
		_dictionary[PdfName.Properties] = properties;
		return properties;
	}

	private void RemovePropertiesCollection()
	{
		_dictionary.Remove(PdfName.Properties);
	}
}

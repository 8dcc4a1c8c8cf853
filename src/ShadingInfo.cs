/*
 * Typed read view over a PDF shading dictionary that resolves its Coords, Domain, Function and
 * Extend entries into plain arrays. Missing optional entries fall back to the standard defaults.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SautinSoft.Pdf.Content.Patterns;
using SautinSoft.Pdf.Objects;
#pragma warning disable 1591

// ReSharper disable All

internal sealed class ShadingInfo : PdfShading
{
	private ShadingInfo(PdfDictionary dictionary)
		: base(dictionary)
	{
	}

	public double[] GetColorSpace()
	{
		// Despite its name, this reads the Coords entry, which is required here since no optional
		// flag is passed, and converts each number to a double.
		return (from PdfNumber number in (PdfArray)DictionaryChain.GetEntryResolved(PdfObjectExtensions.GetDictionary(this), PdfName.Coords, new PdfBasicObjectType[1] { PdfBasicObjectType.Array })
			select number.Value).ToArray();
	}

	public double[] GetDomain()
	{
		PdfArray domain = (PdfArray)DictionaryChain.GetEntryResolved(PdfObjectExtensions.GetDictionary(this), PdfName.Domain, true, new PdfBasicObjectType[1] { PdfBasicObjectType.Array });
		// When the optional Domain entry is absent, the default is [0, 1].
		return (domain != null) ? (from PdfNumber number in domain
			select number.Value).ToArray() : new double[2] { 0.0, 1.0 };
	}

	public PdfFunction[] GetFunctions()
	{
		object function = DictionaryChain.GetEntryResolved(PdfObjectExtensions.GetDictionary(this), PdfName.Function, new PdfBasicObjectType[3] { PdfBasicObjectType.Array, PdfBasicObjectType.Dictionary, PdfBasicObjectType.Stream });
		// Function may be a single dictionary or stream, or an array of them. Either way a
		// PdfFunction array is returned, with one element in the single case.
		if (function is PdfArray functions)
		{
			return (from object item in functions
				select PdfFunction.Create((PdfBasicContainer)item)).ToArray();
		}
		return new PdfFunction[1] { PdfFunction.Create((PdfBasicContainer)function) };
	}

	public bool[] GetExtend()
	{
		PdfArray extend = (PdfArray)DictionaryChain.GetEntryResolved(PdfObjectExtensions.GetDictionary(this), PdfName.Extend, true, new PdfBasicObjectType[1] { PdfBasicObjectType.Array });
		// When Extend is absent, the result is two false values, meaning the shading is not
		// extended beyond either end.
		return (extend != null) ? (from PdfBoolean flag in extend select flag.Value).ToArray() : new bool[2];
	}

	public static ShadingInfo FromDictionary2(PdfDictionary dictionary)
	{
		// GetOrCreate hands back a wrapper tied to the dictionary, creating one only when none
		// exists yet.
		return PdfObjectExtensions.GetOrCreate<ShadingInfo>((PdfBasicCollection)dictionary, () => new ShadingInfo(dictionary));
	}
}

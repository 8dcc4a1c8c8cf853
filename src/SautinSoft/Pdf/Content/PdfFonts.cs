using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace SautinSoft.Pdf.Content
{
	/// <summary>
	/// Provides access to the collection of fonts that are available on the local operating system and within .NET's embedded resources.
	/// </summary>
	public static partial class PdfFonts
	{
		/// <summary>
		/// ExecutionAndPublication runs the factory only once, even when the first accesses happen
		/// on several threads at the same time.
		/// </summary>
		static readonly Lazy<ICollection<PdfFontFamily>> s_systemFontFamilies = new Lazy<ICollection<PdfFontFamily>>(extractSystemFamilies, System.Threading.LazyThreadSafetyMode.ExecutionAndPublication);

		static readonly Lazy<ICollection<PdfFontFamily>> s_standardFontFamilies = new Lazy<ICollection<PdfFontFamily>>(() => {
			List<PdfFontFamily> result = new List<PdfFontFamily>();
			// Faces are grouped by the hash of their lowercased name, and each family takes its
			// name from the first face in the group.
			foreach(var g in EnumerateStandardFonts().GroupBy(x => x.Name.ToLowerInvariant().GetHashCode())) {
				result.Add(new PdfFontFamily(g.First().Name, g.ToArray()));
			}
			// A read-only wrapper keeps callers from changing the shared cached list.
			return result.AsReadOnly();
		}, System.Threading.LazyThreadSafetyMode.ExecutionAndPublication);

		/// <summary>
		/// Faces are derived from the cached families, so the first access here also builds the
		/// family list.
		/// </summary>
		static readonly Lazy<ICollection<PdfFontFace>> s_systemFontFaces = new Lazy<ICollection<PdfFontFace>>(() => s_systemFontFamilies.Value.SelectMany(x => x.EnumerateFonts()).ToList().AsReadOnly(), System.Threading.LazyThreadSafetyMode.ExecutionAndPublication);
		static readonly Lazy<ICollection<PdfFontFace>> s_standardFontFaces = new Lazy<ICollection<PdfFontFace>>(() => s_standardFontFamilies.Value.SelectMany(x => x.EnumerateFonts()).ToList().AsReadOnly(), System.Threading.LazyThreadSafetyMode.ExecutionAndPublication);

		/// <summary>
		/// A collection of families of fonts installed in the local system.
		/// </summary>
		public static ICollection<PdfFontFamily> SystemFontFamilies {
			get {
				return s_systemFontFamilies.Value;
			}
		}

		/// <summary>
		/// A collection of standard fonts provided with this library.
		/// </summary>
		public static ICollection<PdfFontFamily> StandardFontFamilies {
			get {
				return s_standardFontFamilies.Value;
			}
		}

		/// <summary>
		/// A collection of individual fonts installed in the local system.
		/// </summary>
		public static ICollection<PdfFontFace> SystemFontFaces {
			get {
				return s_systemFontFaces.Value;
			}
		}

		/// <summary>
		/// A collection of individual standard fonts provided with this library.
		/// </summary>
		public static ICollection<PdfFontFace> StandardFontFaces {
			get {
				return s_standardFontFaces.Value;
			}
		}

		/// <summary>
		/// Returns a collection of font families stored at the specified location.
		/// </summary>
		/// <param name="location">The location of the fonts, a path to either a directory or an archive.</param>
		public static ICollection<PdfFontFamily> GetFontFamilies(string location) {
			// A null or empty location means the current working directory.
			if(string.IsNullOrEmpty(location))
				location = Directory.GetCurrentDirectory();
			location = Path.GetFullPath(location);
			// Both sides are normalized to full paths and compared case-insensitively, so a
			// relative path or different casing that points at a system font folder still matches.
			if(!FontCatalog.GetFontPaths().Any(x => location.Equals(Path.GetFullPath(x), StringComparison.InvariantCultureIgnoreCase)))
				return extractLocalFamilies(new string[] { location });
			// This builds a fresh list on every call instead of returning the cached
			// SystemFontFamilies.
			return extractSystemFamilies();
		}

		/// <summary>
		/// Returns a collection of font families stored at the specified location within the given resource assembly.
		/// </summary>
		/// <param name="assemblyName">The name of the resource assembly.</param>
		/// <param name="location">The location of the fonts, relative to the archive root.</param>
		public static ICollection<PdfFontFamily> GetFontFamilies(string assemblyName, string location) {
			return extractResources(assemblyName, location);
		}

		/// <summary>
		/// Returns a collection of fonts stored at the specified location.
		/// </summary>
		/// <param name="location">The location of the fonts, a path to either a directory or an archive.</param>
		public static ICollection<PdfFontFace> GetFontFaces(string location) {
			return GetFontFamilies(location).SelectMany(x => x.EnumerateFonts()).ToList().AsReadOnly();
		}

		/// <summary>
		/// Returns a collection of fonts stored at the specified location within the given resource assembly.
		/// </summary>
		/// <param name="assemblyName">The name of the resource assembly.</param>
		/// <param name="location">The location of the fonts, relative to the archive root.</param>
		public static ICollection<PdfFontFace> GetFontFaces(string assemblyName, string location) {
			return GetFontFamilies(assemblyName, location).SelectMany(x => x.EnumerateFonts()).ToList().AsReadOnly();
		}

		/// <summary>
		/// The 14 standard faces, grouped by family name when the families are built.
		/// </summary>
		static IEnumerable<PdfFontFace> EnumerateStandardFonts() {
			yield return PdfFontFace.Courier;
			yield return PdfFontFace.CourierBold;
			yield return PdfFontFace.CourierOblique;
			yield return PdfFontFace.CourierBoldOblique;
			yield return PdfFontFace.Helvetica;
			yield return PdfFontFace.HelveticaBold;
			yield return PdfFontFace.HelveticaOblique;
			yield return PdfFontFace.HelveticaBoldOblique;
			yield return PdfFontFace.Times;
			yield return PdfFontFace.TimesBold;
			yield return PdfFontFace.TimesItalic;
			yield return PdfFontFace.TimesBoldItalic;
			yield return PdfFontFace.Symbol;
			yield return PdfFontFace.ZapfDingbats;
		}

		static ICollection<PdfFontFamily> extractSystemFamilies() {
			List<PdfFontFamily> result = new List<PdfFontFamily>();
			foreach(var g in FontCatalog.GetFonts().Select(x => new FontInfo(x)).GroupBy(x => x.Name.ToLowerInvariant())) {
				var fonts = g.ToArray();
				// A family name comes from FamilyName when the group has a single face, and from
				// the shared Name when it has several. For example, one face yields its
				// FamilyName, while two faces grouped under one Name yield that Name.
				result.Add(new PdfFontFamily(fonts.Length == 1 ? fonts[0].FamilyName : fonts[0].Name, fonts));
			}
			return result.AsReadOnly();
		}
		static ICollection<PdfFontFamily> extractLocalFamilies(IEnumerable<string> paths) {
			List<PdfFontFamily> result = new List<PdfFontFamily>();
			// Grouping happens separately for each path, so faces with the same name in two paths
			// would form two families.
			foreach(var g in paths.SelectMany(x => FontDescriptor3.FromFileSystem(x, false).Select(f => new FontInfo(f)).GroupBy(f => f.Name.ToLowerInvariant()))) {
				var fonts = g.ToArray();
				result.Add(new PdfFontFamily(fonts.Length == 1 ? fonts[0].FamilyName : fonts[0].Name, fonts));
			}
			return result.AsReadOnly();
		}
		static ICollection<PdfFontFamily> extractResources(string name, string path) {
			List<PdfFontFamily> result = new List<PdfFontFamily>();
			foreach(var g in FontDescriptor3.FromDotNet(name, path).Select(x => new FontInfo(x)).GroupBy(x => x.Name.ToLowerInvariant().GetHashCode())) {
				result.Add(new PdfFontFamily(g.First().Name, g.ToArray()));
			}
			return result.AsReadOnly();
		}
	}
}

using System;
using System.IO;
using System.Linq;
using System.Reflection;
using SkiaSharp;

namespace SautinSoft.Common
{
	/// <summary>
	/// Opens the data files that the library embeds in its assembly (fonts, icons, colour
	/// profiles).
	/// </summary>
	internal static class ResourceUtils
	{
		/// <summary>
		/// Opens the embedded resource with the name, or whose name ends with "." and the name.
		/// </summary>
		/// <exception cref="FileNotFoundException">The assembly embeds no such resource.</exception>
		internal static Stream OpenStream(string name)
		{
			Assembly assembly = typeof(ResourceUtils).Assembly;
			string resourceName = assembly.GetManifestResourceNames().FirstOrDefault(item => string.Equals(item, name, StringComparison.OrdinalIgnoreCase) || item.EndsWith("." + name, StringComparison.OrdinalIgnoreCase));
			Stream stream = resourceName != null ? assembly.GetManifestResourceStream(resourceName) : null;
			if (stream == null)
			{
				throw new FileNotFoundException("The resource is not embedded in the assembly.", name);
			}
			return stream;
		}

		internal static Stream GetStream(string name) => OpenStream(name);

		internal static Stream Z(string name) => OpenStream(name);

		/// <summary>
		/// Opens the font program of the named font: the embedded one when the assembly has it,
		/// otherwise the installed font that the system matches to the name.
		/// </summary>
		internal static Func<Stream> hrl(string fontName)
		{
			return () =>
			{
				Assembly assembly = typeof(ResourceUtils).Assembly;
				if (assembly.GetManifestResourceNames().Any(item => item.IndexOf(fontName, StringComparison.OrdinalIgnoreCase) >= 0))
				{
					string resourceName = assembly.GetManifestResourceNames().First(item => item.IndexOf(fontName, StringComparison.OrdinalIgnoreCase) >= 0);
					return assembly.GetManifestResourceStream(resourceName);
				}
				using (SKTypeface typeface = SKTypeface.FromFamilyName(fontName) ?? SKTypeface.Default)
				using (SKStreamAsset asset = typeface.OpenStream())
				{
					if (asset == null)
					{
						throw new FileNotFoundException("No font program is available for the font.", fontName);
					}
					byte[] data = new byte[asset.Length];
					asset.Read(data, data.Length);
					return new MemoryStream(data, false);
				}
			};
		}
	}
}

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
		/// Opens the embedded resource with the name, or whose name ends with "." and the name. A
		/// font file (.ttf, .otf) that the assembly does not embed is replaced by the installed font
		/// that the system matches to the file's name.
		/// </summary>
		/// <exception cref="FileNotFoundException">The assembly embeds no such resource.</exception>
		internal static Stream OpenStream(string name)
		{
			Assembly assembly = typeof(ResourceUtils).Assembly;
			string resourceName = assembly.GetManifestResourceNames().FirstOrDefault(item => string.Equals(item, name, StringComparison.OrdinalIgnoreCase) || item.EndsWith("." + name, StringComparison.OrdinalIgnoreCase));
			Stream stream = resourceName != null ? assembly.GetManifestResourceStream(resourceName) : null;
			if (stream != null)
			{
				return stream;
			}
			string extension = Path.GetExtension(name);
			if (string.Equals(extension, ".ttf", StringComparison.OrdinalIgnoreCase) || string.Equals(extension, ".otf", StringComparison.OrdinalIgnoreCase))
			{
				return OpenInstalledFont(Path.GetFileNameWithoutExtension(name));
			}
			if (name == StringLookup.Get(-1718227262))
			{
				return CreateSrgbProfile();
			}
			throw new FileNotFoundException("The resource is not embedded in the assembly.", name);
		}

		/// <summary>
		/// The sRGB ICC profile (the output intent profile of PDF/A files), Flate-compressed. It is
		/// taken from the APP2 segment that the image encoder writes into a JPEG with the sRGB colour
		/// space.
		/// </summary>
		private static Stream CreateSrgbProfile()
		{
			byte[] jpeg;
			using (SKBitmap bitmap = new SKBitmap(new SKImageInfo(1, 1, SKColorType.Rgba8888, SKAlphaType.Premul, SKColorSpace.CreateSrgb())))
			using (SKImage image = SKImage.FromBitmap(bitmap))
			using (SKData data = image.Encode(SKEncodedImageFormat.Jpeg, 90))
			{
				jpeg = data.ToArray();
			}
			// Segments follow the start marker; an ICC segment holds "ICC_PROFILE\0", its sequence
			// number, the segment count and then the profile.
			for (int position = 2; position + 4 <= jpeg.Length && jpeg[position] == 0xFF && jpeg[position + 1] != 0xDA;)
			{
				int length = jpeg[position + 2] << 8 | jpeg[position + 3];
				if (jpeg[position + 1] == 0xE2 && length > 16 && System.Text.Encoding.ASCII.GetString(jpeg, position + 4, 11) == "ICC_PROFILE")
				{
					MemoryStream result = new MemoryStream();
					using (System.IO.Compression.ZLibStream zlib = new System.IO.Compression.ZLibStream(result, System.IO.Compression.CompressionLevel.Optimal, true))
					{
						zlib.Write(jpeg, position + 18, length - 16);
					}
					result.Position = 0L;
					return result;
				}
				position += 2 + length;
			}
			throw new FileNotFoundException("No sRGB colour profile is available.");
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
				string resourceName = assembly.GetManifestResourceNames().FirstOrDefault(item => item.IndexOf(fontName, StringComparison.OrdinalIgnoreCase) >= 0);
				if (resourceName != null)
				{
					return assembly.GetManifestResourceStream(resourceName);
				}
				return OpenInstalledFont(fontName);
			};
		}

		/// <summary>The program of the installed font that the system matches to the family name.</summary>
		private static Stream OpenInstalledFont(string familyName)
		{
			using (SKTypeface typeface = SKTypeface.FromFamilyName(familyName) ?? SKTypeface.Default)
			using (SKStreamAsset asset = typeface.OpenStream())
			{
				if (asset == null)
				{
					throw new FileNotFoundException("No font program is available for the font.", familyName);
				}
				byte[] data = new byte[asset.Length];
				asset.Read(data, data.Length);
				return new MemoryStream(data, false);
			}
		}
	}
}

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
			foreach (var icon in FileAttachmentIcons)
			{
				if (name == StringLookup.Get(icon.Key))
				{
					MemoryStream result = new MemoryStream();
					using (System.IO.Compression.ZLibStream zlib = new System.IO.Compression.ZLibStream(result, System.IO.Compression.CompressionLevel.Optimal, true))
					{
						zlib.Write(System.Text.Encoding.ASCII.GetBytes(icon.Value));
					}
					result.Position = 0L;
					return result;
				}
			}
			throw new FileNotFoundException("The resource is not embedded in the assembly.", name);
		}

		/// <summary>
		/// The Flate-compressed content streams of the file attachment icons, by the id of the name
		/// that the annotation opens them with: Paperclip (7 x 17), Attachment (a push pin, 14 x 20),
		/// Tag (20 x 16) and Graph (20 x 20). The annotation fills every path of the first two, the
		/// first two paths of Tag (its body) and paths 5 to 8 of Graph (its bars) with its colour.
		/// </summary>
		private static readonly System.Collections.Generic.KeyValuePair<int, string>[] FileAttachmentIcons =
		{
			new(-1718231744, "0 G 0.5 w 3.5 0.5 m 1.8 0.5 0.5 1.8 0.5 3.5 c 0.5 13.5 l 0.5 15.2 1.8 16.5 3.5 16.5 c 5.2 16.5 6.5 15.2 6.5 13.5 c 6.5 5 l 5 5 l 5 13.5 l 5 14.3 4.3 15 3.5 15 c 2.7 15 2 14.3 2 13.5 c 2 3.5 l 2 2.7 2.7 2 3.5 2 c 4.3 2 5 2.7 5 3.5 c 5 4 l 6.5 4 l 6.5 3.5 l 6.5 1.8 5.2 0.5 3.5 0.5 c h B\n"),
			new(-1718231682, "0 G 0.5 w 7 0.5 m 6.2 8 l 7.8 8 l h B 3 8 m 11 8 l 11 10 l 9 10 l 9 16 l 11 16 l 11 19.5 l 3 19.5 l 3 16 l 5 16 l 5 10 l 3 10 l h B\n"),
			new(-1718231753, "0 G 0.5 w 0.5 8 m 6 14 l 19.5 14 l 19.5 2 l 6 2 l h B 16 2 m 19.5 2 l 19.5 14 l 16 14 l h B 1 g 4 6.5 3 3 re B 9 10 m 14 10 l 9 6 m 14 6 l S\n"),
			new(-1718231579, "1 g 0 G 0.5 w 0.5 0.5 19 19 re B 3 3 m 3 17 l S 3 3 m 18 3 l S 2 10 m 3 10 l S 2 17 m 3 17 l S 4.5 3 2.5 6 re B 8 3 2.5 10 re B 11.5 3 2.5 4 re B 15 3 2.5 12 re B\n"),
		};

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

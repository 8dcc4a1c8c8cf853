using System.IO;

/// <summary>A picture: the encoded image data and its outline (ibd).</summary>
internal sealed class Yk : DrawableBase
{
	private readonly byte[] data;
	private readonly hk outline;

	public Yk(DocumentModel document, IShapeCommand command, Stream stream)
		: base(document, command)
	{
		data = ReadAll(stream);
		outline = new hk(this);
	}

	private static byte[] ReadAll(Stream stream)
	{
		MemoryStream memory = stream as MemoryStream;
		if (memory != null)
		{
			return memory.ToArray();
		}
		using (MemoryStream copy = new MemoryStream())
		{
			stream.CopyTo(copy);
			return copy.ToArray();
		}
	}

	public byte[] Data() { return data; }
	public hk ibd() { return outline; }

	/// <summary>True for JPEG data, false for everything else, which is stored as PNG.</summary>
	public bool IsJpeg() { return data.Length > 2 && data[0] == 0xFF && data[1] == 0xD8; }

	public override Category GetElementKind() { return Category.Picture; }

	internal override void Render(RenderTarget target, RenderState renderState, Dimensions size, RenderOptions options)
	{
		ApplyRotationAndFlip(options, size, true, true);
		target.Draw(this, renderState, size, options);
	}

	protected override Document2 CloneElement(bool deep)
	{
		Yk copy = new Yk(Z(), Container().OkFgZ(), new MemoryStream(data));
		copy.Rotation(Rotation());
		copy.Flip(Flip());
		return copy;
	}
}

/// <summary>
/// The RC4 stream cipher of the standard security handler. Z(key) sets the key and restarts the
/// key stream; u and the two-buffer Z forms encrypt or decrypt (the same operation) with the
/// running key stream.
/// </summary>
internal sealed class Rc4Cipher
{
	private readonly byte[] state = new byte[256];

	private int x;

	private int y;

	internal void Z(byte[] key) => this.Z(key, 0, key.Length);

	internal void Z(byte[] key, int offset, int length)
	{
		for (int i = 0; i < 256; i++)
		{
			this.state[i] = (byte)i;
		}
		int j = 0;
		for (int i = 0; i < 256; i++)
		{
			j = (j + this.state[i] + key[offset + i % length]) & 0xFF;
			byte swap = this.state[i];
			this.state[i] = this.state[j];
			this.state[j] = swap;
		}
		this.x = 0;
		this.y = 0;
	}

	/// <summary>
	/// Transforms the data in place.
	/// </summary>
	internal void u(byte[] data) => this.Z(data, 0, data.Length, data, 0);

	internal void u(byte[] data, int offset, int length) => this.Z(data, offset, length, data, offset);

	internal void Z(byte[] input, byte[] output) => this.Z(input, 0, input.Length, output, 0);

	internal void Z(byte[] input, int inputOffset, int length, byte[] output, int outputOffset)
	{
		for (int k = 0; k < length; k++)
		{
			this.x = (this.x + 1) & 0xFF;
			this.y = (this.y + this.state[this.x]) & 0xFF;
			byte swap = this.state[this.x];
			this.state[this.x] = this.state[this.y];
			this.state[this.y] = swap;
			output[outputOffset + k] = (byte)(input[inputOffset + k] ^ this.state[(this.state[this.x] + this.state[this.y]) & 0xFF]);
		}
	}
}

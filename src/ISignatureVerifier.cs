/// <summary>
/// Checks a byte array against a signature string, returning the result.
/// </summary>
internal interface ISignatureVerifier
{
    bool Verify(byte[] data, string signature);
}

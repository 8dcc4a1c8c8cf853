/*
 * Exception carrying a numeric code and text. A RenderErrorCode supplies the message from its
 * description, the code, and its enum name as text; a plain string gives code 0.
 */
using System;

internal sealed class RenderException : Exception, IErrorCodeProvider
{
    public RenderException(RenderErrorCode code) : base(CollectionExtensions.GetDescription(code)) { SetErrorCode((byte)code); SetText(code.ToString()); }
    public RenderException(string text) { SetErrorCode(0); SetText(text); }
    public string GetText() => text;

    private void SetText(string value) => text = value;
    public int ErrorCode => errorCode;
    private void SetErrorCode(int value) => errorCode = value;

    private string text;
    private int errorCode;
}

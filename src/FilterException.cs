/*
 * Carries an integer error code and an ErrorContext alongside the message. Both are set once in
 * the constructor and only read afterwards, because their setters are private.
 */
using System;

internal sealed class FilterException : Exception {
    private ErrorContext context;

    private int errorCode;

    public FilterException(int code, string message, ErrorContext context)
        : base(message) {
        SetErrorCode(code);
        SetContext(context);
    }

    public ErrorContext GetContext() {
        return context;
    }
    private void SetContext(ErrorContext value) {
        context = value;
    }

    public int GetErrorCode() {
        return errorCode;
    }
    private void SetErrorCode(int value) {
        errorCode = value;
    }
}

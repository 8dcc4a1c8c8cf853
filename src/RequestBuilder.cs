using System;
using System.Collections.Generic;
using System.IO;
using System.Net;

/// <summary>
/// Builds an HTTP response.
/// </summary>
internal sealed class RequestBuilder : FontResult, IDisposable
{
    Context                    version;
    HttpStatusCode             statusCode;
    Dictionary<string, string> headers;
    Stream                     content;
    bool                       ownsContent;

    /// <summary>
    /// A new builder starts with status OK, no headers and Stream.Null that it does not own, so
    /// disposing it untouched releases nothing.
    /// </summary>
    RequestBuilder()
    {
        this.version     = Context.Z(StringLookup.Z(-1718198609));
        this.statusCode  =  HttpStatusCode.OK;
        this.headers     =  new Dictionary<string, string>();
        this.content     =  Stream.Null;
        this.ownsContent =  false;
    }

    /// <summary>
    /// The builder comes back typed as FontResult, so callers configure it only inside the delegate
    /// and afterwards see just the getters.
    /// </summary>
    public static FontResult Create(Action<RequestBuilder> configure)
    {
        RequestBuilder builder = new RequestBuilder();
        configure(builder);
        return builder;
    }

    Context FontResult.GetVersion()
    {
        return this.version;
    }

    Stream FontResult.GetContent()
    {
        return this.content;
    }

    IDictionary<string, string> FontResult.GetHeaders()
    {
        return this.headers;
    }

    HttpStatusCode FontResult.GetStatusCode()
    {
        return this.statusCode;
    }

    /// <summary>
    /// Sets the protocol version.
    /// </summary>
    /// <param name="version">The protocol version.</param>
    /// <returns>This instance.</returns>
    public RequestBuilder WithUrl(Context version)
    {
        this.version = version;
        return this;
    }

    /// <summary>
    /// Sets the protocol version.
    /// </summary>
    /// <param name="version">The protocol version.</param>
    /// <returns>This instance.</returns>
    public RequestBuilder WithUrl(string version)
    {
        // A null string becomes the empty string before it reaches Context.Z.
        return this.WithUrl(Context.Z(version ?? string.Empty));
    }

    /// <summary>
    /// Sets the protocol version.
    /// </summary>
    /// <param name="version">The protocol version.</param>
    /// <returns>This instance.</returns>
    public RequestBuilder WithUrl(Uri version)
    {
        return this.WithUrl(Context.Z(version));
    }

    /// <summary>
    /// Sets the content type.
    /// </summary>
    /// <param name="contentType">The content type.</param>
    /// <returns>This instance.</returns>
    public RequestBuilder WithContentType(string contentType)
    {
        // The content type is stored as an ordinary header, so a later WithHeader call with the
        // same key replaces it.
        return this.WithHeader(StringTable2.Text52, contentType);
    }

    /// <summary>
    /// Sets the status code.
    /// </summary>
    /// <param name="status">The status code.</param>
    /// <returns>This instance.</returns>
    public RequestBuilder WithStatus(HttpStatusCode status)
    {
        this.statusCode = status;
        return this;
    }

    /// <summary>
    /// Sets the status code.
    /// </summary>
    /// <param name="status">The status code.</param>
    /// <returns>This instance.</returns>
    public RequestBuilder WithStatus(int status)
    {
        // The cast does not check the value, so any int passes through, including ones with no
        // named HttpStatusCode.
        return this.WithStatus((HttpStatusCode)status);
    }

    /// <summary>
    /// Applies an HTTP header to the message.
    /// </summary>
    /// <param name="key">The header name.</param>
    /// <param name="value">The header value.</param>
    /// <returns>This instance.</returns>
    public RequestBuilder WithHeader(string key, string value)
    {
        // The indexer makes the last value win for a key. Keys use the default case-sensitive
        // string comparison, so names that differ only in case are kept as separate entries.
        this.headers[key] = value;
        return this;
    }

    /// <summary>
    /// Applies the given HTTP headers to the message.
    /// </summary>
    /// <param name="obj">The object from which to obtain the headers and values.</param>
    /// <returns>This instance.</returns>
    public RequestBuilder WithHeaders(object obj)
    {
        // Property names of the object become header names.
        var values = CollectionExtensions.ToPropertyDictionary(obj);
        return this.WithHeaders((IDictionary<string, string>)values);
    }

    /// <summary>
    /// Applies the given HTTP headers to the message.
    /// </summary>
    /// <param name="headers">The headers.</param>
    /// <returns>This instance.</returns>
    public RequestBuilder WithHeaders(IDictionary<string, string> headers)
    {
        // Headers are applied in enumeration order, so a duplicate key keeps the value applied
        // last.
        foreach (var header in headers)
        {
            this.WithHeader(header.Key, header.Value);
        }
        return this;
    }

    /// <summary>
    /// Sets the content of the message as a <see cref="string"/>.
    /// </summary>
    /// <param name="content">The content.</param>
    /// <returns>This instance.</returns>
    /// <exception cref="ArgumentNullException"><paramref name="content"/> is <c>null</c>.</exception>
    public RequestBuilder WithBody(string content)
    {
        // Any previous content is released first, so an owned stream is not leaked when the body
        // is replaced.
        this.ReleaseContent();

        // The UTF-8 encoding without BOM means the stream starts directly with the text bytes. A
        // null string throws ArgumentNullException here.
        byte[] bytes = CharsetEncodings.Utf8NoBom.GetBytes(content);
        this.content = new MemoryStream(bytes);
        this.ownsContent = true;
        return this;
    }

    /// <summary>
    /// Sets the content of the message as a <see cref="Stream"/>.
    /// </summary>
    /// <param name="content">The content.</param>
    /// <param name="ownsContent">Whether the stream is disposed with this instance.</param>
    /// <returns>This instance.</returns>
    public RequestBuilder WithStream(Stream content, bool ownsContent)
    {
        this.ReleaseContent();
        this.content     = content;
        this.ownsContent = ownsContent;
        return this;
    }

    /// <summary>
    /// Only owned streams are disposed, and a caller's stream passed with ownsContent false stays
    /// open. Afterwards the content is null rather than Stream.Null.
    /// </summary>
    void ReleaseContent()
    {
        if (this.ownsContent)
            this.content?.Dispose();
        this.ownsContent = false;
        this.content     = null;
    }

    /// <summary>
    /// Repeated calls are harmless, because the first call clears ownsContent.
    /// </summary>
    void IDisposable.Dispose()
    {
        this.ReleaseContent();
    }
}

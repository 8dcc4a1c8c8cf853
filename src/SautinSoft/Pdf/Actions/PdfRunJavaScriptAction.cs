/*
 * Wraps a PDF action dictionary whose JS entry holds the script, either as a string or as a
 * stream. Reading returns the string's text, or decodes the whole stream into text. Writing reuses
 * an existing JS stream or creates a new indirect, Flate-filtered one, then writes the text as
 * UTF-16BE. Wrappers come from FromDictionary. CreateDefault builds a dictionary with S set to
 * JavaScript and a preset JS value.
 */
using System;
using System.IO;
using SautinSoft.Pdf.Filters;
using SautinSoft.Pdf.Objects;
using SautinSoft.Pdf.Text;

namespace SautinSoft.Pdf.Actions
{
  /// <summary>
  /// Represents a <see cref="T:SautinSoft.Pdf.Actions.PdfAction" /> that runs JavaScript code.
  /// </summary>
  /// <remarks>You can Run JavaScript code using the action.</remarks>
  public sealed class PdfRunJavaScriptAction : PdfAction
  {
    private PdfRunJavaScriptAction(PdfDictionary dictionary)
      : base(dictionary)
    {
    }

    /// <summary>Gets or sets the JavaScript source code.</summary>
    /// <exception cref="T:System.ArgumentNullException">When setting, the value is null.</exception>
    /// <value>
    /// Type: <see cref="T:System.String" />
    /// The JavaScript source code.
    /// </value>
    public string JavaScript
    {
      get
      {
        // Only a String or Stream value for JS is accepted here; the two branches below handle
        // each kind.
        PdfBasicObject entry = DictionaryChain.GetEntryResolved(this.GetDictionary(), PdfName.JS, true, new PdfBasicObjectType[] { PdfBasicObjectType.String, PdfBasicObjectType.Stream });
        PdfString text = entry as PdfString;
        if (text != null)
          return text.ToString();
        PdfStream stream;
        if ((stream = entry as PdfStream) != null)
        {
          Stream stream2 = stream.Open(PdfStreamDataMode.Read, PdfStreamDataState.Decoded);
          try
          {
            // The buffer is sized to the decoded length, so the whole script is read in one call
            // and then turned into text.
            byte[] array = new byte[stream2.Length];
            stream2.Read(array, 0, array.Length);
            return PdfString.DecodeBytes(array);
          }
          finally
          {
            if (stream2 != null)
              stream2.Dispose();
          }
        }
        // Reached when JS is absent or resolves to neither a string nor a stream.
        return null;
      }
      set
      {
        // Empty text is rejected as well as null.
        if (string.IsNullOrEmpty(value))
          throw new ArgumentNullException(StringLookup.Z(-1718231471));
        PdfStream pdfStream = DictionaryChain.GetEntryResolved(this.GetDictionary(), PdfName.JS, true, new PdfBasicObjectType[] { PdfBasicObjectType.String, PdfBasicObjectType.Stream }) as PdfStream;
        // A string-valued or absent JS entry yields null here, so it is replaced by a new stream
        // rather than overwritten in place.
        if (pdfStream == null)
        {
          pdfStream = PdfStream.Create();
          pdfStream.Filters.AddFilter(PdfFilterType.FlateDecode);
          this.GetDictionary()[PdfName.JS] = pdfStream.ToIndirect(true);
        }
        // The stream is opened in its decoded state, so the Flate filter compresses the bytes
        // written.
        using (Stream stream = pdfStream.Open(PdfStreamDataMode.Write, PdfStreamDataState.Decoded))
        {
          byte[] bytes = Text.PdfEncodingExtensions.GetBytes(PdfEncoding.UTF16BE, value);
          stream.Write(bytes, 0, bytes.Length);
        }
      }
    }

    /// <summary>Gets the type of this action.</summary>
    /// <value>
    /// Type: <see cref="T:SautinSoft.Pdf.Actions.PdfActionType" />
    /// Value is <see cref="F:SautinSoft.Pdf.Actions.PdfActionType.RunJavaScript" />.
    /// </value>
    public override PdfActionType ActionType
    {
      get
      {
        return PdfActionType.RunJavaScript;
      }
    }

    internal static PdfRunJavaScriptAction FromDictionary(PdfDictionary dictionary)
    {
      // Wrapper creation goes through GetOrCreate, keyed on this dictionary.
      return PdfObjectExtensions.GetOrCreate(dictionary, () => new PdfRunJavaScriptAction(dictionary));
    }

    internal static PdfRunJavaScriptAction CreateDefault()
    {
      PdfDictionary dictionary = PdfDictionary.Create();
      dictionary[PdfName.S] = PdfName.JavaScript;
      dictionary[PdfName.JS] = PdfString.dcg;
      return PdfRunJavaScriptAction.FromDictionary(dictionary);
    }
  }
}

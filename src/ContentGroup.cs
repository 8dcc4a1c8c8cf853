/*
 * Presents a group of content items over a ConfigSource. Its text and flag properties are read and
 * written through FlagHelper, keyed by CharsetKeyword values, and several of them fall back to
 * document values when nothing is stored. Validation walks the items that EnumerateChildren
 * yields. Render and RenderAsync both go through RenderPage, which checks the document's Sandboxed
 * flag and validation, builds a Context from Author, and hands it to RenderByScheme.
 * RenderByScheme picks one writer from the Context code and the RequestMethod parsed from
 * Keywords. Each writer fills a ResourceEntry through CollectEntries and ends in a RenderResult.Z
 * call, in most cases through Navigate.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using String = System.String;

internal sealed partial class ContentGroup : ElementBase, IContentSource, IDocumentScope, IElement, ContentNode, IContentHost, IElementContainer, IParentNode, IElementOwner, IElementTarget, IElementAccessor
{
    /// <summary>
    /// Stays null until Elements() first creates it on demand.
    /// </summary>
    private ElementCollection elements;

    public ContentGroup(ConfigSource document, String name = null)
        : base(document, DefaultArgs.MA, name, ElementFlags.Container)
    { }

    #region Implementing the IContentSource interface

    public IElement this[int index] => Elements()[index];

    public IElement GetElement(String key) => Elements().Z(key);

    public String Path
    {
        get { return FlagHelper.Z((IPropertyHost)this, CharsetKeyword.Z); }
        set { FlagHelper.Z((IPropertyHost)this, CharsetKeyword.Z, value, false); }
    }

    public int ElementCount
    {
        get { return Elements().FSFgZ(); }
    }

    public ElementCollection Elements()
    {
        return elements ?? (elements = new ElementCollection(this, null));
    }

    ListSource IContentSource.m => Elements();

    public String Name
    {
        get { return FlagHelper.Z((IPropertyHost)this, CharsetKeyword.XA); }
        set { FlagHelper.Z((IPropertyHost)this, CharsetKeyword.XA, value, false); }
    }

    public String Author
    {
        // When no Author is stored, the getter falls back to iva().DSFgC(), the same value
        // RenderPage uses when Author is empty.
        get { return FlagHelper.Z((IPropertyHost)this, CharsetKeyword.t) ?? iva().DSFgC(); }
        set { FlagHelper.Z((IPropertyHost)this, CharsetKeyword.t, value, false); }
    }

    public String Subject
    {
        get { return FlagHelper.Z((IPropertyHost)this, CharsetKeyword.GA); }
        set { FlagHelper.Z((IPropertyHost)this, CharsetKeyword.GA, value, false); }
    }

    public String Language
    {
        // The stored value passes through StringHelper.t, and m7.O is used when that gives null.
        get { return StringHelper.t(FlagHelper.Z((IPropertyHost)this, CharsetKeyword.PA)) ?? m7.O; }
        set { FlagHelper.Z((IPropertyHost)this, CharsetKeyword.PA, value, false); }
    }

    /// <summary>
    /// Locale has no storage of its own; reads and writes both go to Language.
    /// </summary>
    public String Locale
    {
        get { return Language; }
        set { Language = value; }
    }

    public String Keywords
    {
        // RenderPage parses this value as a RequestMethod, so the q3.Z fallback decides the method
        // when nothing is stored.
        get { return StringHelper.M(FlagHelper.Z((IPropertyHost)this, CharsetKeyword.KA)) ?? q3.Z; }
        set { FlagHelper.Z((IPropertyHost)this, CharsetKeyword.KA, value, false); }
    }

    public bool NoValidate
    {
        get { return FlagHelper.itv((IPropertyHost)this, CharsetKeyword.TA); }
        set { FlagHelper.Z((IPropertyHost)this, CharsetKeyword.TA, value); }
    }

    public String Description
    {
        // An unset Description reads as an empty string, so the RenderAsync overloads never pass
        // null to ServiceProvider.gsd.
        get { return FlagHelper.Z((IPropertyHost)this, CharsetKeyword.c) ?? string.Empty; }
        set { FlagHelper.Z((IPropertyHost)this, CharsetKeyword.c, value, false); }
    }

    public Task<IDocument> RenderAsync()
    {
        // Rendering runs to completion before any task is made. A null from RenderPage (sandboxed
        // document or failed validation) is passed on to ServiceProvider.u, and no cancellation
        // token is used.
        RenderResult ha = Render();

        return ServiceProvider.u(ServiceProvider.gsd(((IPropertyHost)this).Z(), Description), ha, default(CancellationToken));
    }

    public Task<IDocument> RenderAsync(IDocumentScope before)
    {
        RenderResult ha = Render(before);

        return ServiceProvider.u(ServiceProvider.gsd(((IPropertyHost)this).Z(), Description), ha, default(CancellationToken));
    }

    public RenderResult Render()
    {
        return RenderPage(this, true);
    }

    public RenderResult Render(IDocumentScope before)
    {
        // A null scope falls back to this group. Passing firstPage false is what lets RenderPage
        // run its validation check.
        return RenderPage(before ?? this, false);
    }

    public void Reset()
    {
        // DUFgZ is called with no arguments on each item, and the using block disposes the
        // enumerator even when a call throws.
        using (IEnumerator<ContentItem> parts = Elements().Z())
        {
            while (parts.MoveNext())
                parts.Current.DUFgZ();
        }
    }

    /// <summary>
    /// The loop does not stop at the first failure, so every child's validator runs, and the result
    /// is true when no children are yielded.
    /// </summary>
    public bool Validate()
    {
        IEnumerable<ContentItem> g = EnumerateChildren();

        bool result = true;
        foreach (ContentItem p in g)
        {
            if (ElementValidator.Z((IContentHost)p, ValidationRule.Z, false, true) == false)
                result = false;
        }

        return result;
    }

    /// <summary>
    /// This is a lazy iterator, so the document flags and items are read when the caller
    /// enumerates, not when the method is called.
    /// </summary>
    IEnumerable<ContentItem> EnumerateChildren()
    {
        ConfigSource doc = iva();

        // In paged mode every document item is yielded except hN items whose iwf() is zero or
        // less, and the other rules are skipped.
        if ((doc.jlz() & uA.Paged) == uA.Paged)
        {
            foreach (ContentItem part in doc.DSZ())
            {
                hN nt;
                if ((nt = part as hN) == null || nt.iwf() > 0)
                    yield return part;
            }
            yield break;
        }

        // When the document is not the object NodeFilter.Z returns for a new ga around this group,
        // items whose LtFgu() is true are yielded first.
        if (!ReferenceEquals(doc, NodeFilter.Z((gR)(ElementBase)new ga(this))))
            foreach (ContentItem part in doc.DSZ())
                if (part.LtFgu())
                    yield return part;

        // Next come items whose LtFgu() is false and that are tied to this group both directly
        // through LtFgZ() and through NodeFilter.Z.
        foreach (ContentItem part in doc.DSZ())
            if (!part.LtFgu() && ReferenceEquals(NodeFilter.Z(part, part.LtFgZ()), this) &&
                ReferenceEquals(part.LtFgZ(), this))
                yield return part;

        yield break;
    }

    /// <summary>
    /// This checks the same items as Validate, but only the first failing item gets nwFgu; later
    /// failures just set the result to false.
    /// </summary>
    public bool ReportValidity()
    {
        IEnumerable<ContentItem> src = EnumerateChildren();

        bool result = true;
        bool firstFailed = false;
        foreach (ContentItem p in src)
        {
            if (ElementValidator.Z((IContentHost)p, ValidationRule.Z, false, true) == false)
            {
                if (firstFailed == false)
                {
                    ((ElementBase)p).nwFgu();
                    firstFailed = true;
                }

                result = false;
            }
        }

        return result;
    }

    public void Complete()
    {
    }

    #endregion

    #region Rendering

    RenderResult RenderPage(IDocumentScope before, bool firstPage)
    {
        ConfigSource doc = iva();

        // With the Sandboxed flag set, nothing is rendered and null is returned.
        if ((doc.jlz() & uA.Sandboxed) != uA.Sandboxed)
        {
            // Validation is skipped on the first page, when the before scope has CharsetKeyword.n
            // set, or when NoValidate is true. When it does run and fails, ElementValidator.Z is
            // called on this group and null is returned.
            if (firstPage == false && !((IElement)before).G0FgZ(CharsetKeyword.n) &&
                !NoValidate && !Validate())
                ElementValidator.Z((IContentHost)this, ValidationRule.Z, false, false);
            else
            {
                // An empty Author builds the Context from the document's DSFgC(). Otherwise
                // NodeEnumerators.Z resolves Author against this group.
                Context temp = string.IsNullOrEmpty(Author) ?
                    new Context(doc.DSFgC()) : NodeEnumerators.Z((ContentNode)this, Author);
                string code = temp.m();

                // RequestMethod.Get is passed as the fallback when Keywords is turned into a
                // method.
                RequestMethod format = StringHelper.Z<RequestMethod>(Keywords, RequestMethod.Get);
                return RenderByScheme(format, code, temp, before);
            }
        }
        return null;
    }

    /// <summary>
    /// The code is matched against the HttpVerbNames groups in order. Inside the first three
    /// groups, Get and Post choose different writers, and any other method drops through to
    /// RenderWithQuery, the same as a code that matches no group. The last group always goes to
    /// Navigate. For example, a code matching HttpVerbNames.U with Post goes to
    /// RenderWithReplacedBody.
    /// </summary>
    RenderResult RenderByScheme(RequestMethod format, string encoding, Context js, IDocumentScope before)
    {
        if (StringHelper.haf(encoding, HttpVerbNames.arz, HttpVerbNames.asa))
        {
            if (format == RequestMethod.Get) return RenderWithQuery(js, before);
            if (format == RequestMethod.Post) return RenderWithEntityBody(js, before);
        }
        else if (StringHelper.Z(encoding, HttpVerbNames.U))
        {
            if (format == RequestMethod.Get) return Navigate(js);
            if (format == RequestMethod.Post) return RenderWithReplacedBody(js, before);
        }
        else if (StringHelper.Z(encoding, HttpVerbNames.b))
        {
            if (format == RequestMethod.Get) return RenderWithHeaders(js, before);
            if (format == RequestMethod.Post) return RenderWithBody(js, before);
        }
        else if (StringHelper.haf(encoding, HttpVerbNames.C, HttpVerbNames.y))
        {
            return Navigate(js);
        }
        return RenderWithQuery(js, before);
    }

    RenderResult RenderWithReplacedBody(Context js, IDocumentScope before)
    {
        // An empty Name falls back to the document's DSFgy() as the charset name given to
        // ResourceStreamFactory.Z.
        String iso1252 = string.IsNullOrEmpty(Name) ?
            iva().DSFgy() : Name;

        ResourceEntry pdf = CollectEntries(before);
        string meta = Language;
        string table = string.Empty;
        using (var sr = new StreamReader(ResourceStreamFactory.Z(pdf, meta, iso1252)))
            table = sr.ReadToEnd();

        // The second marker is checked only when the first is absent. When t() holds neither
        // marker, the text that was read is not written into js, and js reaches Navigate
        // unchanged.
        if (js.t().Contains(StringLookup.Z(-1718208159)))
        {
            table = StringHelper.Z(CharsetEncodings.LookupEncodingLowerC.GetBytes(table));
            js.b(StringHelper.Z(js.t(), StringLookup.Z(-1718208159), table));
        }
        else if (js.t().Contains(StringLookup.Z(-1718208146)))
        {
            table = StringHelper.Z(CharsetEncodings.Utf8NoBom.GetBytes(table));
            js.b(StringHelper.Z(js.t(), StringLookup.Z(-1718208146), table));
        }

        return Navigate(js);
    }

    RenderResult RenderWithHeaders(Context js, IDocumentScope before)
    {
        Stream src = CollectEntries(before).u(CharsetEncodings.LookupEncodingLowerC);

        String t = String.Empty;
        using (var sr = new StreamReader(src))
            t = sr.ReadToEnd();

        // All occurrences of the first looked-up string are replaced before the text is stored
        // through js.e.
        js.e(t.Replace(StringLookup.Z(-1718199552), StringLookup.Z(-1718208139)));
        return Navigate(js);
    }

    RenderResult RenderWithBody(Context js, IDocumentScope before)
    {
        ResourceEntry pdf = CollectEntries(before);
        string meta = Language;
        Encoding iso1252 = CharsetEncodings.LookupEncodingLowerC;
        Stream src = ResourceStreamFactory.Z(pdf, meta, iso1252);
        string t = String.Empty;

        using (var sr = new StreamReader(src))
            t = sr.ReadToEnd();

        // The text is encoded with the same LookupEncodingLowerC encoding used to open the stream,
        // converted by StringHelper.Z, and placed after a looked-up prefix.
        js.e(StringLookup.Z(-1718208253) + StringHelper.Z(iso1252.GetBytes(t)));
        return Navigate(js);
    }

    RenderResult Navigate(Context js)
    {
        return RenderResult.Z(js, (ContentNode)this, iva().DSFgC());
    }

    RenderResult RenderWithEntityBody(Context js, IDocumentScope before)
    {
        string iso1252 = string.IsNullOrEmpty(Name) ?
            iva().DSFgy() : Name;
        ResourceEntry pdf = CollectEntries(before);
        string meta = Language;

        Stream imgSource = ResourceStreamFactory.Z(pdf, meta, iso1252);
        // When StringHelper.u matches meta against m7.I, meta is rebuilt as m7.I plus a looked-up
        // separator plus pdf.Z(). The stream itself is left unchanged.
        if (StringHelper.u(meta, m7.I))
            meta = string.Concat(m7.I, StringLookup.Z(-1718208241), pdf.Z());
        return RenderResult.Z(js, imgSource, meta, (ContentNode)this, iva().DSFgC());
    }

    RenderResult RenderWithQuery(Context js, IDocumentScope before)
    {
        String iso1252 = string.IsNullOrEmpty(Name) ?
            iva().DSFgy() : Name;
        ResourceEntry pdf = CollectEntries(before);

        // The name is Name or the document fallback, and it is resolved to an Encoding that pdf.u
        // uses to produce the stream.
        Encoding enc = CharsetEncodings.GetEncodingByName(iso1252);

        using (var sr = new StreamReader(pdf.u(enc)))
            js.e(sr.ReadToEnd());
        return Navigate(js);
    }

    /// <summary>
    /// A fresh entry is filled on every call. Only items from NodeFilter.Z whose LtFgu() is false,
    /// whose c0FgZ() is not an IU, and whose LtFgZ() is this group write into it through DUFgZ(iso,
    /// before).
    /// </summary>
    ResourceEntry CollectEntries(IDocumentScope before)
    {
        ResourceEntry iso = new ResourceEntry();
        foreach (ContentItem def in NodeFilter.Z<ContentItem>((ContentNode)this, true, null))
        {
            if (def.LtFgu() == false && !(((iR)def).c0FgZ() is IU) &&
                ReferenceEquals(def.LtFgZ(), this))
                def.DUFgZ(iso, before);
        }
        return iso;
    }

    #endregion
}

/*
 * Pretty-prints markup by putting a line break and indentation in front of the base serializer's
 * output. Where text touches an element without whitespace between them, the run stays on one
 * line. A depth counter rises when an element opens and falls when it closes, so each opening call
 * must be paired with its SerializeClosing in document order.
 */
using System;
using System.Linq;

internal sealed class IndentedTextSerializer : MarkupSerializer
{
    #region Variables

    private string indent;
    private string nextLine;
    private int indentLevel;

    #endregion

    #region Constructor

    public IndentedTextSerializer()
    {
        this.indentLevel = 0;
        this.indent = "    ";
        this.nextLine = "\n";
    }

    #endregion

    #region Properties

    public string IndentUnit
    {
        set { this.indent = value; }
        get { return this.indent; }
    }

    public string NewLine
    {
        set { this.nextLine = value; }
        get { return this.nextLine; }
    }

    #endregion

    #region Methods

    public override string Serialize(CommentNode comment)
    {
        return this.CreateIndent() + base.Serialize(comment);
    }

    public override string Serialize(DocumentTypeNode documentType)
    {
        string indent = string.Empty;
        if (((ContentNode)documentType).ParentNode != null)
            indent = this.CreateIndent();

        return string.Concat(indent, base.Serialize(documentType), this.NewLine);
    }

    public override string Serialize(ProcessingInstructionNode instruction)
    {
        return this.CreateIndent() + base.Serialize(instruction);
    }

    public override string Serialize(TextNode text)
    {
        string data = text.Data;
        string indent = string.Empty;
        string value = data.Replace('\n', ' ');

        // Trailing whitespace is kept when another text node follows, so adjacent text runs still
        // join with their spacing.
        if (!(((ContentNode)text).NextSibling is TextNode))
            value = value.TrimEnd();

        if (value.Length > 0 && !(text.PreviousSibling is TextNode) && CharClass.IsWhiteSpace(value[0]))
        {
            value = value.TrimStart();
            indent = this.CreateIndent();
        }

        return string.Concat(indent, MarkupSerializer.EscapeText(value));
    }

    public override string Serialize(IElement element, bool selfClosing)
    {
        string indent = string.Empty;
        var previous = ((ContentNode)element).PreviousSibling as TextNode;

        if (((ContentNode)element).ParentNode != null)
        {
            // An element right after text that ends without whitespace stays inline, so "a<b>"
            // keeps the tag on the same line as the text.
            if (previous == null || EndsWithWhiteSpace((TextNode)previous))
                indent = this.CreateIndent();
        }

        // The indent was built before this increment, so the opening tag sits at the parent's
        // depth and its children sit one level deeper.
        this.indentLevel++;
        return string.Concat(indent, base.Serialize(element, selfClosing));
    }

    public override string SerializeClosing(IElement element, bool selfClosing)
    {
        // Decrementing first puts the closing tag back at the same depth as its opening tag.
        this.indentLevel--;
        string indent = string.Empty;
        var last = ((ContentNode)element).LastChild as TextNode;

        if (((ContentNode)element).HasChildNodes)
        {
            if (last == null || EndsWithWhiteSpace((TextNode)last))
                indent = this.CreateIndent();
        }

        return string.Concat(indent, base.SerializeClosing(element, selfClosing));
    }

    private static bool EndsWithWhiteSpace(TextNode text)
    {
        // Reads the raw Data, so whitespace that Serialize(TextNode) trimmed from the output still
        // counts here.
        string data = text.Data;
        return data.Length > 0 && CharClass.IsWhiteSpace(data[data.Length - 1]);
    }

    private string CreateIndent()
    {
        // With the defaults at depth 2, this gives "\n" followed by eight spaces.
        return this.nextLine + string.Join(string.Empty, Enumerable.Repeat(indent, indentLevel));
    }

    #endregion
}

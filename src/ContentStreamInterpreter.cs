/*
 * Turns a PDF content stream into a tree of content elements. Parse reads operands up to each
 * operator name and runs the handler registered for that name in a static table; names with no
 * handler are skipped. All handlers work on one shared interpreter state: a stack of ContentScope
 * values whose top is the current graphics state, the group that receives new elements, the
 * pending path and its current point, and the text and text-line matrices. Path-building operators
 * grow the pending path, and painting operators attach the current scope to that path and append
 * it to the group. Saving the state opens a nested group and pushes a scope, restoring pops both,
 * and text operators move the text matrices and emit text elements placed by them.
 */
using System.Collections.Generic;
using SautinSoft.Pdf;
using SautinSoft.Pdf.Content;
using SautinSoft.Pdf.Content.Colors;
using SautinSoft.Pdf.Content.Text;
using SautinSoft.Pdf.Objects;
using System.Runtime.CompilerServices;
using System.Linq;
using System;
using System.IO;
using SautinSoft.Pdf.Content.Marked;
using SautinSoft.Pdf.Content.Patterns;

internal sealed partial class ContentStreamInterpreter
{
    /// <summary>
    /// Fills the shared operator table, once per process. Most keys get their own handler. One
    /// FillPathOperator serves two keys. The composite handlers are built from the same
    /// ConcatMatrixOperator, SetTextRiseOperator, NextLineOperator, SetWordSpacingOperator and
    /// SetWordSpacingValueOperator instances that are registered on their own keys, so a composite
    /// operator has the same effect as running its parts in sequence. Handlers hold only readonly
    /// references to other handlers and no per-document data, which lets every interpreter share
    /// them.
    /// </summary>
    static ContentStreamInterpreter()
    {
        OperationHandlers[PdfName.YA] = new SetDefaultLineWidthOperator();
        OperationHandlers[PdfName.sA] = new SetTextRenderingModeOperator();
        OperationHandlers[PdfName.wA] = new SetLineJoinOperator();
        OperationHandlers[PdfName.RA] = new SetLineCapOperator();
        OperationHandlers[PdfName.FA] = new SetDashOperator();
        OperationHandlers[PdfName.VA] = new SetRenderingIntentOperator();
        OperationHandlers[PdfName.fA] = new SetLineWidthOperator();
        OperationHandlers[PdfName.LA] = new ApplyExtGStateOperator();
        OperationHandlers[PdfName.w] = new SaveGraphicsStateOperator();
        OperationHandlers[PdfName.f] = new RestoreGraphicsStateOperator();
        OperationHandlers[PdfName.z] = new ConcatTransformOperator();
        OperationHandlers[PdfName.l] = new MoveToOperator();
        OperationHandlers[PdfName.o] = new LineToOperator();
        OperationHandlers[PdfName.ZA] = new CurveToOperator();
        OperationHandlers[PdfName.uA] = new CurveToVOperator();
        OperationHandlers[PdfName.yA] = new CurveToYOperator();
        OperationHandlers[PdfName.UA] = new ClosePathOperator();
        OperationHandlers[PdfName.bA] = new AppendRectangleOperator();
        OperationHandlers[PdfName.tA] = new StrokePathOperator();
        OperationHandlers[PdfName.MA] = new CloseAndFillPathOperator();

        // Both keys map to this one instance. FillPathOperator keeps no state, so sharing it gives
        // the same result as two separate instances.
        var fillHandler = new FillPathOperator();
        OperationHandlers[PdfName.j] = fillHandler;
        OperationHandlers[PdfName.eA] = fillHandler;

        OperationHandlers[PdfName.mA] = new CloseAndStrokePathOperator();
        OperationHandlers[PdfName.kA] = new FillAndStrokeNonZeroOperator();
        OperationHandlers[PdfName.pA] = new FillAndStrokePathOperator();
        OperationHandlers[PdfName.OA] = new CloseFillAndStrokeOperator();
        OperationHandlers[PdfName.IA] = new CloseFillStrokeOperator();
        OperationHandlers[PdfName.h] = new EndPathOperator();

        OperationHandlers[PdfName.dA] = new FillPathEvenOddOperator();
        OperationHandlers[PdfName.xA] = new FillAndStrokeEvenOddOperator();
        OperationHandlers[PdfName.EA] = new ResetMatrixOperator();
        OperationHandlers[PdfName.vA] = new ResetTextMatrixOperator();

        var matrixHandler = new SetWordSpacingOperator();
        OperationHandlers[PdfName.HA] = matrixHandler;

        var strokeWidthHandler = new SetWordSpacingValueOperator();
        OperationHandlers[PdfName.qA] = strokeWidthHandler;

        OperationHandlers[PdfName.cA] = new SetHorizontalScalingOperator();

        var tLeadingHandler = new SetTextRiseOperator();
        OperationHandlers[PdfName.XA] = tLeadingHandler;

        OperationHandlers[PdfName.GA] = new SetFontOperator();
        OperationHandlers[PdfName.KA] = new SetMiterLimitOperator();
        OperationHandlers[PdfName.JA] = new SetTextLeadingOperator();

        var tMatrixHandler = new ConcatMatrixOperator();
        OperationHandlers[PdfName.gA] = tMatrixHandler;

        // Receives the registered ConcatMatrixOperator and SetTextRiseOperator. The combined
        // operator therefore writes the same scope field t that NextLineOperator later reads as
        // its leading.
        OperationHandlers[PdfName.nA] = new MoveTextSetLeadingOperator(tMatrixHandler, tLeadingHandler);
        OperationHandlers[PdfName.QA] = new SetMatrixOperator();

        // Built on the same ConcatMatrixOperator, so a next-line step moves both text matrices
        // exactly like an explicit translation by (0, -leading).
        var tdHandler = new NextLineOperator(tMatrixHandler);
        OperationHandlers[PdfName.rA] = tdHandler;

        var tjHandler = new ShowTextOperator();
        OperationHandlers[PdfName.hA] = new ShowTextOperator();

        // Chains the next-line step with text showing. SetSpacingAndShowTextOperator reuses this
        // instance, so both keys move down one line before drawing.
        var tDHandler = new NextLineAndShowTextOperator(tdHandler, tjHandler);
        OperationHandlers[PdfName.iA] = tDHandler;

        // Receives the registered word-spacing handlers and the next-line-and-show handler. The
        // three steps it runs are the same as those reached through their own keys.
        OperationHandlers[PdfName.WA] = new SetSpacingAndShowTextOperator(strokeWidthHandler, matrixHandler, tDHandler);
        OperationHandlers[PdfName.jA] = new ShowTextArrayOperator();
        OperationHandlers[PdfName.aA] = new SetStrokeColorSpaceOperator();
        OperationHandlers[PdfName.zA] = new SetFillColorSpaceOperator();
        OperationHandlers[PdfName.BA] = new SetStrokeColorOperator();
        OperationHandlers[PdfName.lA] = new SetStrokeColorNOperator();
        OperationHandlers[PdfName.oA] = new SetFillColorComponentsOperator();
        OperationHandlers[PdfName.Zh] = new SetFillColorNOperator();
        OperationHandlers[PdfName.uh] = new SetStrokeGrayOperator();
        OperationHandlers[PdfName.yh] = new SetFillGrayOperator();
        OperationHandlers[PdfName.Uh] = new SetStrokeRgbOperator();
        OperationHandlers[PdfName.bh] = new SetFillRgbOperator();
        OperationHandlers[PdfName.Dh] = new SetStrokeCmykOperator();
        OperationHandlers[PdfName.th] = new SetFillCmykOperator();
        OperationHandlers[PdfName.Mh] = new PaintShadingOperator();
        OperationHandlers[PdfName.eh] = new PaintInlineImageOperator();
        OperationHandlers[PdfName.ph] = new PaintXObjectOperator();
        OperationHandlers[PdfName.Oh] = new DefineMarkedPointOperator();
        OperationHandlers[PdfName.Ih] = new MarkedPointWithPropertiesOperator();
        OperationHandlers[PdfName.dh] = new BeginMarkedContentTagOperator();
        OperationHandlers[PdfName.xh] = new BeginMarkedContentOperator();
        OperationHandlers[PdfName.Eh] = new EndTextOperator();
        // Registered to do nothing. The result is the same as leaving the name out of the table.
        OperationHandlers[PdfName.Hh] = new NoOperation();
        // Registered to do nothing. Its operands are read and dropped like those of any other
        // operator.
        OperationHandlers[PdfName.qh] = new IgnoredOperator();
    }


    /// <summary>
    /// Private, so instances come only from Parse, which pushes the initial scope before any
    /// handler runs. Builds the fallback font dictionary kept in ekr. Keeps the reader so the
    /// inline-image handler reads from the same stream position as the dispatch loop. Takes the
    /// resources and the document from the content that receives the elements.
    /// </summary>
    private ContentStreamInterpreter(InlineImageReader reader, PdfContent content)
    {
        ekr = PdfDictionary.Create();
        ekr[PdfName.Type] = PdfName.Font;
        ekr[PdfName.Subtype] = PdfName.Type1;

        ekr[PdfName.BaseFont] = PdfName.Create(StringLookup.Z(-1718343768));

        _commandParser = reader;
        // Empty until Parse pushes the caller's scope. currentState relies on the stack having at
        // least one entry.
        _states = new Stack<ContentScope>();

        // The root content is the first target group. SaveGraphicsStateOperator replaces it with
        // nested groups, and RestoreGraphicsStateOperator walks back up to the owners.
        _group = content;
        _pageRes = content.GetContext();
        _document = content.GetDocument();
    }

    /// <summary>
    /// Returns the top scope without removing it, and every handler reads and writes graphics state
    /// through it. Stack.Peek throws InvalidOperationException on an empty stack. That cannot
    /// happen during dispatch: Parse pushes a scope first, and the restore handler never pops the
    /// last one.
    /// </summary>
    private ContentScope currentState()
    {
        return _states.Peek();
    }

    public PdfDocument GetDocument()
    {
        return _document;
    }

    /// <summary>
    /// Resolves a color-space name. PdfColorSpace.FromName is tried first, and the name is looked
    /// up in the resources' ColorSpaces only when that call returns null. If both lookups give
    /// null, the color-space handlers leave the color unchanged.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public PdfColorSpace GetColorSpace(PdfName name)
    {
        return PdfColorSpace.FromName(name) ?? _pageRes.ColorSpaces()[name];
    }

    /// <summary>
    /// Interprets a whole stream into parent, with the given scope at the bottom of the stack. Each
    /// ReadUntilKeyword call collects the operands that precede an operator into the list and
    /// returns the operator name, or null at the end of the stream, which ends the loop. For
    /// example, operands 10 and 20 followed by the name bound to MoveToOperator start a subpath at
    /// (10, 20).
    /// </summary>
    public static void Parse(Stream content, PdfContent parent, ContentScope state)
    {
        var parser2 = new InlineImageReader(content);
        var processor2 = new ContentStreamInterpreter(parser2, parent);
        processor2._states.Push(state);

        // One list object is passed to every ReadUntilKeyword call and every handler. The handlers
        // shown here keep individual operand objects but never the list itself.
        var xObjArgs = new List<PdfBasicObject>();
        PdfName opName2;
        while ((opName2 = parser2.ReadUntilKeyword(xObjArgs)) != null)
        {
            // An operator without a handler is skipped and changes no interpreter state.
            if (OperationHandlers.TryGetValue(opName2, out var handler))
            {
                handler.Execute(processor2, xObjArgs);
            }
        }
    }

    /// <summary>
    /// Closes the last subpath and moves the current point back to that subpath's start. It then
    /// attaches the current scope through Z(), sets k to true, appends the path to the group unless
    /// it already belongs to a collection, and clears the pending path. Nothing happens when there
    /// is no path or the path has no subpaths.
    /// </summary>
    private class CloseAndFillPathOperator : IContentOperator
    {
        public void Execute(ContentStreamInterpreter processor, List<PdfBasicObject> args)
        {
            if (processor._currentPath == null || processor._currentPath.Subpaths.Count == 0)
                return;

            processor._currentPoint = processor._currentPath.Subpaths.Last().StartPoint;
            processor._currentPath.CloseSubpath();

            // The path first receives the result of the scope's Z(); only then are the flags set
            // on the path's own Z().
            processor._currentPath.Z(processor.currentState().Z());
            ((PdfVisualContentElement)processor._currentPath).Z().k = PdfBoolean.True;
            // The Collection check stops a path that already sits in a collection from being
            // appended a second time.
            if (processor._currentPath.Collection == null)
                processor._group.Elements.AddLast(processor._currentPath);
            // Clearing the pending path makes the next construction operator start a fresh
            // PdfPathContent.
            processor._currentPath = null;
        }
    }

    /// <summary>
    /// Stores the first operand, cast to PdfNumber, in the current scope's u.Flatness. A
    /// non-numeric operand makes the cast throw InvalidCastException.
    /// </summary>
    private class SetLineWidthOperator : IContentOperator
    {
        public void Execute(ContentStreamInterpreter processor, List<PdfBasicObject> args)
        {
            processor.currentState().u.Flatness = (PdfNumber)args[0];
        }
    }

    /// <summary>
    /// Opens a marked sequence that has only a tag. The name operand becomes the tag text, and
    /// AddMarkStart receives no properties.
    /// </summary>
    private class BeginMarkedContentTagOperator : IContentOperator
    {
        public void Execute(ContentStreamInterpreter processor, List<PdfBasicObject> args)
        {
            var t = new PdfContentMarkTag(((PdfName)args[0]).ToText());
            processor._group.Elements.AddMarkStart(t, null);
        }
    }

    /// <summary>
    /// Stores the first operand, cast to PdfNumber, in u.MiterLimit of the current scope.
    /// </summary>
    private class SetLineCapOperator : IContentOperator
    {
        public void Execute(ContentStreamInterpreter processor, List<PdfBasicObject> args)
        {
            processor.currentState().u.MiterLimit = (PdfNumber)args[0];
        }
    }

    /// <summary>
    /// Sets both text matrices to identity, so text shown before any text-matrix operator starts at
    /// the text-space origin.
    /// </summary>
    private class ResetMatrixOperator : IContentOperator
    {
        public void Execute(ContentStreamInterpreter processor, List<PdfBasicObject> args)
        {
            processor._textMatrix = PdfMatrix.Identity;
            processor._textLineMatrix = PdfMatrix.Identity;
        }
    }

    /// <summary>
    /// Stores the operand divided by 100 in the scope's D. For example, 150 gives 1.5, 100 gives
    /// 1.0 and 0 gives 0.
    /// </summary>
    private class SetHorizontalScalingOperator : IContentOperator
    {
        public void Execute(ContentStreamInterpreter processor, List<PdfBasicObject> args)
        {
            processor.currentState().D = PdfNumber.Create(((PdfNumber)args[0]).Value / 100d);
        }
    }

    /// <summary>
    /// Creates the pending path on first use. When the path has no subpath yet, it begins one at a
    /// default-constructed PdfPoint so LineTo always has a subpath to extend. The endpoint becomes
    /// the current point, which CurveToVOperator later uses as its first control point.
    /// </summary>
    private class LineToOperator : IContentOperator
    {
        public void Execute(ContentStreamInterpreter processor, List<PdfBasicObject> args)
        {
            if (processor._currentPath == null)
                processor._currentPath = new PdfPathContent(processor.GetDocument());
            if (processor._currentPath.Subpaths.Count == 0)
                processor._currentPath.BeginSubpath(new PdfPoint());
            processor._currentPoint = new PdfPoint(((PdfNumber)args[0]).Value, ((PdfNumber)args[1]).Value);
            processor._currentPath.LineTo(processor._currentPoint);
        }
    }
    
     /// <summary>
     /// Keeps the color space of the current stroke color C, falling back to ContentScope.etr.C
     /// when C has no value, and replaces only the components with all operands in order. An empty
     /// operand list leaves the color untouched. A non-number operand makes Cast throw
     /// InvalidCastException. Example: operands 0.2 0.4 0.6 give components [0.2, 0.4, 0.6] in the
     /// existing space.
     /// </summary>
     private class SetStrokeColorOperator : IContentOperator
    {
        public void Execute(ContentStreamInterpreter processor, List<PdfBasicObject> args)
        {
            if (args.Count == 0)
                return;

            PdfColorSpace colorSpace = processor.currentState().C.GetValueOrDefault(ContentScope.etr.C.Value).Space;
            processor.currentState().C = new PdfColor(colorSpace, null, args.Cast<PdfNumber>().Select(a => a.Value).ToArray());
        }
    }

    /// <summary>
    /// Attaches the current scope, sets m to true and O to false, appends the path unless it is
    /// already in a collection, and clears the pending path. Nothing happens when there is no path
    /// or the path has no subpaths.
    /// </summary>
    private class FillPathOperator : IContentOperator
    {
        public void Execute(ContentStreamInterpreter processor, List<PdfBasicObject> args)
        {
            if (processor._currentPath == null || processor._currentPath.Subpaths.Count == 0)
                return;

            processor._currentPath.Z(processor.currentState().Z());
            ((PdfVisualContentElement)processor._currentPath).Z().m = PdfBoolean.True;
            ((PdfVisualContentElement)processor._currentPath).Z().O = PdfBoolean.False;
            if (processor._currentPath.Collection == null)
                processor._group.Elements.AddLast(processor._currentPath);
            processor._currentPath = null;
        }
    }

    /// <summary>
    /// Closes the last subpath only when it is still open. A missing path, a path with no subpaths
    /// or an already closed subpath is left alone, so closing twice adds nothing. The current point
    /// returns to the subpath's start, so a following LineTo draws from there.
    /// </summary>
    private class ClosePathOperator : IContentOperator
    {
        public void Execute(ContentStreamInterpreter processor, List<PdfBasicObject> args)
        {
            if (processor._currentPath == null || processor._currentPath.Subpaths.Count == 0 ||
                processor._currentPath.Subpaths.Last().IsClosed)
                return;

            processor._currentPoint = processor._currentPath.Subpaths.Last().StartPoint;
            processor._currentPath.CloseSubpath();
        }
    }

    /// <summary>
    /// Takes six operands: two control points and an end point, passed to BezierTo in that order.
    /// The end point becomes the current point. The pending path and its first subpath are created
    /// in the same way as in LineToOperator.
    /// </summary>
    private class CurveToOperator : IContentOperator
    {
        public void Execute(ContentStreamInterpreter processor, List<PdfBasicObject> args)
        {
            if (processor._currentPath == null)
                processor._currentPath = new PdfPathContent(processor.GetDocument());
            if (processor._currentPath.Subpaths.Count == 0)
                processor._currentPath.BeginSubpath(new PdfPoint());
            processor._currentPath.BezierTo(
                ((PdfNumber)args[0]).Value, ((PdfNumber)args[1]).Value,
                ((PdfNumber)args[2]).Value, ((PdfNumber)args[3]).Value,
                ((PdfNumber)args[4]).Value, ((PdfNumber)args[5]).Value);
            processor._currentPoint = new PdfPoint(((PdfNumber)args[4]).Value, ((PdfNumber)args[5]).Value);
        }
    }

    /// <summary>
    /// Builds a translation from the two operands and composes it with the text-line matrix rather
    /// than the text matrix. The move is therefore measured from the start of the current line,
    /// however far shown text has advanced _textMatrix. Both matrices receive the result. Example:
    /// with an identity line matrix, operands 72 and 700 give a translation by (72, 700).
    /// </summary>
    private class ConcatMatrixOperator : IContentOperator
    {
        public void Execute(ContentStreamInterpreter processor, List<PdfBasicObject> args)
        {
            processor._textMatrix = PdfMatrix.CreateTranslation(((PdfNumber)args[0]).Value, ((PdfNumber)args[1]).Value)
                                    * processor._textLineMatrix;
            processor._textLineMatrix = processor._textMatrix;
        }
    }

    /// <summary>
    /// Attaches the current scope, sets only k to true, appends the path unless it is already in a
    /// collection, and clears it. Nothing happens when there is no path or no subpath.
    /// </summary>
    private class StrokePathOperator : IContentOperator
    {
        public void Execute(ContentStreamInterpreter processor, List<PdfBasicObject> args)
        {
            if (processor._currentPath == null || processor._currentPath.Subpaths.Count == 0)
                return;

            processor._currentPath.Z(processor.currentState().Z());
            ((PdfVisualContentElement)processor._currentPath).Z().k = PdfBoolean.True;
            if (processor._currentPath.Collection == null)
                processor._group.Elements.AddLast(processor._currentPath);
            processor._currentPath = null;
        }
    }

    /// <summary>
    /// Attaches the current scope, sets k, m and O all to true, appends the path unless it is
    /// already in a collection, and clears it.
    /// </summary>
    private class FillAndStrokePathOperator : IContentOperator
    {
        public void Execute(ContentStreamInterpreter processor, List<PdfBasicObject> args)
        {
            if (processor._currentPath == null || processor._currentPath.Subpaths.Count == 0)
                return;

            processor._currentPath.Z(processor.currentState().Z());
            ((PdfVisualContentElement)processor._currentPath).Z().k = PdfBoolean.True;
            ((PdfVisualContentElement)processor._currentPath).Z().m = PdfBoolean.True;
            ((PdfVisualContentElement)processor._currentPath).Z().O = PdfBoolean.True;
            if (processor._currentPath.Collection == null)
                processor._group.Elements.AddLast(processor._currentPath);
            processor._currentPath = null;
        }
    }

    /// <summary>
    /// Replaces the stroke color C with a gray color from PdfColor.FromGray, which replaces the
    /// color space along with the value.
    /// </summary>
    private class SetStrokeGrayOperator : IContentOperator
    {
        public void Execute(ContentStreamInterpreter processor, List<PdfBasicObject> args)
        {
            processor.currentState().C = PdfColor.FromGray(((PdfNumber)args[0]).Value);
        }
    }

    /// <summary>
    /// Does nothing when run. Its operands are consumed by the dispatch loop like those of any
    /// other operator.
    /// </summary>
    private class IgnoredOperator : IContentOperator
    {
        public void Execute(ContentStreamInterpreter processor, List<PdfBasicObject> args)
        {
        }
    }

    /// <summary>
    /// Stores the operand as a PdfInteger in the scope's M. A real-number operand fails the cast
    /// with InvalidCastException.
    /// </summary>
    private class SetMiterLimitOperator : IContentOperator
    {
        public void Execute(ContentStreamInterpreter processor, List<PdfBasicObject> args)
        {
            processor.currentState().M = (PdfInteger)args[0];
        }
    }

    /// <summary>
    /// Starts a new subpath at the two operands. If the last subpath has no segments, it is removed
    /// first, so repeated moves leave only the last one. Example: operands 10 10 and then 20 20
    /// produce a single subpath starting at (20, 20).
    /// </summary>
    private class MoveToOperator : IContentOperator
    {
        public void Execute(ContentStreamInterpreter processor, List<PdfBasicObject> args)
        {
            if (processor._currentPath == null)
                processor._currentPath = new PdfPathContent(processor.GetDocument());
            if (processor._currentPath.Subpaths.Count > 0 && processor._currentPath.Subpaths.Last().Segments.Count == 0)
                processor._currentPath.Subpaths.RemoveAt(processor._currentPath.Subpaths.Count - 1);
            processor._currentPoint = new PdfPoint(((PdfNumber)args[0]).Value, ((PdfNumber)args[1]).Value);
            processor._currentPath.BeginSubpath(processor._currentPoint);
        }
    }

    /// <summary>
    /// Attaches the current scope, sets p to true and O to false, and appends the path unless it is
    /// already in a collection. Nothing happens when there is no path or no subpath.
    /// </summary>
    private class FillPathEvenOddOperator : IContentOperator
    {
        public void Execute(ContentStreamInterpreter processor, List<PdfBasicObject> args)
        {
            if (processor._currentPath == null || processor._currentPath.Subpaths.Count == 0)
                return;

            processor._currentPath.Z(processor.currentState().Z());
            ((PdfVisualContentElement)processor._currentPath).Z().p = PdfBoolean.True;
            ((PdfVisualContentElement)processor._currentPath).Z().O = PdfBoolean.False;
            if (processor._currentPath.Collection == null)
                processor._group.Elements.AddLast(processor._currentPath);
        }
    }
    
     /// <summary>
     /// Moves to the next line by translating by (0, -leading) through the shared
     /// ConcatMatrixOperator. Example: t = 14 sends operands 0 and -14.
     /// </summary>
     private class NextLineOperator : IContentOperator
    {
        private readonly ConcatMatrixOperator _commandTm;

        public NextLineOperator(ConcatMatrixOperator commandTm)
        {
            _commandTm = commandTm;
        }

        public void Execute(ContentStreamInterpreter processor, List<PdfBasicObject> args)
        {
            // Uses the scope's t, or ContentScope.etr.t when the scope's t is null. The handler's
            // own operands are never read, which is why NextLineAndShowTextOperator can pass null.
            var leading = (processor.currentState().t ?? ContentScope.etr.t).Value;
            List<PdfBasicObject> tmOperands = new List<PdfBasicObject>(2)
            {
                PdfNumber.Zero,
                PdfNumber.Create(-leading)
            };

            _commandTm.Execute(processor, tmOperands);
        }
    }

    /// <summary>
    /// Attaches the current scope, sets m and O to true, appends the path unless it is already in a
    /// collection, and clears it. Nothing happens when there is no path or no subpath.
    /// </summary>
    private class CloseAndStrokePathOperator : IContentOperator
    {
        public void Execute(ContentStreamInterpreter processor, List<PdfBasicObject> args)
        {
            if (processor._currentPath == null || processor._currentPath.Subpaths.Count == 0)
                return;

            processor._currentPath.Z(processor.currentState().Z());
            ((PdfVisualContentElement)processor._currentPath).Z().m = PdfBoolean.True;
            ((PdfVisualContentElement)processor._currentPath).Z().O = PdfBoolean.True;
            if (processor._currentPath.Collection == null)
                processor._group.Elements.AddLast(processor._currentPath);
            processor._currentPath = null;
        }
    }
    
     /// <summary>
     /// Runs three registered handlers in sequence, each with a one-element list. args[0] goes to
     /// SetWordSpacingValueOperator (scope b), args[1] to SetWordSpacingOperator (scope U), and
     /// args[2], cast to PdfString, to NextLineAndShowTextOperator. Example: operands 1, 0.5 and
     /// (Hi) set b = 1 and U = 0.5, move down one leading, then show Hi. Both values are in the
     /// scope before the text element is created from it.
     /// </summary>
     private class SetSpacingAndShowTextOperator : IContentOperator
    {
        private readonly SetWordSpacingValueOperator _commandTwoParams;
        private readonly SetWordSpacingOperator _commandOneParam;
        private readonly NextLineAndShowTextOperator _commandStrWithParams;

        public SetSpacingAndShowTextOperator(SetWordSpacingValueOperator commandTwo, SetWordSpacingOperator commandOne, NextLineAndShowTextOperator commandStrWithParams)
        {
            _commandTwoParams = commandTwo;
            _commandOneParam = commandOne;
            _commandStrWithParams = commandStrWithParams;
        }

        public void Execute(ContentStreamInterpreter processor, List<PdfBasicObject> args)
        {
            var strokeWidthOperands = new List<PdfBasicObject> { (PdfNumber)args[0] };
            _commandTwoParams.Execute(processor, strokeWidthOperands);

            var matrixOperands = new List<PdfBasicObject> { (PdfNumber)args[1] };
            _commandOneParam.Execute(processor, matrixOperands);

            var textOperands = new List<PdfBasicObject> { (PdfString)args[2] };
            _commandStrWithParams.Execute(processor, textOperands);
        }
    }

    /// <summary>
    /// Replaces the fill color y with an RGB color built from the three operands. The previous fill
    /// color space is dropped.
    /// </summary>
    private class SetFillRgbOperator : IContentOperator
    {
        public void Execute(ContentStreamInterpreter processor, List<PdfBasicObject> args)
        {
            processor.currentState().y = PdfColor.FromRgb(((PdfNumber)args[0]).Value, ((PdfNumber)args[1]).Value,
                ((PdfNumber)args[2]).Value);
        }
    }

    /// <summary>
    /// Replaces the stroke color C with an RGB color built from the three operands.
    /// </summary>
    private class SetStrokeRgbOperator : IContentOperator
    {
        public void Execute(ContentStreamInterpreter processor, List<PdfBasicObject> args)
        {
            processor.currentState().C = PdfColor.FromRgb(((PdfNumber)args[0]).Value, ((PdfNumber)args[1]).Value,
                ((PdfNumber)args[2]).Value);
        }
    }

    /// <summary>
    /// Attaches the current scope, sets k and m to true and O to false, appends the path unless it
    /// is already in a collection, and clears it.
    /// </summary>
    private class FillAndStrokeNonZeroOperator : IContentOperator
    {
        public void Execute(ContentStreamInterpreter processor, List<PdfBasicObject> args)
        {
            if (processor._currentPath == null || processor._currentPath.Subpaths.Count == 0)
                return;

            processor._currentPath.Z(processor.currentState().Z());
            ((PdfVisualContentElement)processor._currentPath).Z().k = PdfBoolean.True;
            ((PdfVisualContentElement)processor._currentPath).Z().m = PdfBoolean.True;
            ((PdfVisualContentElement)processor._currentPath).Z().O = PdfBoolean.False;
            if (processor._currentPath.Collection == null)
                processor._group.Elements.AddLast(processor._currentPath);
            processor._currentPath = null;
        }
    }

    /// <summary>
    /// The second operand is either an inline collection, used directly, or a name looked up
    /// through b on the resources' MarkProperties. A name that is not found falls back to
    /// properties built from an empty dictionary, so a Point mark is always added. The first
    /// operand's text becomes the tag.
    /// </summary>
    private class MarkedPointWithPropertiesOperator : IContentOperator
    {
        public void Execute(ContentStreamInterpreter processor, List<PdfBasicObject> args)
        {
            PdfContentMarkProperties properties;
            if (args[1] is PdfBasicCollection props)
                properties = PdfContentMarkProperties.FromCollection(props);
            else if (!processor._pageRes.MarkProperties().b((PdfName)args[1], out properties))
                properties = PdfContentMarkProperties.FromCollection(PdfDictionary.Create());

            var e = new PdfContentMark(processor.GetDocument(),
                PdfContentMarkType.Point,
                new PdfContentMarkTag(((PdfName)args[0]).ToText()),
                properties);
            processor._group.Elements.AddLast(e);
        }
    }

    /// <summary>
    /// Stores the operand, cast to PdfNumber, in the scope's U.
    /// </summary>
    private class SetWordSpacingOperator : IContentOperator
    {
        public void Execute(ContentStreamInterpreter processor, List<PdfBasicObject> args)
        {
            processor.currentState().U = (PdfNumber)args[0];
        }
    }

    /// <summary>
    /// Replaces the stroke color C with a CMYK color built from four operands in order.
    /// </summary>
    private class SetStrokeCmykOperator : IContentOperator
    {
        public void Execute(ContentStreamInterpreter processor, List<PdfBasicObject> args)
        {
            processor.currentState().C =
                PdfColor.FromCmyk(((PdfNumber)args[0]).Value, ((PdfNumber)args[1]).Value, ((PdfNumber)args[2]).Value,
                    ((PdfNumber)args[3]).Value);
        }
    }

    /// <summary>
    /// Works like SetStrokeColorOperator but on the fill color y. It keeps the fill color space,
    /// falls back to ContentScope.etr.y when y has no value, and takes all operands as components.
    /// </summary>
    private class SetFillColorComponentsOperator : IContentOperator
    {
        public void Execute(ContentStreamInterpreter processor, List<PdfBasicObject> args)
        {
            if (args.Count == 0)
                return;

            PdfColorSpace colorSpace = processor.currentState().y.GetValueOrDefault(ContentScope.etr.y.Value).Space;
            processor.currentState().y = new PdfColor(colorSpace, null, args.Cast<PdfNumber>().Select(a => a.Value).ToArray());
        }
    }

    /// <summary>
    /// Drops the pending path without adding it to any group, so its geometry produces no element.
    /// A path that exists but has no subpaths is kept, and later construction operators continue on
    /// it.
    /// </summary>
    private class EndPathOperator : IContentOperator
    {
        public void Execute(ContentStreamInterpreter processor, List<PdfBasicObject> args)
        {
            if (processor._currentPath == null || processor._currentPath.Subpaths.Count == 0)
                return;

            processor._currentPath = null;
        }
    }

    /// <summary>
    /// Replaces the fill color y with a CMYK color built from four operands in order.
    /// </summary>
    private class SetFillCmykOperator : IContentOperator
    {
        public void Execute(ContentStreamInterpreter processor, List<PdfBasicObject> args)
        {
            processor.currentState().y = PdfColor.FromCmyk(((PdfNumber)args[0]).Value, ((PdfNumber)args[1]).Value,
                ((PdfNumber)args[2]).Value, ((PdfNumber)args[3]).Value);
        }
    }

    /// <summary>
    /// Stores the operand as a PdfInteger in u.LineJoin. A real-number operand throws
    /// InvalidCastException.
    /// </summary>
    private class SetLineJoinOperator : IContentOperator
    {
        public void Execute(ContentStreamInterpreter processor, List<PdfBasicObject> args)
        {
            processor.currentState().u.LineJoin = (PdfInteger)args[0];
        }
    }

    /// <summary>
    /// Resolves the name through GetColorSpace. On success, the fill color is reset to that space's
    /// InitialColor, discarding the earlier components. An unresolvable name leaves y unchanged.
    /// </summary>
    private class SetFillColorSpaceOperator : IContentOperator
    {
        public void Execute(ContentStreamInterpreter processor, List<PdfBasicObject> args)
        {
            PdfColorSpace colorSpace = processor.GetColorSpace((PdfName)args[0]);
            if (colorSpace != null)
                processor.currentState().y = colorSpace.InitialColor;
        }
    }

    /// <summary>
    /// Adds a point mark whose tag is the name operand's text and whose properties are null.
    /// </summary>
    private class DefineMarkedPointOperator : IContentOperator
    {
        public void Execute(ContentStreamInterpreter processor, List<PdfBasicObject> args)
        {
            processor._group.Elements.AddMarkPoint(new PdfContentMarkTag(((PdfName)args[0]).ToText()), null);
        }
    }

    /// <summary>
    /// Resolves the font name in the resources' Fonts and uses ekr when the font is missing or has
    /// no dictionary. u.cld is replaced with a new two-element array of the indirect font
    /// dictionary and the size. This happens only when there is no array yet, its first item is a
    /// different object, or the size differs. Example: setting the same font and size twice keeps
    /// the existing array.
    /// </summary>
    private class SetFontOperator : IContentOperator
    {
        public void Execute(ContentStreamInterpreter processor, List<PdfBasicObject> args)
        {
            PdfBasicFont font = processor._pageRes.Fonts()[(PdfName)args[0]];
            PdfDictionary fontDic = font == null ? null : PdfObjectExtensions.GetDictionary(font);
            if (fontDic == null) fontDic = processor.ekr;

            PdfDictionary dict = fontDic;
            PdfNumber num = (PdfNumber)args[1];
            PdfArray currentFont = processor.currentState().u.cld;
            // The cast to object makes this a reference comparison, so an equal but distinct
            // dictionary counts as a different font.
            if (currentFont == null || (object)currentFont[0] != dict || !num.Equals(currentFont[1]))
            {
                var state = PdfArray.Create();
                state.Add(dict.MakeIndirect(true));
                state.Add(num);
                processor.currentState().u.cld = state;
            }
        }
    }

    /// <summary>
    /// Closes the last subpath and moves the current point to its start. It then attaches the
    /// current scope, sets k and m to true and O to false, appends the path unless it is already in
    /// a collection, and clears it.
    /// </summary>
    private class CloseFillAndStrokeOperator : IContentOperator
    {
        public void Execute(ContentStreamInterpreter processor, List<PdfBasicObject> args)
        {
            if (processor._currentPath == null || processor._currentPath.Subpaths.Count == 0)
                return;

            processor._currentPoint = processor._currentPath.Subpaths.Last().StartPoint;
            processor._currentPath.CloseSubpath();

            processor._currentPath.Z(processor.currentState().Z());
            ((PdfVisualContentElement)processor._currentPath).Z().k = PdfBoolean.True;
            ((PdfVisualContentElement)processor._currentPath).Z().m = PdfBoolean.True;
            ((PdfVisualContentElement)processor._currentPath).Z().O = PdfBoolean.False;
            if (processor._currentPath.Collection == null)
                processor._group.Elements.AddLast(processor._currentPath);
            processor._currentPath = null;
        }
    }

    /// <summary>
    /// The second control point equals the end point. Operands x1 y1 x3 y3 become BezierTo(x1, y1,
    /// x3, y3, x3, y3), and (x3, y3) becomes the current point.
    /// </summary>
    private class CurveToYOperator : IContentOperator
    {
        public void Execute(ContentStreamInterpreter processor, List<PdfBasicObject> args)
        {
            if (processor._currentPath == null)
                processor._currentPath = new PdfPathContent(processor.GetDocument());
            if (processor._currentPath.Subpaths.Count == 0)
                processor._currentPath.BeginSubpath(new PdfPoint());
            processor._currentPath.BezierTo(
                ((PdfNumber)args[0]).Value, ((PdfNumber)args[1]).Value,
                ((PdfNumber)args[2]).Value, ((PdfNumber)args[3]).Value,
                ((PdfNumber)args[2]).Value, ((PdfNumber)args[3]).Value);
            processor._currentPoint = new PdfPoint(((PdfNumber)args[2]).Value, ((PdfNumber)args[3]).Value);
        }
    }

    /// <summary>
    /// Takes operands tx and ty. It first stores -ty in the scope's t through SetTextRiseOperator,
    /// then moves both matrices with ConcatMatrixOperator using the unchanged operands. Example: 0
    /// and -12 set t = 12 and translate by (0, -12). A later NextLineOperator then moves down
    /// another 12.
    /// </summary>
    private class MoveTextSetLeadingOperator : IContentOperator
    {
        private readonly ConcatMatrixOperator _commandTm;
        private readonly SetTextRiseOperator _commandTl;

        public MoveTextSetLeadingOperator(ConcatMatrixOperator commandTm, SetTextRiseOperator commandTl)
        {
            _commandTm = commandTm;
            _commandTl = commandTl;
        }

        public void Execute(ContentStreamInterpreter processor, List<PdfBasicObject> args)
        {
            List<PdfBasicObject> noOperands = new List<PdfBasicObject>(1)
                { PdfNumber.Create(-((PdfNumber)args[1]).Value) };
            _commandTl.Execute(processor, noOperands);

            _commandTm.Execute(processor, args);
        }
    }

    /// <summary>
    /// Looks the name up in the resources' XObjects and does nothing for an unknown name. A
    /// PdfImage becomes a PdfImageContent built with false; any other object is treated as a form.
    /// Both kinds receive the scope's Z() result before they are appended.
    /// </summary>
    private class PaintXObjectOperator : IContentOperator
    {
        public void Execute(ContentStreamInterpreter processor, List<PdfBasicObject> args)
        {
            PdfExternalObject imgOrForm = processor._pageRes.XObjects()[(PdfName)args[0]];
            if (imgOrForm == null)
                return;

            if (imgOrForm is PdfImage img)
            {
                var image = new PdfImageContent(processor.GetDocument(), false, img);
                image.Z(processor.currentState().Z());
                processor._group.Elements.AddLast(image);
            }
            else
            {
                var form = new PdfFormContent(processor.GetDocument(), imgOrForm);
                form.Z(processor.currentState().Z());
                processor._group.Elements.AddLast(form);
            }
        }
    }

    /// <summary>
    /// Stores the operand, cast to PdfNumber, in the scope's e.
    /// </summary>
    private class SetTextLeadingOperator : IContentOperator
    {
        public void Execute(ContentStreamInterpreter processor, List<PdfBasicObject> args)
        {
            processor.currentState().e = (PdfNumber)args[0];
        }
    }

    /// <summary>
    /// Builds a stroke color from the operands. In a Pattern-family space, the last operand must be
    /// a name found in the resources' Patterns, or C stays unchanged. Shading patterns and colored
    /// tiling patterns take no components; other tiling patterns take the leading numeric operands.
    /// In any other space, the leading numbers become the components and everything from the first
    /// non-number on is ignored. Example: 0.1 0.2 0.3 /P1 with an uncolored tiling P1 gives [0.1,
    /// 0.2, 0.3].
    /// </summary>
    private class SetStrokeColorNOperator : IContentOperator
    {
        public void Execute(ContentStreamInterpreter processor, List<PdfBasicObject> args)
        {
            if (args.Count == 0)
                return;

            // We can only work with patterns if they appear like "/P1 scn" or "c1 c2 c3 /P1 scn". In all other cases we
            // do not have enough details to initialize PdfColor object correctly.
            PdfColorSpace colorSpace = processor.currentState().C.GetValueOrDefault(ContentScope.etr.C.Value).Space;
            if (colorSpace.Family == PdfColorSpaceFamily.Pattern)
            {
                PdfName patternName = args.LastOrDefault() as PdfName;
                if (patternName != null)
                {
                    PdfPattern pattern = processor._pageRes.Patterns()[patternName];
                    if (pattern != null)
                    {
                        if (pattern is PdfShadingPattern || ((PdfTilingPattern)pattern).IsColored)
                            processor.currentState().C = new PdfColor(colorSpace, pattern);
                        else
                            processor.currentState().C = new PdfColor(colorSpace, pattern,
                                args.TakeWhile(a => a is PdfNumber).Cast<PdfNumber>().Select(a => a.Value).ToArray());
                    }
                }
            }
            else
            {
                processor.currentState().C = new PdfColor(colorSpace, null,
                    args.TakeWhile(a => a is PdfNumber).Cast<PdfNumber>().Select(a => a.Value).ToArray());
            }
        }
    }

    /// <summary>
    /// Builds a matrix from six operands and puts it on the left of the scope's I. Order matters
    /// because matrix products do not commute: I × new would give a different result for a rotation
    /// followed by a translation.
    /// </summary>
    private class ConcatTransformOperator : IContentOperator
    {
        public void Execute(ContentStreamInterpreter processor, List<PdfBasicObject> args)
        {
            ContentScope state = processor.currentState();
            var matrix = new PdfMatrix(
                ((PdfNumber)args[0]).Value, ((PdfNumber)args[1]).Value, ((PdfNumber)args[2]).Value,
                ((PdfNumber)args[3]).Value, ((PdfNumber)args[4]).Value, ((PdfNumber)args[5]).Value);
            state.I = matrix * state.I;
        }
    }

    /// <summary>
    /// Pops only while more than one scope remains, so the scope pushed by Parse stays and extra
    /// restores are ignored. Example: two saves followed by three restores leave the third restore
    /// ignored. _group returns to the owner of the collection that holds the current group, undoing
    /// the switch made by SaveGraphicsStateOperator.
    /// </summary>
    private class RestoreGraphicsStateOperator : IContentOperator
    {
        public void Execute(ContentStreamInterpreter processor, List<PdfBasicObject> args)
        {
            if (processor._states.Count > 1)
            {
                processor._states.Pop();
                processor._group = processor._group.Collection.GetOwner();
            }
        }
    }

    private class SaveGraphicsStateOperator : IContentOperator
    {
        public void Execute(ContentStreamInterpreter processor, List<PdfBasicObject> args)
        {
            var group = new PdfContentGroup(processor.GetDocument(), null);
            group.Z(processor.currentState().Z());
            processor._group.Elements.AddLast(group);
            processor._group = group;
            ContentScope scope = processor.currentState().Z();
            scope.I = PdfMatrix.Identity;
            processor._states.Push(scope);
        }
    }

    /// <summary>
    /// Looks up the ExtGState dictionary by name and does nothing when it is absent. For each entry
    /// whose key appears in ExtGStateSnapshot.Accessors, it calls the tuple's second item with the
    /// scope's u and the entry's value. Other keys are ignored, and entries are applied in the
    /// dictionary's enumeration order.
    /// </summary>
    private class ApplyExtGStateOperator : IContentOperator
    {
        public void Execute(ContentStreamInterpreter processor, List<PdfBasicObject> args)
        {
            PdfDictionary extGSettings = processor._pageRes.GetExtGState((PdfName)args[0]);
            if (extGSettings == null)
                return;

            ContentScope state = processor.currentState();
            foreach (var pair in extGSettings)
            {
                if (ExtGStateSnapshot.Accessors.TryGetValue(pair.Key, out var config))
                {
                    config.Item2.Invoke(state.u, pair.Value);
                }
            }
        }
    }

    /// <summary>
    /// Sets both text matrices to identity, the same as ResetMatrixOperator.
    /// </summary>
    private class ResetTextMatrixOperator : IContentOperator
    {
        public void Execute(ContentStreamInterpreter processor, List<PdfBasicObject> args)
        {
            processor._textMatrix = PdfMatrix.Identity;
            processor._textLineMatrix = PdfMatrix.Identity;
        }
    }
    
     /// <summary>
     /// Creates a text element placed by the current text matrix and given the scope's Z() result,
     /// then asks its text format for the font and size. An empty operand list, an empty string or
     /// a missing font returns early, without adding the element or moving the matrix. Otherwise
     /// the element is appended and the text matrix moves along x by the summed glyph advances.
     /// </summary>
     private class ShowTextOperator : IContentOperator
    {
        public void Execute(ContentStreamInterpreter processor, List<PdfBasicObject> args)
        {
            if (args.Count == 0)
                return;

            var encodedString = (PdfString)args[0];
            if (encodedString.Length == 0)
                return;

            var text = new PdfTextContent(processor.GetDocument(), PdfEncodedContentString.Create(encodedString))
            {
                TextTransform = processor._textMatrix
            };
            text.Z(processor.currentState().Z());
            PdfTextFormat textFormat = text.Format.Text;
            PdfBasicFont font = textFormat.GetFont(out double fontSize);
            if (font == null)
                return;

            processor._group.Elements.AddLast(text);

            // Sizes below 1 are raised to 1, so a zero or negative size still gives a positive
            // per-glyph width term. For example, size 0 becomes 1.
            fontSize = Math.Max(1, fontSize);
            var textAdvance = 0d;
            // For each glyph, the advance is (jom() × size + CharacterSpacing + WordSpacing when
            // jon() is true) × HorizontalScaling. Example: jom() 0.5, size 12, CharacterSpacing 1,
            // jon() false and scaling 1 give 7 units.
            foreach (GlyphInfo glyph in font.__n109981cf169c718777c91422(encodedString))
            {
                var glyphSpacing = glyph.jon() ? textFormat.WordSpacing : 0;
                textAdvance += (glyph.jom() * fontSize + textFormat.CharacterSpacing + glyphSpacing) *
                               textFormat.HorizontalScaling;
            }

            // Only _textMatrix moves. _textLineMatrix keeps the start of the line, so the next
            // line move is measured from there.
            processor._textMatrix.Translate(textAdvance, 0);
        }
    }

    /// <summary>
    /// Stores the operand as a PdfInteger in u.LineCap. A real-number operand throws
    /// InvalidCastException.
    /// </summary>
    private class SetTextRenderingModeOperator : IContentOperator
    {
        public void Execute(ContentStreamInterpreter processor, List<PdfBasicObject> args)
        {
            processor.currentState().u.LineCap = (PdfInteger)args[0];
        }
    }

    /// <summary>
    /// Appends an end mark through AddMarkEnd with a null argument. The text matrices and the scope
    /// are not touched.
    /// </summary>
    private class EndTextOperator : IContentOperator
    {
        public void Execute(ContentStreamInterpreter processor, List<PdfBasicObject> args)
        {
            processor._group.Elements.AddMarkEnd(null);
        }
    }

    /// <summary>
    /// Stores the operand, cast to PdfNumber, in the scope's b.
    /// </summary>
    private class SetWordSpacingValueOperator : IContentOperator
    {
        public void Execute(ContentStreamInterpreter processor, List<PdfBasicObject> args)
        {
            processor.currentState().b = (PdfNumber)args[0];
        }
    }

    /// <summary>
    /// Passes null to NextLineOperator, which reads no operands, then hands its own operands to
    /// ShowTextOperator. Running the steps in this order places the text on the new line.
    /// </summary>
    private class NextLineAndShowTextOperator : IContentOperator
    {
        private readonly NextLineOperator _commandTd;
        private readonly ShowTextOperator _commandTj;

        public NextLineAndShowTextOperator(NextLineOperator commandTd, ShowTextOperator commandTj)
        {
            _commandTd = commandTd;
            _commandTj = commandTj;
        }

        public void Execute(ContentStreamInterpreter processor, List<PdfBasicObject> args)
        {
            _commandTd.Execute(processor, null);
            _commandTj.Execute(processor, args);
        }
    }

    /// <summary>
    /// Requires exactly two operands and ignores the call otherwise. Stores the pair of array and
    /// phase in u.cla, clamping a negative phase to zero. Example: [3 2] with -1 becomes [[3 2],
    /// 0]. A first operand that is not a PdfArray makes the cast throw.
    /// </summary>
    private class SetDashOperator : IContentOperator
    {
        public void Execute(ContentStreamInterpreter processor, List<PdfBasicObject> args)
        {
            if (args.Count != 2)
                return;

            PdfArray phase = PdfArray.Create();
            phase.Add((PdfArray)args[0]);
            var phase2 = (PdfNumber)args[1];
            phase.Add(phase2.Value < 0 ? PdfNumber.Zero : phase2);
            processor.currentState().u.cla = phase;
        }
    }

    /// <summary>
    /// Attaches the current scope, sets p and O to true, and appends the path unless it is already
    /// in a collection. Nothing happens when there is no path or no subpath.
    /// </summary>
    private class FillAndStrokeEvenOddOperator : IContentOperator
    {
        public void Execute(ContentStreamInterpreter processor, List<PdfBasicObject> args)
        {
            if (processor._currentPath == null || processor._currentPath.Subpaths.Count == 0)
                return;

            processor._currentPath.Z(processor.currentState().Z());
            ((PdfVisualContentElement)processor._currentPath).Z().p = PdfBoolean.True;
            ((PdfVisualContentElement)processor._currentPath).Z().O = PdfBoolean.True;
            if (processor._currentPath.Collection == null)
                processor._group.Elements.AddLast(processor._currentPath);
        }
    }

    /// <summary>
    /// Works like ShowTextOperator, but the operand is an array that mixes strings and numbers, and
    /// an empty array does nothing. The advance adds the glyph widths of each string and, for each
    /// number, -n / 1000 × size × HorizontalScaling. Elements of any other type add nothing.
    /// </summary>
    private class ShowTextArrayOperator : IContentOperator
    {
        public void Execute(ContentStreamInterpreter processor, List<PdfBasicObject> args)
        {
            if (args.Count == 0)
                return;

            PdfArray encodedStringArray = (PdfArray)args[0];
            if (encodedStringArray.Count == 0)
                return;

            var text = new PdfTextContent(processor.GetDocument(), PdfEncodedContentString.Create(encodedStringArray))
            {
                TextTransform = processor._textMatrix
            };
            text.Z(processor.currentState().Z());
            PdfTextFormat textFormat = text.Format.Text;
            PdfBasicFont font = textFormat.GetFont(out double fontSize);
            if (font == null)
                return;

            processor._group.Elements.AddLast(text);

            fontSize = Math.Max(1, fontSize);
            var textAdvance = 0d;
            foreach (var arrayElement in encodedStringArray)
            {
                if (arrayElement is PdfString encodedString)
                {
                    foreach (GlyphInfo glyph in font.__n109981cf169c718777c91422(encodedString))
                    {
                        var glyphSpacing = glyph.jon() ? textFormat.WordSpacing : 0;
                        textAdvance += (glyph.jom() * fontSize + textFormat.CharacterSpacing + glyphSpacing) *
                                       textFormat.HorizontalScaling;
                    }
                }
                else if (arrayElement is PdfNumber num)
                {
                    // Example: -250 at size 10 and scaling 1 adds 2.5, while 250 subtracts 2.5 and
                    // moves the next glyph back.
                    textAdvance += -num.Value / 1_000 * fontSize * textFormat.HorizontalScaling;
                }
            }

            processor._textMatrix.Translate(textAdvance, 0);
        }
    }

    /// <summary>
    /// Closes the last subpath and moves the current point to its start. It then attaches the
    /// current scope, sets k, m and O to true, appends the path unless it is already in a
    /// collection, and clears it.
    /// </summary>
    private class CloseFillStrokeOperator : IContentOperator
    {
        public void Execute(ContentStreamInterpreter processor, List<PdfBasicObject> args)
        {
            if (processor._currentPath == null || processor._currentPath.Subpaths.Count == 0)
                return;

            processor._currentPoint = processor._currentPath.Subpaths.Last().StartPoint;
            processor._currentPath.CloseSubpath();

            processor._currentPath.Z(processor.currentState().Z());
            ((PdfVisualContentElement)processor._currentPath).Z().k = PdfBoolean.True;
            ((PdfVisualContentElement)processor._currentPath).Z().m = PdfBoolean.True;
            ((PdfVisualContentElement)processor._currentPath).Z().O = PdfBoolean.True;
            if (processor._currentPath.Collection == null)
                processor._group.Elements.AddLast(processor._currentPath);
            processor._currentPath = null;
        }
    }

    /// <summary>
    /// Looks the name up in the resources' Shadings. A found shading becomes a PdfShadingContent
    /// carrying the scope's Z() result; a missing one adds nothing.
    /// </summary>
    private class PaintShadingOperator : IContentOperator
    {
        public void Execute(ContentStreamInterpreter processor, List<PdfBasicObject> args)
        {
            PdfShading shading = processor._pageRes.Shadings()[(PdfName)args[0]];
            if (shading != null)
            {
                var shadingContent = new PdfShadingContent(processor.GetDocument(), shading);
                shadingContent.Z(processor.currentState().Z());
                processor._group.Elements.AddLast(shadingContent);
            }
        }
    }

    /// <summary>
    /// Works like SetStrokeColorNOperator but reads and writes the fill color y. A pattern name
    /// that cannot be resolved leaves y unchanged.
    /// </summary>
    private class SetFillColorNOperator : IContentOperator
    {
        public void Execute(ContentStreamInterpreter processor, List<PdfBasicObject> args)
        {
            if (args.Count == 0)
                return;

            // We can only work with patterns if they appear like "/P1 scn" or "c1 c2 c3 /P1 scn". In all other cases we
            // do not have enough details to initialize PdfColor object correctly.
            PdfColorSpace colorSpace = processor.currentState().y.GetValueOrDefault(ContentScope.etr.y.Value).Space;
            if (colorSpace.Family == PdfColorSpaceFamily.Pattern)
            {
                PdfName patternName = args.LastOrDefault() as PdfName;
                if (patternName != null)
                {
                    PdfPattern pattern = processor._pageRes.Patterns()[patternName];
                    if (pattern != null)
                    {
                        if (pattern is PdfShadingPattern || ((PdfTilingPattern)pattern).IsColored)
                            processor.currentState().y = new PdfColor(colorSpace, pattern);
                        else
                            processor.currentState().y = new PdfColor(colorSpace, pattern,
                                args.TakeWhile(a => a is PdfNumber).Cast<PdfNumber>().Select(a => a.Value).ToArray());
                    }
                }
            }
            else
            {
                processor.currentState().y = new PdfColor(colorSpace, null,
                    args.TakeWhile(a => a is PdfNumber).Cast<PdfNumber>().Select(a => a.Value).ToArray());
            }
        }
    }

    private class NoOperation : IContentOperator
    {
        public void Execute(ContentStreamInterpreter processor, List<PdfBasicObject> args)
        {
            //do nothing
        }
    }

    /// <summary>
    /// Stores the operand in the scope's t. NextLineOperator reads t as the leading, and
    /// MoveTextSetLeadingOperator writes it through this handler.
    /// </summary>
    private class SetTextRiseOperator : IContentOperator
    {
        public void Execute(ContentStreamInterpreter processor, List<PdfBasicObject> args)
        {
            processor.currentState().t = (PdfNumber)args[0];
        }
    }

    /// <summary>
    /// The image data follows the operator in the stream, so it is read here through the shared
    /// reader before the loop resumes. The next ReadUntilKeyword call continues after whatever
    /// ReadInlineImage consumed. The element is built with true, while XObject images use false.
    /// </summary>
    private class PaintInlineImageOperator : IContentOperator
    {
        public void Execute(ContentStreamInterpreter processor, List<PdfBasicObject> args)
        {
            var image = new PdfImageContent(processor.GetDocument(), true, processor._commandParser.ReadInlineImage(processor));
            image.Z(processor.currentState().Z());
            processor._group.Elements.AddLast(image);
        }
    }

    /// <summary>
    /// Stores the width in u.LineWidth, replacing exactly 0 with 0.75. Every other value, negative
    /// ones included, is stored unchanged.
    /// </summary>
    private class SetDefaultLineWidthOperator : IContentOperator
    {
        public void Execute(ContentStreamInterpreter processor, List<PdfBasicObject> args)
        {
            var width = (PdfNumber)args[0];
            processor.currentState().u.LineWidth =
                width.Value == 0 ? PdfNumber.Create(0.75d) : width;
        }
    }

    /// <summary>
    /// Appends a closed rectangle subpath without changing the existing subpaths. Example: operands
    /// 10 20 30 40 give a start at (10, 20) and line segments to (40, 20), (40, 60) and (10, 60).
    /// The current point becomes (10, 20).
    /// </summary>
    private class AppendRectangleOperator : IContentOperator
    {
        public void Execute(ContentStreamInterpreter processor, List<PdfBasicObject> args)
        {
            if (processor._currentPath == null)
                processor._currentPath = new PdfPathContent(processor.GetDocument());
            var point = new PdfPoint(((PdfNumber)args[0]).Value, ((PdfNumber)args[1]).Value);
            var width = ((PdfNumber)args[2]).Value;
            var height = ((PdfNumber)args[3]).Value;
            processor._currentPoint = point;
            var subpath = new PdfSubpath
            {
                StartPoint = point,
                IsClosed = true
            };
            subpath.Segments.Add(new PdfLineSegment(new PdfPoint(point.X + width, point.Y)));
            subpath.Segments.Add(new PdfLineSegment(new PdfPoint(point.X + width, point.Y + height)));
            subpath.Segments.Add(new PdfLineSegment(new PdfPoint(point.X, point.Y + height)));
            // Added directly to Subpaths, not through BeginSubpath. Because it already has three
            // segments, MoveToOperator's removal of an empty last subpath never drops it.
            processor._currentPath.Subpaths.Add(subpath);
        }
    }

    /// <summary>
    /// Replaces the fill color y with a gray color from PdfColor.FromGray.
    /// </summary>
    private class SetFillGrayOperator : IContentOperator
    {
        public void Execute(ContentStreamInterpreter processor, List<PdfBasicObject> args)
        {
            processor.currentState().y = PdfColor.FromGray(((PdfNumber)args[0]).Value);
        }
    }

    /// <summary>
    /// The first control point is the current point, so operands x2 y2 x3 y3 become
    /// BezierTo(current, x2, y2, x3, y3), and (x3, y3) becomes the new current point.
    /// </summary>
    private class CurveToVOperator : IContentOperator
    {
        public void Execute(ContentStreamInterpreter processor, List<PdfBasicObject> args)
        {
            if (processor._currentPath == null)
                processor._currentPath = new PdfPathContent(processor.GetDocument());
            if (processor._currentPath.Subpaths.Count == 0)
                processor._currentPath.BeginSubpath(new PdfPoint());
            processor._currentPath.BezierTo(
                processor._currentPoint.X, processor._currentPoint.Y,
                ((PdfNumber)args[0]).Value, ((PdfNumber)args[1]).Value,
                ((PdfNumber)args[2]).Value, ((PdfNumber)args[3]).Value);
            processor._currentPoint = new PdfPoint(((PdfNumber)args[2]).Value, ((PdfNumber)args[3]).Value);
        }
    }

    /// <summary>
    /// Replaces both text matrices with the matrix built from the six operands; nothing is composed
    /// with the previous matrices.
    /// </summary>
    private class SetMatrixOperator : IContentOperator
    {
        public void Execute(ContentStreamInterpreter processor, List<PdfBasicObject> args)
        {
            var matrix = new PdfMatrix(
                ((PdfNumber)args[0]).Value, ((PdfNumber)args[1]).Value, ((PdfNumber)args[2]).Value,
                ((PdfNumber)args[3]).Value, ((PdfNumber)args[4]).Value, ((PdfNumber)args[5]).Value);
            processor._textMatrix = processor._textLineMatrix = matrix;
        }
    }

    /// <summary>
    /// Resolves properties in the same way as MarkedPointWithPropertiesOperator, from an inline
    /// collection, a resource name, or an empty dictionary as the fallback. It then appends a Start
    /// mark tagged with the first operand.
    /// </summary>
    private class BeginMarkedContentOperator : IContentOperator
    {
        public void Execute(ContentStreamInterpreter processor, List<PdfBasicObject> args)
        {
            PdfContentMarkProperties properties;
            if (args[1] is PdfBasicCollection props)
                properties = PdfContentMarkProperties.FromCollection(props);
            else if (!processor._pageRes.MarkProperties().b((PdfName)args[1], out properties))
                properties = PdfContentMarkProperties.FromCollection(PdfDictionary.Create());

            var ds = new PdfContentMark(processor.GetDocument(),
                PdfContentMarkType.Start,
                new PdfContentMarkTag(((PdfName)args[0]).ToText()),
                properties);
            processor._group.Elements.AddLast(ds);
        }
    }

    /// <summary>
    /// Stores the operand as a PdfName in u.RenderingIntent.
    /// </summary>
    private class SetRenderingIntentOperator : IContentOperator
    {
        public void Execute(ContentStreamInterpreter processor, List<PdfBasicObject> args)
        {
            processor.currentState().u.RenderingIntent = (PdfName)args[0];
        }
    }

    /// <summary>
    /// Resolves the name through GetColorSpace and resets the stroke color C to that space's
    /// InitialColor. An unresolvable name leaves C unchanged.
    /// </summary>
    private class SetStrokeColorSpaceOperator : IContentOperator
    {
        public void Execute(ContentStreamInterpreter processor, List<PdfBasicObject> args)
        {
            PdfColorSpace colorSpace = processor.GetColorSpace((PdfName)args[0]);
            if (colorSpace != null)
                processor.currentState().C = colorSpace.InitialColor;
        }
    }
    
     /// <summary>
     /// Each handler receives the interpreter and the operands read before its operator, in stream
     /// order.
     /// </summary>
     private interface IContentOperator
    {
        void Execute(ContentStreamInterpreter processor, List<PdfBasicObject> args);
    }

    /// <summary>
    /// Keyed by operator name. In this class it is written only by the static constructor and read
    /// by Parse.
    /// </summary>
    private readonly
        static Dictionary<PdfName, IContentOperator> OperationHandlers =
            new Dictionary<PdfName, IContentOperator>();

    /// <summary>
    /// Shared by the dispatch loop and PaintInlineImageOperator, which both read from the same
    /// stream position.
    /// </summary>
    private InlineImageReader _commandParser;

    /// <summary>
    /// Group that new elements are appended to. It changes on every save and restore.
    /// </summary>
    private PdfContentGroup _group;

    /// <summary>
    /// Source of every name lookup: fonts, XObjects, patterns, shadings, color spaces, ExtGState
    /// and mark properties.
    /// </summary>
    private readonly
        PdfResources _pageRes;

    /// <summary>
    /// The bottom entry is the scope passed to Parse. Saves push and restores pop, never below that
    /// entry.
    /// </summary>
    private Stack<ContentScope>
        _states;

    /// <summary>
    /// Placement given to the next text element. Show operators advance it along x.
    /// </summary>
    private PdfMatrix _textMatrix;

    /// <summary>
    /// Start of the current text line. ConcatMatrixOperator translates from it, and show operators
    /// leave it unchanged.
    /// </summary>
    private PdfMatrix _textLineMatrix;
    /// <summary>
    /// Path under construction, or null when none is pending. Painting operators other than the
    /// even-odd ones reset it to null.
    /// </summary>
    private PdfPathContent _currentPath;

    /// <summary>
    /// End of the last drawn segment or subpath start. CurveToVOperator uses it as a control point.
    /// </summary>
    private PdfPoint _currentPoint;
    /// <summary>
    /// Document passed to every element constructor.
    /// </summary>
    private readonly
        PdfDocument _document;

    /// <summary>
    /// Font dictionary used when a Tf operand names no font of the resources.
    /// </summary>
    private readonly PdfDictionary ekr;
}

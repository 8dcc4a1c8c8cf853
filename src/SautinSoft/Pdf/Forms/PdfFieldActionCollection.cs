/*
 * Exposes a PDF form field's actions as typed collections, each driven by a getter, setter and
 * remover delegate that work on one entry of the field's dictionary. The private constructor binds
 * one accessor to the field. It hands the accessor's A / AA-U methods to the base collection and
 * its five trigger methods (AA keys D, E, X, Bl, Fo) to five nested collections. Nothing is
 * cached: each delegate call reads the field dictionary again, so edits made elsewhere show up at
 * once. Setters create the AA dictionary on demand and store the action as an indirect object.
 * Removers delete the entry and drop AA once it holds nothing.
 */
using System.Collections.Generic;
using SautinSoft.Pdf.Actions;
using SautinSoft.Pdf.Objects;

namespace SautinSoft.Pdf.Forms
{
    /// <summary>
    /// Represents a collection of field-specific actions compatible with Adobe Acrobat.
    /// </summary>
    /// <remarks>
    /// This class provides typed access to the defined actions in a PDF form field's Additional Actions (AA) dictionary.
    /// 
    /// <para><b>Acrobat Compatibility:</b></para>
    /// This collection maps to the following PDF dictionary entries:
    /// - <b>MouseDown</b> → AA/D (Down)
    /// - <b>MouseEnter</b> → AA/E (Enter)
    /// - <b>MouseExit</b> → AA/X (eXit)
    /// - <b>OnBlur</b> → AA/Bl (Blur)
    /// - <b>OnFocus</b> → AA/Fo (Focus)
    /// 
    /// Equivalent to Acrobat Pro DC:
    /// - Mouse Down → Down
    /// - Mouse Enter → Enter
    /// - Mouse Exit → Exit
    /// - On Blur → Blur
    /// - On Focus → Focus
    /// </remarks>
    public sealed partial class PdfFieldActionCollection : PdfActionCollection
    {
        /// <summary>
        /// One collection per AA trigger key, built once in the constructor. The properties return
        /// the same instances every time, so all callers share them.
        /// </summary>
        private readonly PdfActionCollection mouseDownActions;
        private readonly PdfActionCollection mouseEnterActions;
        private readonly PdfActionCollection mouseExitActions;
        private readonly PdfActionCollection onBlurActions;
        private readonly PdfActionCollection onFocusActions;

        /// <summary>
        /// Wraps the field in a new accessor. The object initializer sets target before any
        /// delegate can run, so the accessor never works with a null field from this path.
        /// </summary>
        internal PdfFieldActionCollection(PdfField field)
            : this(new AdditionalActionAccessor { target = field })
        {
        }

        /// <summary>
        /// The collection itself holds the field's activation action (A, or AA/U); each trigger
        /// gets a collection over its own AA entry.
        /// </summary>
        private PdfFieldActionCollection(AdditionalActionAccessor accessor)
            : base(accessor.GetAction, accessor.SetAction, accessor.RemoveAction)
        {
            // Each method group binds to the same accessor instance, so all six collections read
            // and write the same field dictionary. Every trigger collection touches only its own
            // key inside AA.
            this.mouseDownActions = new PdfActionCollection(accessor.GetMouseDownAction, accessor.SetMouseDownAction, accessor.RemoveMouseDownAction);
            this.mouseEnterActions = new PdfActionCollection(accessor.GetMouseEnterAction, accessor.SetMouseEnterAction, accessor.RemoveMouseEnterAction);
            this.mouseExitActions = new PdfActionCollection(accessor.GetMouseExitAction, accessor.SetMouseExitAction, accessor.RemoveMouseExitAction);
            this.onBlurActions = new PdfActionCollection(accessor.GetOnBlurAction, accessor.SetOnBlurAction, accessor.RemoveOnBlurAction);
            this.onFocusActions = new PdfActionCollection(accessor.GetOnFocusAction, accessor.SetOnFocusAction, accessor.RemoveOnFocusAction);
        }

        private sealed partial class AdditionalActionAccessor
        {
            /// <summary>
            /// The field whose dictionary holds the actions.
            /// </summary>
            internal PdfField target;

            /// <summary>
            /// Does no work. The field arrives through the target field, which must be set before
            /// any Get/Set/Remove call.
            /// </summary>
            public AdditionalActionAccessor() 
            {
            }

            /// <summary>
            /// Reads A first and falls back to AA/U only when A does not give a dictionary. If both
            /// A and AA/U exist, A wins. If only AA/U exists, it is returned. If neither exists,
            /// the result is null.
            /// </summary>
            internal PdfDictionary GetAction()
            {
                // The `as` cast turns a missing entry, or one that does not resolve to a
                // dictionary, into null, which sends control to the AA/U fallback.
                PdfDictionary pdfDictionary = DictionaryChain.GetEntryResolved(PdfObjectExtensions.GetDictionary(target), PdfName.A, true, PdfBasicObjectType.Dictionary) as PdfDictionary;
                if (pdfDictionary != null)
                {
                    return pdfDictionary;
                }
                // With no usable AA dictionary there is nowhere to look for U, so the method
                // returns null instead of failing on the lookup below.
                PdfDictionary pdfDictionary2 = DictionaryChain.GetEntryResolved(PdfObjectExtensions.GetDictionary(target), PdfName.AA, true, PdfBasicObjectType.Dictionary) as PdfDictionary;
                if (pdfDictionary2 == null)
                {
                    return null;
                }
                return (PdfDictionary)DictionaryChain.GetEntryResolved(pdfDictionary2, PdfName.U, true, PdfBasicObjectType.Dictionary);
            }

            internal void SetAction(PdfDictionary action)
            {
                // Writes only A and leaves any AA/U entry alone. After a set, GetAction returns
                // the new A because A is read before U.
                PdfObjectExtensions.GetDictionary(target)[PdfName.A] = action.MakeIndirect(true);
            }

            internal void RemoveAction()
            {
                // Clears A and also AA/U, because GetAction falls back to AA/U. Removing only A
                // would let an old AA/U action show up again on the next read.
                PdfObjectExtensions.GetDictionary(target).Remove(PdfName.A);
                PdfDictionary pdfDictionary = DictionaryChain.GetEntryResolved(PdfObjectExtensions.GetDictionary(target), PdfName.AA, true, PdfBasicObjectType.Dictionary) as PdfDictionary;
                if (pdfDictionary != null)
                {
                    pdfDictionary.Remove(PdfName.U);
                    // A count of zero means no other trigger is left in AA. For example, AA
                    // holding only U loses U and is then removed. AA holding U and Fo keeps Fo and
                    // stays.
                    if (pdfDictionary.Count == 0)
                    {
                        PdfObjectExtensions.GetDictionary(target).Remove(PdfName.AA);
                    }
                }
            }

            /// <summary>
            /// Returns null when the field has no AA dictionary. Otherwise it returns whatever AA/D
            /// resolves to as a dictionary.
            /// </summary>
            internal PdfDictionary GetMouseDownAction()
            {
                PdfDictionary pdfDictionary = DictionaryChain.GetEntryResolved(PdfObjectExtensions.GetDictionary(target), PdfName.AA, true, PdfBasicObjectType.Dictionary) as PdfDictionary;
                if (pdfDictionary == null)
                {
                    return null;
                }
                return (PdfDictionary)DictionaryChain.GetEntryResolved(pdfDictionary, PdfName.D, true, PdfBasicObjectType.Dictionary);
            }

            /// <summary>
            /// Creates AA only when it is missing, so triggers already stored there, such as E or
            /// Fo, are kept. AA must exist before D can be written into it.
            /// </summary>
            internal void SetMouseDownAction(PdfDictionary action)
            {
                PdfDictionary pdfDictionary = DictionaryChain.GetEntryResolved(PdfObjectExtensions.GetDictionary(target), PdfName.AA, true, PdfBasicObjectType.Dictionary) as PdfDictionary;
                if (pdfDictionary == null)
                {
                    pdfDictionary = PdfDictionary.Create();
                    // The new AA dictionary is put into the field before D is written into that
                    // same local dictionary.
                    PdfObjectExtensions.GetDictionary(target)[PdfName.AA] = pdfDictionary.MakeIndirect(true);
                }
                // Replaces any earlier AA/D entry. The action is stored indirectly, the same way A
                // is stored by SetAction.
                pdfDictionary[PdfName.D] = action.MakeIndirect(true);
            }

            /// <summary>
            /// Does nothing when there is no AA dictionary. Otherwise it drops D and then removes
            /// AA if D was its last entry.
            /// </summary>
            internal void RemoveMouseDownAction()
            {
                PdfDictionary pdfDictionary = DictionaryChain.GetEntryResolved(PdfObjectExtensions.GetDictionary(target), PdfName.AA, true, PdfBasicObjectType.Dictionary) as PdfDictionary;
                if (pdfDictionary != null)
                {
                    pdfDictionary.Remove(PdfName.D);
                    if (pdfDictionary.Count == 0)
                    {
                        PdfObjectExtensions.GetDictionary(target).Remove(PdfName.AA);
                    }
                }
            }

            /// <summary>
            /// Works like GetMouseDownAction, but for key E: null without AA, otherwise the
            /// resolved AA/E dictionary.
            /// </summary>
            internal PdfDictionary GetMouseEnterAction()
            {
                PdfDictionary pdfDictionary = DictionaryChain.GetEntryResolved(PdfObjectExtensions.GetDictionary(target), PdfName.AA, true, PdfBasicObjectType.Dictionary) as PdfDictionary;
                if (pdfDictionary == null)
                {
                    return null;
                }
                return (PdfDictionary)DictionaryChain.GetEntryResolved(pdfDictionary, PdfName.E, true, PdfBasicObjectType.Dictionary);
            }

            /// <summary>
            /// Same create-on-demand step as SetMouseDownAction, then writes key E. Other AA
            /// entries stay as they are.
            /// </summary>
            internal void SetMouseEnterAction(PdfDictionary action)
            {
                PdfDictionary pdfDictionary = DictionaryChain.GetEntryResolved(PdfObjectExtensions.GetDictionary(target), PdfName.AA, true, PdfBasicObjectType.Dictionary) as PdfDictionary;
                if (pdfDictionary == null)
                {
                    pdfDictionary = PdfDictionary.Create();
                    PdfObjectExtensions.GetDictionary(target)[PdfName.AA] = pdfDictionary.MakeIndirect(true);
                }
                pdfDictionary[PdfName.E] = action.MakeIndirect(true);
            }

            /// <summary>
            /// Removes AA/E and then drops AA if it has become empty, as the other removers do.
            /// </summary>
            internal void RemoveMouseEnterAction()
            {
                PdfDictionary pdfDictionary = DictionaryChain.GetEntryResolved(PdfObjectExtensions.GetDictionary(target), PdfName.AA, true, PdfBasicObjectType.Dictionary) as PdfDictionary;
                if (pdfDictionary != null)
                {
                    pdfDictionary.Remove(PdfName.E);
                    if (pdfDictionary.Count == 0)
                    {
                        PdfObjectExtensions.GetDictionary(target).Remove(PdfName.AA);
                    }
                }
            }

            /// <summary>
            /// Reads key X from AA. It returns null when AA is missing or does not resolve to a
            /// dictionary.
            /// </summary>
            internal PdfDictionary GetMouseExitAction()
            {
                PdfDictionary pdfDictionary = DictionaryChain.GetEntryResolved(PdfObjectExtensions.GetDictionary(target), PdfName.AA, true, PdfBasicObjectType.Dictionary) as PdfDictionary;
                if (pdfDictionary == null)
                {
                    return null;
                }
                return (PdfDictionary)DictionaryChain.GetEntryResolved(pdfDictionary, PdfName.X, true, PdfBasicObjectType.Dictionary);
            }

            /// <summary>
            /// Creates AA when needed, then stores the action under X and replaces any earlier exit
            /// action.
            /// </summary>
            internal void SetMouseExitAction(PdfDictionary action)
            {
                PdfDictionary pdfDictionary = DictionaryChain.GetEntryResolved(PdfObjectExtensions.GetDictionary(target), PdfName.AA, true, PdfBasicObjectType.Dictionary) as PdfDictionary;
                if (pdfDictionary == null)
                {
                    pdfDictionary = PdfDictionary.Create();
                    PdfObjectExtensions.GetDictionary(target)[PdfName.AA] = pdfDictionary.MakeIndirect(true);
                }
                pdfDictionary[PdfName.X] = action.MakeIndirect(true);
            }

            /// <summary>
            /// Clears X. If that leaves AA with zero entries, AA itself is removed from the field.
            /// </summary>
            internal void RemoveMouseExitAction()
            {
                PdfDictionary pdfDictionary = DictionaryChain.GetEntryResolved(PdfObjectExtensions.GetDictionary(target), PdfName.AA, true, PdfBasicObjectType.Dictionary) as PdfDictionary;
                if (pdfDictionary != null)
                {
                    pdfDictionary.Remove(PdfName.X);
                    if (pdfDictionary.Count == 0)
                    {
                        PdfObjectExtensions.GetDictionary(target).Remove(PdfName.AA);
                    }
                }
            }

            /// <summary>
            /// Reads key Bl from AA, following the same null rule as the other trigger getters.
            /// </summary>
            internal PdfDictionary GetOnBlurAction()
            {
                PdfDictionary pdfDictionary = DictionaryChain.GetEntryResolved(PdfObjectExtensions.GetDictionary(target), PdfName.AA, true, PdfBasicObjectType.Dictionary) as PdfDictionary;
                if (pdfDictionary == null)
                {
                    return null;
                }
                return (PdfDictionary)DictionaryChain.GetEntryResolved(pdfDictionary, PdfName.Bl, true, PdfBasicObjectType.Dictionary);
            }

            /// <summary>
            /// Writes key Bl after making sure AA exists. An existing AA dictionary is reused, not
            /// replaced.
            /// </summary>
            internal void SetOnBlurAction(PdfDictionary action)
            {
                PdfDictionary pdfDictionary = DictionaryChain.GetEntryResolved(PdfObjectExtensions.GetDictionary(target), PdfName.AA, true, PdfBasicObjectType.Dictionary) as PdfDictionary;
                if (pdfDictionary == null)
                {
                    pdfDictionary = PdfDictionary.Create();
                    PdfObjectExtensions.GetDictionary(target)[PdfName.AA] = pdfDictionary.MakeIndirect(true);
                }
                pdfDictionary[PdfName.Bl] = action.MakeIndirect(true);
            }

            /// <summary>
            /// Removes Bl and then drops an empty AA, so no empty dictionary is left on the field.
            /// </summary>
            internal void RemoveOnBlurAction()
            {
                PdfDictionary pdfDictionary = DictionaryChain.GetEntryResolved(PdfObjectExtensions.GetDictionary(target), PdfName.AA, true, PdfBasicObjectType.Dictionary) as PdfDictionary;
                if (pdfDictionary != null)
                {
                    pdfDictionary.Remove(PdfName.Bl);
                    if (pdfDictionary.Count == 0)
                    {
                        PdfObjectExtensions.GetDictionary(target).Remove(PdfName.AA);
                    }
                }
            }

            /// <summary>
            /// Reads key Fo from AA, returning null when the field has no AA dictionary.
            /// </summary>
            internal PdfDictionary GetOnFocusAction()
            {
                PdfDictionary pdfDictionary = DictionaryChain.GetEntryResolved(PdfObjectExtensions.GetDictionary(target), PdfName.AA, true, PdfBasicObjectType.Dictionary) as PdfDictionary;
                if (pdfDictionary == null)
                {
                    return null;
                }
                return (PdfDictionary)DictionaryChain.GetEntryResolved(pdfDictionary, PdfName.Fo, true, PdfBasicObjectType.Dictionary);
            }

            /// <summary>
            /// Makes sure AA exists, then stores the focus action under Fo as an indirect object.
            /// </summary>
            internal void SetOnFocusAction(PdfDictionary action)
            {
                PdfDictionary pdfDictionary = DictionaryChain.GetEntryResolved(PdfObjectExtensions.GetDictionary(target), PdfName.AA, true, PdfBasicObjectType.Dictionary) as PdfDictionary;
                if (pdfDictionary == null)
                {
                    pdfDictionary = PdfDictionary.Create();
                    PdfObjectExtensions.GetDictionary(target)[PdfName.AA] = pdfDictionary.MakeIndirect(true);
                }
                pdfDictionary[PdfName.Fo] = action.MakeIndirect(true);
            }

            /// <summary>
            /// Removes Fo. An AA left with no entries, for example after Fo was its only key, is
            /// deleted.
            /// </summary>
            internal void RemoveOnFocusAction()
            {
                PdfDictionary pdfDictionary = DictionaryChain.GetEntryResolved(PdfObjectExtensions.GetDictionary(target), PdfName.AA, true, PdfBasicObjectType.Dictionary) as PdfDictionary;
                if (pdfDictionary != null)
                {
                    pdfDictionary.Remove(PdfName.Fo);
                    if (pdfDictionary.Count == 0)
                    {
                        PdfObjectExtensions.GetDictionary(target).Remove(PdfName.AA);
                    }
                }
            }
        }

        /// <summary>
        /// Gets the action performed when the mouse button is pressed down on the form field (PDF: AA/D - Down).
        /// Adobe Acrobat: "Mouse Down" action.
        /// </summary>
        public PdfActionCollection MouseDown
        {
            // Returns the collection made in the constructor. Changes made through it go straight
            // to AA/D on the field.
            get
            {
                return this.mouseDownActions;
            }
        }

        /// <summary>
        /// Gets the action performed when the cursor enters the area of the form field (PDF: AA/E - Enter).
        /// Adobe Acrobat: "Mouse Enter" action.
        /// </summary>
        public PdfActionCollection MouseEnter
        {
            // Returns the shared collection for AA/E. Reads through it always reflect the field's
            // current dictionary.
            get
            {
                return this.mouseEnterActions;
            }
        }

        /// <summary>
        /// Gets the action performed when the cursor exits the area of the form field (PDF: AA/X - eXit).
        /// Adobe Acrobat: "Mouse Exit" action.
        /// </summary>
        public PdfActionCollection MouseExit
        {
            // Returns the shared collection for AA/X. Setting or removing through it follows the
            // accessor's create-and-drop rules for AA.
            get
            {
                return this.mouseExitActions;
            }
        }

        /// <summary>
        /// Gets the action performed when the form field loses input focus (PDF: AA/Bl - Blur).
        /// Adobe Acrobat: "On Blur" action.
        /// </summary>
        public PdfActionCollection OnBlur
        {
            // Returns the shared collection for AA/Bl.
            get
            {
                return this.onBlurActions;
            }
        }

        /// <summary>
        /// Gets the action performed when the form field receives input focus (PDF: AA/Fo - Focus).
        /// Adobe Acrobat: "On Focus" action.
        /// </summary>
        public PdfActionCollection OnFocus
        {
            // Returns the shared collection for AA/Fo. Like the other triggers, it never touches A
            // or AA/U.
            get
            {
                return this.onFocusActions;
            }
        }
    }
}

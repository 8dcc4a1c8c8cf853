using SautinSoft.Pdf.Annotations;
using SautinSoft.Pdf.Content;
using SautinSoft.Pdf.Content.Colors;
using SautinSoft.Pdf.Objects;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

namespace SautinSoft.Pdf.Forms
{
    /// <summary>
    /// Provides access to the collection of fields contained in a PDF document.
    /// </summary>
    /// <remarks>
    /// In PDF, fields are stored as annotations grouped into a logical tree that reflects
    /// form semantics (for example, nested container fields).
    /// </remarks>
    [ComVisible(false)]
    public sealed class PdfFieldCollection : PdfCollection<PdfField>
    {
        private readonly PdfDocument _document;

        private int _version;

        /// <summary>
        /// Initializes a new instance of the <see cref="PdfFieldCollection"/> class.
        /// </summary>
        /// <param name="document">The document that owns the field collection.</param>
        internal PdfFieldCollection(PdfDocument document)
        {
            _document = document;
        }

        /// <inheritdoc/>
        internal override PdfBasicCollection GetCollection()
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Gets the number of fields in the collection.
        /// </summary>
        private protected override int GetCount()
        {
            // Counts by walking the whole field tree on every call.
            return EnumerateItems().Count();
        }

        /// <inheritdoc/>
        private protected override bool IsReadOnlyCore()
        {
            return false;
        }

        /// <summary>
        /// Gets the root <c>/AcroForm/Fields</c> array from the document, if present.
        /// </summary>
        /// <returns>
        /// The <c>/Fields</c> array, or <see langword="null"/> when the document has no interactive form dictionary.
        /// </returns>
        internal PdfArray GetFieldsArray()
        {
            var form = _document.Form.GetDictionary();

            // Only an array is accepted as `/Fields`. Null comes back when the form dictionary is
            // absent.
            return (PdfArray)(form == null ? null : DictionaryChain.GetEntryResolved(
                form,
                PdfName.Fields,
                true,
                new[] { PdfBasicObjectType.Array }));
        }

        /// <summary>
        /// Gets a field by its name.
        /// </summary>
        /// <param name="fieldName">The field name.</param>
        /// <returns>The matching <see cref="PdfField"/>, or <see langword="null"/> if not found.</returns>
        public PdfField this[string fieldName] => this.FirstOrDefault(x => string.Equals(fieldName, x.Name));

        /// <summary>
        /// Gets or sets an optional explicit name used when creating a new radio button field.
        /// </summary>
        /// <remarks>
        /// When radio buttons with this name already exist, the new radio button joins them.
        /// </remarks>
        public string NewRadioButtonName { get; set; } = null;

        /// <summary>
        /// Enumerates the widget fields of a field array, descending into <c>/Kids</c> arrays.
        /// </summary>
        /// <param name="fieldsArray">The fields array (for example from <c>/AcroForm/Fields</c>).</param>
        /// <returns>Widget fields contained in the array; none when the array is <see langword="null"/>.</returns>
        private static IEnumerable<PdfField> EnumerateFields(PdfArray fieldsArray)
        {
            if (fieldsArray == null)
            {
                yield break;
            }

            for (var index = 0; index < fieldsArray.Count; index++)
            {
                var fieldDictionary = (PdfDictionary)ObjectEnumerations.GetIndirectItem(
                    fieldsArray,
                    index,
                    new[] { PdfBasicObjectType.Dictionary });

                // A dictionary with a `/Kids` array is treated only as a container and is never
                // yielded itself. Only leaf dictionaries whose `/Subtype` is `/Widget` are
                // yielded; a leaf without `/Subtype` reads as `PdfName.Empty` and is skipped.
                if (DictionaryChain.GetEntryResolved(
                    fieldDictionary,
                    PdfName.Kids,
                    true,
                    new[] { PdfBasicObjectType.Array }) is PdfArray kids)
                {
                    foreach (var field in EnumerateFields(kids))
                    {
                        yield return field;
                    }
                }
                else if (DictionaryChain.GetEntryOrDefault<PdfName>(fieldDictionary, PdfName.Subtype, PdfName.Empty).Equals(PdfName.Widget))
                {
                    yield return PdfField.FromDictionary(fieldDictionary);
                }
            }
        }

        /// <summary>
        /// Enumerates the widget fields contained in the given dictionary's <c>/Kids</c> array.
        /// </summary>
        /// <remarks>
        /// When parameter <paramref name="parentDictionary"/> is <see langword="null"/> or has no <c>/Kids</c>, an empty enumerable is returned.
        /// </remarks>
        /// <param name="parentDictionary">The parent dictionary that may contain <c>/Kids</c> children.</param>
        /// <returns>All child widget fields.</returns>
        internal static IEnumerable<PdfField> EnumerateKids(PdfDictionary parentDictionary)
        {
            var kids = (parentDictionary != null ? DictionaryChain.GetEntryResolved(
                parentDictionary,
                PdfName.Kids,
                true,
                new[] { PdfBasicObjectType.Array }) : null) as PdfArray;
            // An empty sequence, rather than null, is returned so callers can enumerate without a
            // null check.
            return kids == null ? Array.Empty<PdfField>() : EnumerateFields(kids);
        }

        /// <inheritdoc/>
        private protected override IEnumerable<PdfField> EnumerateItems()
        {
            // Snapshot of the version counter. `AttachToParent` and `RemoveFromParents` both
            // increment it, so a change to the field tree during enumeration makes the loop throw
            // instead of walking a half-updated tree.
            var version = _version;
            foreach (var field in EnumerateFields(GetFieldsArray()))
            {
                // The check runs before each item is handed out. A change made between two items
                // is therefore caught when the next item is requested, while a change after the
                // last item goes unnoticed.
                if (version != _version)
                {
                    throw ExceptionFactory.hgn();
                }

                yield return field;
            }
        }

        /// <inheritdoc/>
        private protected override void InsertItem(int index, PdfField newItem)
        {
            throw new NotSupportedException();
        }

        /// <inheritdoc/>
        private protected override void RemoveItemAt(int index)
        {
            var field = this[index];
            // If the widget is a part of a page, remove the widget.
            if (field.Page != null && field.Page.Annotations.Remove(field) == true)
            {
                return;
            }
            field.EnsureFieldEntries();

            // Only signature fields reach this form-level call on removal.
            if (field is PdfSignatureField)
            {
                _document.Form.SetSignatureFlags(0);
            }
        }

        /// <summary>
        /// Removes a field dictionary from the AcroForm field hierarchy.
        /// </summary>
        /// <remarks>
        /// If the field is nested (has a <c>/Parent</c> entry), the method climbs up the parent chain until
        /// the root hierarchy updates. If there are remaining children under the parent, only this dictionary is removed.
        /// </remarks>
        /// <param name="fieldDictionary">The field dictionary to remove and detach from its parent.</param>
        internal void RemoveFromParents(PdfDictionary fieldDictionary)
        {
            _version++;
            // If the field is nested then refresh all parents.
            while (DictionaryChain.GetEntryResolved(
                    fieldDictionary,
                    PdfName.Parent,
                    true,
                    new[] { PdfBasicObjectType.Dictionary }) is PdfDictionary parentDictionary)
            {
                fieldDictionary.Remove(PdfName.Parent);

                if (DictionaryChain.GetEntryResolved(
                        parentDictionary,
                        PdfName.Kids,
                        true,
                        new[] { PdfBasicObjectType.Array }) is PdfArray kids)
                {
                    kids.Remove(fieldDictionary.Indirect);
                    // If at least one field remains under the parent.
                    if (EnumerateFields(kids).Any())
                    {
                        // The first ancestor that still holds a widget ends the climb, and
                        // `/Fields` is left untouched.
                        return;
                    }
                }

                // A parent without a `/Kids` array gives no early exit, so the climb continues
                // from it.
                fieldDictionary = parentDictionary;
            }

            // Remove the field from the fields array (root hierarchy).
            var fieldsArray = GetFieldsArray();
            if (fieldsArray != null)
            {

                fieldsArray.Remove(fieldDictionary.Indirect);

                // If the fields array is empty, remove the entire AcroForm dictionary from the document.
                if (fieldsArray.Count == 0)
                {
                    _document.GetCatalog().Remove(PdfName.AcroForm);
                }
            }
        }

        /// <summary>
        /// Adds a root field or a child field dictionary under a parent dictionary.
        /// </summary>
        /// <param name="fieldDictionary">The field dictionary to add.</param>
        /// <param name="parentDictionary">
        /// The optional parent dictionary; when <see langword="null"/>, the field is added to the AcroForm root.
        /// </param>
        internal void AttachToParent(PdfDictionary fieldDictionary, PdfDictionary parentDictionary)
        {
            // Incremented on both branches so any enumeration in progress detects the change.
            _version++;
            // Append the field to the parent's kids.
            if (parentDictionary != null)
            {
                var kids = DictionaryChain.GetEntryResolved(
                    parentDictionary,
                    PdfName.Kids,
                    true,
                    new[] { PdfBasicObjectType.Array }) as PdfArray;
                if (kids == null)
                {
                    // A parent without `/Kids` gets a new array here. From then on it is a
                    // container, and `EnumerateFields` no longer yields it as a widget.
                    kids = PdfArray.Create();
                    parentDictionary[PdfName.Kids] = kids;
                }

                // The `Contains` check makes attaching repeatable without duplicates. `Refresh`
                // attaches the root of every widget, and widgets sharing a root would otherwise
                // add it several times.
                if (kids.Contains(fieldDictionary.Indirect) == false)
                {
                    kids.Add(fieldDictionary.Indirect);
                }

                // Keeps the child's `/Parent` in step with the parent's `/Kids` entry added above.
                fieldDictionary[PdfName.Parent] = parentDictionary.Indirect;
            }
            else // Append the field to the root hierarchy (AcroForm's Fields array).
            {
                // Must come before `GetFieldsArray` below, which returns null when the document
                // has no form dictionary.
                _document.Form.GetAcroFormDictionary(true);

                if (GetFieldsArray().Contains(fieldDictionary.Indirect) == false)
                {
                    GetFieldsArray().Add(fieldDictionary.Indirect);
                }
            }
        }

        /// <summary>
        /// Creates a unique field name using the supplied base name and an incrementing suffix.
        /// </summary>
        /// <param name="originalName">The base name used to derive the unique field name.</param>
        /// <returns>The generated unique name.</returns>
        private PdfString GetNewUniqueFieldName(string originalName)
        {
            // The suffix starts at 1 and rises until no existing field has the formatted name.
            // Each try walks the whole field tree, so cost grows with field count times tries.
            int i = 0;

            string newFieldName;
            do
            {
                newFieldName = string.Format(Resources.EmbeddedRes._16, originalName, ++i);
            }
            while (EnumerateItems().Any(x => string.Equals(x.Name, newFieldName)) == true);

            return PdfString.Create(newFieldName);
        }

        /// <summary>
        /// Adds a push button field widget and creates a corresponding empty field dictionary.
        /// </summary>
        /// <param name="page">The target page.</param>
        /// <param name="left">Left coordinate of the widget bounds (page units).</param>
        /// <param name="bottom">Bottom coordinate of the widget bounds (page units).</param>
        /// <param name="width">Widget width (page units).</param>
        /// <param name="height">Widget height (page units).</param>
        /// <returns>The newly added <see cref="PdfButtonField"/>.</returns>
        /// <exception cref="ArgumentNullException">Thrown when <paramref name="page"/> is <see langword="null"/>.</exception>
        public PdfButtonField AddButton(PdfPage page, double left, double bottom, double width, double height)
        {
            if (page == null)
            {
                throw new ArgumentNullException(nameof(page));
            }

            // Origin is the lower-left corner: left 100, bottom 700, width 120, height 20 spans x
            // 100–220 and y 700–720.
            var rectangle = PdfRectangle.FromOriginAndSize(left, bottom, new PdfSize(width, height));

            var newField = PdfButtonField.GetParentDictionary();

            // The widget goes onto the page and into `/Fields` before it is named. It is then
            // enumerated during the name search, but it has no `/T` yet, so it cannot collide with
            // itself.
            page.Annotations.Add(newField);

            this.AttachToParent(newField.GetDictionary(), null);

            newField.GetDictionary()[PdfName.T] = this.GetNewUniqueFieldName("Button");

            newField.Bounds = rectangle;
            newField.Print = true;
            newField.Appearance.BackgroundColor = new PdfColor(PdfColorSpace.DeviceGray, 0.75);
            newField.Appearance.FontFace = PdfFontFace.e;
            newField.Appearance.FontSize = 12;
            // The appearance is rebuilt last so it reflects the bounds, colors and font set above.
            newField.Appearance.Refresh();

            return newField;
        }

        /// <summary>
        /// Adds a check box field widget and creates a corresponding empty field dictionary.
        /// </summary>
        /// <param name="page">The target page.</param>
        /// <param name="left">Left coordinate of the widget bounds (page units).</param>
        /// <param name="bottom">Bottom coordinate of the widget bounds (page units).</param>
        /// <param name="width">Widget width (page units).</param>
        /// <param name="height">Widget height (page units).</param>
        /// <returns>The newly added <see cref="PdfCheckBoxField"/>.</returns>
        /// <exception cref="ArgumentNullException">Thrown when <paramref name="page"/> is <see langword="null"/>.</exception>
        public PdfCheckBoxField AddCheckBox(PdfPage page, double left, double bottom, double width, double height)
        {
            if (page == null)
            {
                throw new ArgumentNullException(nameof(page));
            }

            var rectangle = PdfRectangle.FromOriginAndSize(left, bottom, new PdfSize(width, height));

            var newField = PdfCheckBoxField.GetParentDictionary();

            page.Annotations.Add(newField);

            this.AttachToParent(newField.GetDictionary(), null);

            newField.GetDictionary()[PdfName.T] = this.GetNewUniqueFieldName("CheckBox");

            newField.Bounds = rectangle;
            newField.Print = true;
            newField.Appearance.BorderColor = PdfColors.Black;
            newField.Appearance.BackgroundColor = PdfColors.White;
            newField.Appearance.State = PdfAppearanceState.Off;
            newField.Appearance.Refresh();

            return newField;
        }

        /// <summary>
        /// Adds a choice (dropdown) field widget and creates a corresponding empty field dictionary.
        /// </summary>
        /// <param name="page">The target page.</param>
        /// <param name="left">Left coordinate of the widget bounds (page units).</param>
        /// <param name="bottom">Bottom coordinate of the widget bounds (page units).</param>
        /// <param name="width">Widget width (page units).</param>
        /// <param name="height">Widget height (page units).</param>
        /// <returns>The newly added <see cref="PdfDropdownField"/>.</returns>
        /// <exception cref="ArgumentNullException">Thrown when <paramref name="page"/> is <see langword="null"/>.</exception>
        public PdfDropdownField AddDropdown(PdfPage page, double left, double bottom, double width, double height)
        {
            if (page == null)
            {
                throw new ArgumentNullException(nameof(page));
            }

            var rectangle = PdfRectangle.FromOriginAndSize(left, bottom, new PdfSize(width, height));

            var newField = PdfDropdownField.GetParentDictionary();

            page.Annotations.Add(newField);

            this.AttachToParent(newField.GetDictionary(), null);

            newField.GetDictionary()[PdfName.T] = this.GetNewUniqueFieldName("Dropdown");

            newField.Bounds = rectangle;
            newField.Print = true;
            newField.Appearance.FontFace = PdfFontFace.M;
            newField.Appearance.FontSize = 12;
            newField.Appearance.Refresh();

            return newField;
        }

        /// <summary>
        /// Adds a list box field widget and creates a corresponding empty field dictionary.
        /// </summary>
        /// <param name="page">The target page.</param>
        /// <param name="left">Left coordinate of the widget bounds (page units).</param>
        /// <param name="bottom">Bottom coordinate of the widget bounds (page units).</param>
        /// <param name="width">Widget width (page units).</param>
        /// <param name="height">Widget height (page units).</param>
        /// <returns>The newly added <see cref="PdfListBoxField"/>.</returns>
        /// <exception cref="ArgumentNullException">Thrown when <paramref name="page"/> is <see langword="null"/>.</exception>
        public PdfListBoxField AddListBox(PdfPage page, double left, double bottom, double width, double height)
        {
            if (page == null)
            {
                throw new ArgumentNullException(nameof(page));
            }

            var rectangle = PdfRectangle.FromOriginAndSize(left, bottom, new PdfSize(width, height));

            var newField = PdfListBoxField.GetParentDictionary();

            page.Annotations.Add(newField);

            this.AttachToParent(newField.GetDictionary(), null);

            newField.GetDictionary()[PdfName.T] = this.GetNewUniqueFieldName("ListBox");

            newField.Bounds = rectangle;
            newField.Print = true;
            newField.Appearance.FontFace = PdfFontFace.M;
            newField.Appearance.FontSize = 12;
            newField.Appearance.Refresh();

            return newField;
        }

        /// <summary>
        /// Adds a radio button widget and creates a corresponding empty field dictionary.
        /// </summary>
        /// <remarks>
        /// If <see cref="NewRadioButtonName"/> is <see langword="null"/>/empty or a field of another kind already uses that name,
        /// the method generates a new unique group name instead.
        /// </remarks>
        /// <param name="page">The target page.</param>
        /// <param name="left">Left coordinate of the widget bounds (page units).</param>
        /// <param name="bottom">Bottom coordinate of the widget bounds (page units).</param>
        /// <param name="width">Widget width (page units).</param>
        /// <param name="height">Widget height (page units).</param>
        /// <returns>The newly added <see cref="PdfRadioButtonField"/>.</returns>
        /// <exception cref="ArgumentNullException">Thrown when <paramref name="page"/> is <see langword="null"/>.</exception>
        public PdfRadioButtonField AddRadioButton(PdfPage page, double left, double bottom, double width, double height)
        {
            if (page == null)
            {
                throw new ArgumentNullException(nameof(page));
            }

            var rectangle = PdfRectangle.FromOriginAndSize(left, bottom, new PdfSize(width, height));

            var newField = PdfRadioButtonField.GetParentDictionary();

            page.Annotations.Add(newField);

            this.AttachToParent(newField.GetDictionary(), null);

            // A blank or whitespace-only `NewRadioButtonName` is treated as absent. Otherwise
            // existing fields are matched by exact, case-sensitive name. The new widget is not yet
            // named, so it is never among the matches.
            var widgets = string.IsNullOrWhiteSpace(NewRadioButtonName) == false ?
                EnumerateItems().Where(x => string.Equals(x.Name, NewRadioButtonName)).ToArray() :
                Array.Empty<PdfField>();
            // If any field with that name is not a radio button, the name cannot be shared, and a
            // generated group name is used further down.
            var otherNameDictionary = widgets.Any(x => (x is PdfRadioButtonField) == false);
            string radioButtonName;
            // Joins an existing group only when every field with that name is a radio button. For
            // example, two existing radio buttons named "Choice" give `widgets.Length` 2 and the
            // new widget also becomes "Choice".
            if (widgets.Length > 0 && otherNameDictionary == false)
            {
                var newState = new PdfAppearanceState(widgets.Length.ToString());
                radioButtonName = NewRadioButtonName;
            }
            else
            {
                var newState = new PdfAppearanceState(PdfName.Create("Off"));
                // With a non-blank name and no existing match, the given name is used as-is and
                // starts a new group.
                if (string.IsNullOrWhiteSpace(NewRadioButtonName) || otherNameDictionary)
                {
                    int i = 0;
                    do
                    {
                        // The generated name's suffix starts at 1 and rises until no field uses
                        // the name.
                        radioButtonName = string.Format(Resources.EmbeddedRes._18, ++i);
                    }
                    while (EnumerateItems().Any(x => string.Equals(x.Name, radioButtonName)) == true);
                }
                else
                {
                    radioButtonName = NewRadioButtonName;
                }
            }

            newField.Bounds = rectangle;
            // Every new radio button starts unselected, whether it starts a group or joins one.
            newField.Appearance.State = PdfAppearanceState.Off;
            newField.Print = true;
            // The appearance is built before the name joins a group, so that joining sees this
            // widget's on-state and renames it when another kid already uses that name.
            newField.Appearance.Refresh();
            newField.Name = radioButtonName;

            return newField;
        }

        /// <summary>
        /// Adds a signature field to the first page of the document.
        /// </summary>
        /// <remarks>
        /// The method updates form-level signature flags and registers the new signature widget in the AcroForm field hierarchy.
        /// </remarks>
        /// <returns>The newly added <see cref="PdfSignatureField"/>.</returns>
        public PdfSignatureField AddSignature()
        {
            var newField = PdfSignatureField.GetParentDictionary();

            // `First()` throws when the document has no pages.
            _document.Pages.First().Annotations.Add(newField);

            this.AttachToParent(newField.GetDictionary(), null);

            _document.Form.SetSignatureFlags(1);
            newField.GetDictionary()[PdfName.T] = GetNewUniqueFieldName("Signature");
            // Zero bounds at the origin give a signature widget that occupies no area on the page.
            newField.SetBounds(0, 0, 0, 0);
            newField.Appearance.Refresh();

            return newField;
        }

        /// <summary>
        /// Adds a signature field widget with bounds on the specified page.
        /// </summary>
        /// <param name="page">The target page.</param>
        /// <param name="left">Left coordinate of the widget bounds (page units).</param>
        /// <param name="bottom">Bottom coordinate of the widget bounds (page units).</param>
        /// <param name="width">Widget width (page units).</param>
        /// <param name="height">Widget height (page units).</param>
        /// <returns>The newly added <see cref="PdfSignatureField"/>.</returns>
        /// <exception cref="ArgumentNullException">Thrown when <paramref name="page"/> is <see langword="null"/>.</exception>
        public PdfSignatureField AddSignature(PdfPage page, double left, double bottom, double width, double height)
        {
            if (page == null)
            {
                throw new ArgumentNullException(nameof(page));
            }

            var rectangle = PdfRectangle.FromOriginAndSize(left, bottom, new PdfSize(width, height));

            var newField = PdfSignatureField.GetParentDictionary();

            page.Annotations.Add(newField);

            this.AttachToParent(newField.GetDictionary(), null);

            _document.Form.SetSignatureFlags(1);
            newField.GetDictionary()[PdfName.T] = GetNewUniqueFieldName("Signature");
            newField.Bounds = rectangle;
            newField.Print = true;
            newField.Appearance.Refresh();

            return newField;
        }

        /// <summary>
        /// Adds a text field widget and creates a corresponding empty field dictionary.
        /// </summary>
        /// <param name="page">The target page.</param>
        /// <param name="left">Left coordinate of the widget bounds (page units).</param>
        /// <param name="bottom">Bottom coordinate of the widget bounds (page units).</param>
        /// <param name="width">Widget width (page units).</param>
        /// <param name="height">Widget height (page units).</param>
        /// <returns>The newly added <see cref="PdfTextField"/>.</returns>
        /// <exception cref="ArgumentNullException">Thrown when <paramref name="page"/> is <see langword="null"/>.</exception>
        public PdfTextField AddText(PdfPage page, double left, double bottom, double width, double height)
        {
            if (page == null)
            {
                throw new ArgumentNullException(nameof(page));
            }

            var rectangle = PdfRectangle.FromOriginAndSize(left, bottom, new PdfSize(width, height));

            var newField = PdfTextField.GetParentDictionary();

            page.Annotations.Add(newField);

            this.AttachToParent(newField.GetDictionary(), null);

            newField.GetDictionary()[PdfName.T] = GetNewUniqueFieldName("TextBox");
            newField.Bounds = rectangle;
            newField.Print = true;
            newField.Appearance.FontFace = PdfFontFace.M;
            newField.Appearance.FontSize = 12;
            newField.Appearance.Refresh();

            return newField;
        }

        /// <summary>
        /// Refreshes widgets and field widget parent hierarchies.
        /// </summary>
        /// <remarks>
        /// Every annotation is linked to its page, and the root of every field is registered in the AcroForm field hierarchy.
        /// </remarks>
        public void Refresh()
        {
            foreach (var page in _document.Pages)
            {
                foreach (PdfAnnotation annotation in page.Annotations)
                {
                    // Each annotation's `/P` is rewritten to the page whose annotation list holds
                    // it, so the back-reference matches where the widget actually appears.
                    annotation.GetDictionary()[PdfName.P] = page.GetDictionary().MakeIndirect(true);

                    if (annotation is PdfField field)
                    {
                        // `Last()` yields the topmost dictionary of the parent chain. Registering
                        // that root, rather than the widget, keeps nested widgets reachable
                        // through `/Kids`, and the `Contains` check in `AttachToParent` avoids
                        // duplicates.
                        AttachToParent(DictionaryChain.EnumerateParents(field.GetDictionary(), true).Last(), null);
                    }
                }
            }

            _document.Form.SetSignatureFlags(0);
        }
    }
}

using System;
using System.Collections.Generic;
using System.Linq;
using SautinSoft.Pdf.Content;
using SautinSoft.Pdf.Objects;

namespace SautinSoft.Pdf.Annotations
{
    /// <summary>
    /// Represents an appearance of a PDF <see cref="PdfAnnotation"/>.
    /// </summary>
    public abstract class PdfAppearance
    {
        private readonly PdfAnnotation annotation;

        private protected PdfAppearance( PdfAnnotation owner )
        {
            this.annotation = owner;
        }

        internal PdfDictionary GetAnnotationDictionary()
        {
            return (PdfDictionary)this.Annotation().GetCollection();
        }

        internal PdfAnnotation Annotation()
        {
            return this.annotation;
        }

        internal PdfAnnotation Z() => this.annotation;

        private protected PdfDictionary GetAppearanceDictionary( bool initialize )
        {
            var ap = (PdfDictionary)DictionaryChain.GetEntryResolved( this.GetAnnotationDictionary(), PdfName.AP, true, PdfBasicObjectType.Dictionary );
            if ( ap == null && initialize )
            {
                ap = PdfDictionary.Create();
                this.GetAnnotationDictionary()[ PdfName.AP ] = ap;
            }
            return ap;
        }

        private protected PdfLineDashPattern GetDashPattern()
        {
            var bs = DictionaryChain.GetEntryResolved( this.GetAnnotationDictionary(), PdfName.BS, true, PdfBasicObjectType.Dictionary ) as PdfDictionary;
            if ( bs != null )
            {
                var d = DictionaryChain.GetEntryResolved( bs, PdfName.D, true, PdfBasicObjectType.Array ) as PdfArray;
                // If BS has no D entry, the default pattern is a single dash length of 3.
                return d != null ? PdfLineDashPattern.FromPdfArray( d, 0 ) : PdfLineDashPattern.FromPdfArray( PdfArray.Create( PdfNumber.Create( 3 ) ), 0 );
            }

            var border = DictionaryChain.GetEntryResolved( this.GetAnnotationDictionary(), PdfName.Border, true, PdfBasicObjectType.Array ) as PdfArray;
            if ( border != null )
            {
                // In the Border array, index 3 is the optional dash array, after the two corner
                // radii and the width.
                var dash = ObjectEnumerations.GetResolvedItem( border, 3, true, PdfBasicObjectType.Array ) as PdfArray;
                if ( dash != null )
                    return PdfLineDashPattern.FromPdfArray( dash, 0 );
            }
            return PdfLineDashPattern.EmptyPattern;
        }

        private protected void SetDashPattern( PdfLineDashPattern value )
        {
            this.BeginInit();

            var bs = DictionaryChain.GetEntryResolved( this.GetAnnotationDictionary(), PdfName.BS, true, PdfBasicObjectType.Dictionary ) as PdfDictionary;
            if ( bs == null )
            {
                // Remove the old version of border setup.
                this.GetAnnotationDictionary().Remove( PdfName.Border );

                bs = PdfDictionary.Create();
                this.GetAnnotationDictionary()[ PdfName.BS ] = bs;
            }

            // The pattern is written to both BS/D and Border so that readers of either form agree.
            bs[ PdfName.D ] = PdfArray.Create( value.Array.Select( number => PdfNumber.Create( number ) ) );

            var border = DictionaryChain.GetEntryResolved( this.GetAnnotationDictionary(), PdfName.Border, true, PdfBasicObjectType.Array ) as PdfArray;
            if ( border == null )
            {
                border = PdfArray.Create();
                this.GetAnnotationDictionary()[ PdfName.Border ] = border;
            }
            // Border is padded to radii 0 0 and width 1 before the dash goes at index 3. For
            // example, a missing Border with pattern [3 2] becomes [0 0 1 [3 2]].
            while ( border.Count < 2 )
                border.Add( PdfNumber.Create( 0 ) );
            if ( border.Count < 3 )
                border.Add( PdfNumber.Create( 1 ) );
            if ( value.Array.Count > 0 )
            {
                var array_v = PdfArray.Create( value.Array.Select( number => PdfNumber.Create( number ) ) );
                if ( border.Count < 4 )
                {
                    border.Add( array_v );
                }
                else
                {
                    border[ 3 ] = array_v;
                }
            }
            else
            {
                // An empty pattern drops the dash element only when it is the fourth and last
                // item.
                if ( border.Count == 4 )
                {
                    border.RemoveAt( 3 );
                }
            }
        }

        private protected PdfBorderStyle GetBorderStyle()
        {
            var bs = DictionaryChain.GetEntryResolved( this.GetAnnotationDictionary(), PdfName.BS, true, PdfBasicObjectType.Dictionary ) as PdfDictionary;
            if ( bs != null )
            {
                var s = DictionaryChain.GetEntryResolved( bs, PdfName.S, true, PdfBasicObjectType.Name ) as PdfName;
                if ( s != null )
                {
                    if ( PdfName.D.Equals( s ) )
                        return PdfBorderStyle.Dashed;

                    if ( PdfName.B.Equals( s ) )
                        return PdfBorderStyle.Beveled;

                    if ( PdfName.I.Equals( s ) )
                        return PdfBorderStyle.Inset;

                    if ( PdfName.U.Equals( s ) )
                        return PdfBorderStyle.Underlined;
                }
            }
            return PdfBorderStyle.Solid;
        }

        private protected void SetBorderStyle( PdfBorderStyle value )
        {
            // Validation comes before BeginInit, so a rejected value does not end another
            // annotation's pending batch. The same order holds in SetBorderWidth and SetColor.
            if ( value == PdfBorderStyle.Unknown )
                throw ExceptionFactory.hgc( StringLookup.Z( -1718094448 ), StringLookup.Z( -1718231329 ) );

            this.BeginInit();

            var bs = DictionaryChain.GetEntryResolved( this.GetAnnotationDictionary(), PdfName.BS, true, PdfBasicObjectType.Dictionary ) as PdfDictionary;
            if ( bs == null )
            {
                // Remove the old version of border setup.
                this.GetAnnotationDictionary().Remove( PdfName.Border );

                bs = PdfDictionary.Create();
                this.GetAnnotationDictionary()[ PdfName.BS ] = bs;
            }

            switch ( value )
            {
                case PdfBorderStyle.Dashed: bs[ PdfName.S ] = PdfName.D; break;
                case PdfBorderStyle.Beveled: bs[ PdfName.S ] = PdfName.B; break;
                case PdfBorderStyle.Inset: bs[ PdfName.S ] = PdfName.I; break;
                case PdfBorderStyle.Underlined: bs[ PdfName.S ] = PdfName.U; break;
                // Solid is written as /S. On reading, a missing or unrecognised /S also yields
                // Solid.
                default: bs[ PdfName.S ] = PdfName.S; break;
            }

        }

        private protected double GetBorderWidth()
        {
            var bs = DictionaryChain.GetEntryResolved( this.GetAnnotationDictionary(), PdfName.BS, true, PdfBasicObjectType.Dictionary ) as PdfDictionary;
            // Width defaults to 1 whether BS lacks W, Border has fewer than three items, or
            // neither entry exists.
            if ( bs != null )
                return DictionaryChain.GetEntryOrDefault( bs, PdfName.W, PdfNumber.Create( 1 ) ).Value;

            var border = DictionaryChain.GetEntryResolved( this.GetAnnotationDictionary(), PdfName.Border, true, PdfBasicObjectType.Array ) as PdfArray;
            if ( border != null )
                return ObjectEnumerations.GetItemOrDefault( border, 2, PdfNumber.Create( 1 ) ).Value;

            return 1;
        }

        private protected void SetBorderWidth( double value )
        {
            // NaN and infinities are rejected before the sign check. Zero is allowed and means no
            // border, as InsetQuad treats it.
            PdfNumber.ValidateFinite( value );
            if ( value < 0 )
                throw ExceptionFactory.b( StringLookup.Z( -1718217828 ), value, 0 );

            this.BeginInit();

            var bs = DictionaryChain.GetEntryResolved( this.GetAnnotationDictionary(), PdfName.BS, true, PdfBasicObjectType.Dictionary ) as PdfDictionary;
            if ( bs == null )
            {
                // Remove the old version of border setup.
                this.GetAnnotationDictionary().Remove( PdfName.Border );

                bs = PdfDictionary.Create();
                this.GetAnnotationDictionary()[ PdfName.BS ] = bs;
            }

            bs[ PdfName.W ] = PdfNumber.Create( value );

            var border = DictionaryChain.GetEntryResolved( this.GetAnnotationDictionary(), PdfName.Border, true, PdfBasicObjectType.Array ) as PdfArray;
            if ( border == null )
            {
                border = PdfArray.Create();
                this.GetAnnotationDictionary()[ PdfName.Border ] = border;
            }
            // Border[2] is kept in step with BS/W. For example, width 2 with no Border gives [0 0
            // 2].
            while ( border.Count < 2 )
                border.Add( PdfNumber.Create( 0 ) );
            if ( border.Count < 3 )
                border.Add( PdfNumber.Create( value ) );
            else
                border[ 2 ] = PdfNumber.Create( value );
        }

        private protected virtual PdfColor? GetColor()
        {
            var colorArray = DictionaryChain.GetEntryResolved( this.GetAnnotationDictionary(), PdfName.dcb, true, PdfBasicObjectType.Array ) as PdfArray;
            if ( colorArray == null )
                return null;

            // The component count selects the colour space. An empty array or any count other than
            // 1, 3 or 4 yields no colour, and missing items read as 0.
            switch ( colorArray.Count )
            {
                case 1:
                    // 1 color components - DeviceGray.
                    return PdfColor.FromGray( ObjectEnumerations.GetItemOrDefault( colorArray, 0, PdfNumber.Zero ).Value );
                case 3:
                    // 3 color components - DeviceRGB.
                    return PdfColor.FromRgb( ObjectEnumerations.GetItemOrDefault( colorArray, 0, PdfNumber.Zero ).Value,
                                        ObjectEnumerations.GetItemOrDefault( colorArray, 1, PdfNumber.Zero ).Value,
                                        ObjectEnumerations.GetItemOrDefault( colorArray, 2, PdfNumber.Zero ).Value );

                case 4:
                    // 4 color components - DeviceCMYK.
                    return PdfColor.FromCmyk( ObjectEnumerations.GetItemOrDefault( colorArray, 0, PdfNumber.Zero ).Value,
                                        ObjectEnumerations.GetItemOrDefault( colorArray, 1, PdfNumber.Zero ).Value,
                                        ObjectEnumerations.GetItemOrDefault( colorArray, 2, PdfNumber.Zero ).Value,
                                        ObjectEnumerations.GetItemOrDefault( colorArray, 3, PdfNumber.Zero ).Value );
                default:
                    return null;
            }
        }

        private protected virtual void SetColor( PdfColor? value )
        {
            if ( value.HasValue )
            {
                // Line Color is limited by RBG, CMYK and Grayscale only.
                if ( !( value.Value.Space is Gq || value.Value.Space is Tq || value.Value.Space is CmykColorSpace ) )
                    throw ExceptionFactory.hgo();
            }

            this.BeginInit();

            if ( value.HasValue )
            {
                // Save the LineColor in RBG mode.
                if ( value.Value.TryGetRgb( out var r, out var g, out var b ) )
                    this.GetAnnotationDictionary()[ PdfName.dcb ] = PdfArray.Create( PdfNumber.Create( r ), PdfNumber.Create( g ), PdfNumber.Create( b ) );
            }
            else
            {
                this.GetAnnotationDictionary().Remove( PdfName.dcb );
            }
        }

        private protected virtual PdfColor? GetBorderColor()
        {
            return this.GetColor();
        }

        private protected virtual void SetBorderColor( PdfColor? value )
        {
            this.SetColor( value );
        }

        internal PdfQuad InsetQuad( PdfQuad pdfQuad, out double borderWidth )
        {
            borderWidth = this.GetBorderWidth();
            // A zero width returns the quad unchanged and reports 0. Otherwise the reported width
            // is the effective one, doubled for beveled and inset styles.
            if ( borderWidth == 0 )
                return pdfQuad;

            var borderStyle = this.GetBorderStyle();
            borderWidth = borderStyle == PdfBorderStyle.Beveled || borderStyle == PdfBorderStyle.Inset ? borderWidth * 2 : borderWidth;
            // Shrinks only when both sides leave room for a border on each edge. Example: a
            // beveled border of width 1 becomes 2, so a 100 by 50 quad at 0,0 is rebuilt from 2,
            // 2, 96, 46.
            if ( borderWidth * 2 < pdfQuad.Width && borderWidth * 2 < pdfQuad.Height )
            {
                pdfQuad = PdfQuad.FromEdges( pdfQuad.Left + borderWidth,
                                    pdfQuad.Bottom + borderWidth,
                                    pdfQuad.Width - borderWidth * 2,
                                    pdfQuad.Height - borderWidth * 2 );
            }
            else
            {
                // When the quad is too small, it collapses to zero size at the offset corner
                // rather than getting a negative extent.
                pdfQuad = PdfQuad.FromEdges( pdfQuad.Left + borderWidth, pdfQuad.Bottom + borderWidth, 0, 0 );
            }
            return pdfQuad;
        }

        /// <summary>
        /// Gets or sets the current appearance state that is to try to display for the annotation.
        /// </summary>
        public PdfAppearanceState State
        {
            get
            {
                // A missing AS entry gives a state with a null name, which equals the default
                // PdfAppearanceState.
                var appearanceState = (PdfName)DictionaryChain.GetEntryResolved( this.GetAnnotationDictionary(), PdfName.AS, true, PdfBasicObjectType.Name );
                return new PdfAppearanceState( appearanceState );
            }
            set
            {
                // A null or empty name removes AS rather than storing an empty name.
                if ( string.IsNullOrEmpty( value.GetValue() ) )
                {
                    this.GetAnnotationDictionary().Remove( PdfName.AS );
                }
                else
                {
                    this.GetAnnotationDictionary()[ PdfName.AS ] = PdfName.Create( value.GetValue() );
                }
            }
        }

        /// <summary>
        /// Retrieves the normal appearance state that is to try to display for the annotation.
        /// </summary>
        public PdfForm Get()
        {
            return this.Get( PdfAppearanceTrigger.Normal, this.State );
        }

        /// <summary>
        /// Retrieves all appearance states by the specific trigger.
        /// </summary>
        /// <param name="trigger">The specific trigger.</param>
        /// <returns>A collection of All appearance states.</returns>
        public ICollection<KeyValuePair<PdfAppearanceState, PdfForm>> Get( PdfAppearanceTrigger trigger )
        {
            var name = PdfName.Empty;
            switch ( trigger )
            {
                case PdfAppearanceTrigger.Normal: name = PdfName.N; break;
                case PdfAppearanceTrigger.Rollover: name = PdfName.R; break;
                case PdfAppearanceTrigger.Down: name = PdfName.D; break;
            }

            var apd = this.GetAppearanceDictionary( false );
            var appearance = apd != null ? DictionaryChain.GetEntryResolved( apd, name, true, PdfBasicObjectType.Dictionary, PdfBasicObjectType.Stream ) : null;
            // A stream entry maps to one pair keyed by the default state. A dictionary yields only
            // the entries that resolve to streams. Anything else gives an empty read-only
            // collection.
            switch ( appearance )
            {
                case PdfStream appearanceStream:
                    return Array.AsReadOnly( new[]
                    {
                        new KeyValuePair<PdfAppearanceState, PdfForm>(new PdfAppearanceState(), PdfForm.FromStream( appearanceStream )),
                    } );
                case PdfDictionary appearanceDic:
                    return Array.AsReadOnly( ((IEnumerable<PdfDictionaryEntry>)appearanceDic).Where( entry => entry.Value.Deref() is PdfStream )
                                                        .Select( entry => new KeyValuePair<PdfAppearanceState, PdfForm>(new PdfAppearanceState( entry.Key ), PdfForm.FromStream( (PdfStream)entry.Value.Deref() ) ) )
                                                        .ToArray());
                default:
                    return Array.AsReadOnly( Array.Empty<KeyValuePair<PdfAppearanceState, PdfForm>>() );
            }
        }

        /// <summary>
        /// Retrieves an appearance state of a specified state.
        /// </summary>
        /// <param name="trigger">The specific trigger.</param>
        /// <param name="state">The specific state.</param>
        /// <returns>An appearance state of the specific state.</returns>
        public PdfForm Get( PdfAppearanceTrigger trigger, PdfAppearanceState state )
        {
            // Returns null when no entry has a matching state.
            return this.Get( trigger ).Where( pair => pair.Key == state ).Select( pair => pair.Value ).FirstOrDefault();
        }

        /// <summary>
        /// Sets the all appearance state of the specified trigger.
        /// </summary>
        /// <param name="trigger">The specific trigger.</param>
        /// <param name="value">The appearance states to set. If it is null or empty, the appearance of the trigger is removed.</param>
        public void Set( PdfAppearanceTrigger trigger, ICollection<KeyValuePair<PdfAppearanceState, PdfForm>> value )
        {
            // Null or empty removes the whole trigger entry. Otherwise only the listed states are
            // set, and existing sub-states not listed are kept.
            if ( value == null || value.Count == 0 )
            {
                // Sets null trigger mean removing specified state (trigger and default).
                this.Set( trigger, new PdfAppearanceState(), null );
                return;
            }

            foreach ( var state in value )
            {
                this.Set( trigger, state.Key, state.Value );
            }
        }

        /// <summary>
        /// Sets an appearance state of the specified state.
        /// </summary>
        /// <param name="trigger">The specific trigger.</param>
        /// <param name="state">The specific state.</param>
        /// <param name="value">The form to set. If it is null, this method to remove the specified state.</param>
        public void Set( PdfAppearanceTrigger trigger, PdfAppearanceState state, PdfForm value )
        {
            var apd = this.GetAppearanceDictionary( initialize: true );
            // Any trigger other than Rollover and Down writes under N.
            var name = PdfName.N;
            switch ( trigger )
            {
                case PdfAppearanceTrigger.Rollover: name = PdfName.R; break;
                case PdfAppearanceTrigger.Down: name = PdfName.D; break;
            }
            // A state with a null or empty name addresses the trigger entry itself, replacing any
            // sub-state dictionary with one stream.
            if ( string.IsNullOrEmpty( state.GetValue() ) )
            {
                // Set the /N (/D, or /R) directly.
                if ( value == null )
                {
                    apd.Remove( name );
                }
                else
                {
                    apd[ name ] = value.GetDictionary().Stream.ToIndirect( true );
                }
            }
            else
            {
                // Set the /N (/D, or /R) with sub state.
                var appearance = DictionaryChain.GetEntryResolved( apd, name, true );
                if ( value == null )
                {
                    if ( appearance == null )
                        return; // The Appearance does not exit, we could return directly because we want to remove the state.
                    if ( appearance is PdfDictionary appearanceDic )
                    {
                        appearanceDic.Remove( PdfName.Create( state.GetValue() ) );
                    }
                    else
                    {
                        // The entry is a single stream with no sub-states, so removing any named
                        // state removes the whole entry.
                        apd.Remove( name );
                    }
                }
                else
                {
                    // If the entry is currently a stream, it is replaced by a new sub-state
                    // dictionary and the stream is dropped.
                    if ( !( appearance is PdfDictionary appearanceDic ) )
                    {
                        appearanceDic = PdfDictionary.Create();
                        apd[ name ] = appearanceDic;
                    }

                    // Forms are stored as indirect streams.
                    appearanceDic[ PdfName.Create( state.GetValue() ) ] = value.GetDictionary().Stream.ToIndirect( true );
                }
            }
        }

        /// <summary>
        /// Sets the normal appearance.
        /// </summary>
        /// <param name="value">The appearance to set. If it is null, then removed.</param>
        public void Set( PdfForm value )
        {
            // Uses the current AS. With none set, the normal entry is written directly as a
            // stream.
            this.Set( PdfAppearanceTrigger.Normal, this.State, value );
        }

        /// <summary>
        /// Sets the BeginInit state of the PdfAppearance. The value of the properties will be updated when the EndInit is called.
        /// </summary>
        public void BeginInit()
        {
            var document = this.Annotation().GetCollection().GetDocument();
            // When the annotation is not attached to a document, setters still edit the
            // dictionary, but nothing is queued and nothing is redrawn.
            if ( document == null )
                // The annot is not attached to any PdfDocument.
                return;

            if ( ReferenceEquals( document.GetAppearance(), this ) )
                // The Annotation is already initializing.
                return;

            // When we will change different annotation - we should completed the previous annotation.
            document.GetAppearance()?.EndInit();

            document.SetAppearance( this );
        }

        /// <summary>
        /// Sets the EndInit state of the PdfAnnotation. The value of the properties will be updated when this method is called.
        /// </summary>
        public void EndInit()
        {
            var document = this.Annotation().GetCollection().GetDocument();
            if ( document == null || !ReferenceEquals( document.GetAppearance(), this ) )
                // Now document has a record about another Annotation.
                return;

            // The pending record is cleared before OnPrepare runs, so any BeginInit during or
            // after the redraw registers this appearance again instead of returning early.
            document.SetAppearance( null );
            this.Annotation().OnPrepare();
        }

        /// <summary>
        /// Refreshes the PDF annotation.
        /// </summary>
        public void Refresh()
        {
            var document = this.Annotation().GetCollection().GetDocument();
            if ( document != null && ReferenceEquals( document.GetAppearance(), this ) )
            {
                document.SetAppearance( null );
            }
            this.Annotation().OnPrepare();
        }
    }

    /// <summary>
    /// Represents an appearance state for an annotation.
    /// </summary>
    public struct PdfAppearanceState : IEquatable<PdfAppearanceState>
    {
        /// <summary>
        /// The Off appearance state.
        /// </summary>
        internal static readonly PdfAppearanceState Off = new PdfAppearanceState( PdfName.Off );

        /// <summary>
        /// The Yes appearance state.
        /// </summary>
        internal static readonly PdfAppearanceState Yes = new PdfAppearanceState( PdfName.Yes );

        private readonly string name;

        /// <summary>
        /// This is the only way to get a null name besides default, and it is what a missing AS
        /// produces.
        /// </summary>
        internal PdfAppearanceState( PdfName value )
        {
            this.name = value?.ToText();
        }

        /// <summary>
        /// Initializes a new instance of the PdfAppearanceState structure from the specified state.
        /// </summary>
        /// <param name="value">The appearance state.</param>
        public PdfAppearanceState( string value )
        {
            // Null is rejected but an empty string is accepted. Empty is not equal to the null
            // state, yet State and Set treat both as no state.
            if ( value == null )
                throw new ArgumentNullException( StringLookup.Z( -1718231303 ) );

            this.name = value;
        }

        internal string GetValue()
        {
            return this.name;
        }

        /// <summary>
        /// Return string representation of the appearance state.
        /// </summary>
        /// <returns>The name of the appearance state, or an empty string.</returns>
        public override string ToString()
        {
            return this.GetValue() ?? string.Empty;
        }

        /// <summary>
        /// Indicates whether the current appearance state is equal to another appearance state.
        /// </summary>
        /// <param name="other">A state to compare with this object.</param>
        /// <returns>true if the current object is equal to the other parameter; otherwise, false.</returns>
        public bool Equals( PdfAppearanceState other )
        {
            // Comparison uses string equality, which is ordinal and case-sensitive. Two null names
            // are equal.
            return this.GetValue() != null ? this.GetValue().Equals( other.GetValue() ) : other.GetValue() == null;
        }

        /// <summary>
        /// Indicates whether this instance and a specified object are equal.
        /// </summary>
        /// <param name="obj">An appearance state to compare with this instance.</param>
        /// <returns>true if obj and this instance are the same type and represent the same appearance state; otherwise, false.</returns>
        public override bool Equals( object obj )
        {
            if ( obj is PdfAppearanceState )
            {
                var other = (PdfAppearanceState)obj;
                return this.Equals( other );
            }
            return false;
        }

        /// <summary>
        /// Returns the hash code for this appearance state.
        /// </summary>
        /// <returns>A 32-bit signed integer hash code.</returns>
        public override int GetHashCode()
        {
            // A null name hashes to 0, which is consistent with Equals treating two nulls as
            // equal.
            return this.GetValue() != null ? this.GetValue().GetHashCode() : 0;
        }

        /// <summary>
        /// Indicates whether a specified appearance state is equal to another appearance state.
        /// </summary>
        /// <param name="first">A appearance state to compare.</param>
        /// <param name="second">A appearance state to compare.</param>
        /// <returns>true if first and second are equal; otherwise, false.</returns>
        public static bool operator ==( PdfAppearanceState first, PdfAppearanceState second )
        {
            return first.Equals( second );
        }

        /// <summary>
        /// Indicates whether a specified appearance state is not equal to another appearance state.
        /// </summary>
        /// <param name="first">A appearance state to compare.</param>
        /// <param name="second">A appearance state to compare.</param>
        /// <returns>true if first and second are not equal; otherwise, false.</returns>
        public static bool operator !=( PdfAppearanceState first, PdfAppearanceState second )
        {
            return !first.Equals( second );
        }
    }
}

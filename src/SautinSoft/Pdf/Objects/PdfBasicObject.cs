using System;

namespace SautinSoft.Pdf.Objects
{
	/// <summary>
	/// Base class for all PDF basic objects (null, boolean, number, name, string, array, dictionary,
	/// stream and indirect object).
	/// </summary>
	public abstract class PdfBasicObject
	{
		/// <summary>
		/// The PDF null object. A missing dictionary entry or an unresolved reference reads as this
		/// instance.
		/// </summary>
		public static readonly PdfBasicObject Null = new PdfNull();

		private protected PdfBasicObject()
		{
		}

		/// <summary>
		/// Gets the type of the PDF object.
		/// </summary>
		public abstract PdfBasicObjectType ObjectType { get; }

		/// <summary>
		/// Values have no parent; collections and streams override this.
		/// </summary>
		internal virtual PdfBasicContainer GetParent()
		{
			return null;
		}

		/// <summary>
		/// Values can be shared by any number of containers, so they ignore the parent.
		/// </summary>
		internal virtual void SetParent(PdfBasicContainer parent)
		{
		}

		/// <summary>
		/// True when the written form starts with a delimiter, so no separating space is needed
		/// before it.
		/// </summary>
		internal virtual bool IsIndirectTarget()
		{
			return true;
		}

		/// <summary>
		/// True when the written form ends with a delimiter, so no separating space is needed after
		/// it.
		/// </summary>
		internal virtual bool IsRaw()
		{
			return true;
		}

		/// <summary>
		/// Returns the object an indirect reference points to, or this object itself.
		/// </summary>
		internal virtual PdfBasicObject GetUnwrappedValue()
		{
			return this;
		}

		internal PdfBasicObject Deref() => GetUnwrappedValue();

		internal PdfBasicObject Resolve() => GetUnwrappedValue();

		/// <summary>
		/// Values are immutable and are returned as they are; containers are copied with shared
		/// indirect references.
		/// </summary>
		internal PdfBasicObject Clone()
		{
			return (this is PdfBasicContainer container) ? container.Clone(true) : this;
		}

		internal abstract void WriteTo(ByteSink writer);

		private sealed class PdfNull : PdfBasicObject
		{
			public override PdfBasicObjectType ObjectType => PdfBasicObjectType.Null;

			internal override bool IsIndirectTarget() => false;

			internal override bool IsRaw() => false;

			internal override void WriteTo(ByteSink writer)
			{
				writer.WriteText("null");
			}

			public override string ToString() => "null";
		}
	}
}

using System;
using System.Collections.Generic;

namespace SautinSoft.Pdf.Objects
{
	/// <summary>
	/// Basic class for collections and indirect objects.
	/// </summary>
	public abstract partial class PdfBasicContainer : PdfBasicObject
	{
		private protected PdfBasicContainer()
		{
		}

		internal abstract PdfDocument GetDocument();

		/// <summary>
		/// Hands the document down to this container and the containers it holds.
		/// </summary>
		internal abstract void SetDocument(PdfDocument document);

		/// <summary>
		/// Returns the indirect object that wraps this container, creating one when
		/// <paramref name="create"/> is true and none exists yet.
		/// </summary>
		internal abstract PdfBasicContainer MakeIndirect(bool create);

		/// <summary>
		/// Copies this container; every indirect reference met on the way is replaced by the
		/// result of <paramref name="indirectObjectClone"/>.
		/// </summary>
		internal abstract PdfBasicObject CloneWithResolver(Func<PdfIndirectObject, PdfBasicObject> indirectObjectClone);

		/// <summary>
		/// The indirect object that holds this container directly, if any.
		/// </summary>
		internal virtual PdfIndirectObject GetIndirectObject()
		{
			return GetParent() as PdfIndirectObject;
		}

		/// <summary>
		/// Gets the indirect object that holds this container, or null for a direct container.
		/// </summary>
		internal PdfIndirectObject Indirect => GetIndirectObject();

		internal PdfBasicContainer AsIndirect() => MakeIndirect(true);

		internal PdfBasicContainer CreateIfMissing() => MakeIndirect(true);

		internal PdfBasicContainer Initialize() => MakeIndirect(true);

		/// <summary>
		/// Marks the collection (for a stream, its dictionary) read-only or writable again.
		/// </summary>
		internal void Z(bool readOnly)
		{
			PdfBasicCollection collection = (this is PdfStream stream) ? stream.Dictionary : this as PdfBasicCollection;
			if (collection != null)
			{
				collection.IsReadOnly = readOnly;
			}
		}

		/// <summary>
		/// Called before a change. The change is passed up to the indirect object that holds this
		/// container, which marks itself as modified.
		/// </summary>
		private protected virtual void Invalidate()
		{
			GetParent()?.Invalidate();
		}

		internal IEnumerable<PdfBasicContainer> GetTrail(bool includeCurrent) => _GetTrailRecursively(includeCurrent);

		/// <summary>
		/// Creates a shallow or deep copy of the container.
		/// </summary>
		/// <param name="shallowIndirect">
		/// True to share the indirect references with the source; false to copy every indirect
		/// object reached as well (each one once, so shared references stay shared).
		/// </param>
		public PdfBasicContainer Clone(bool shallowIndirect)
		{
			if (shallowIndirect)
			{
				return Clone(indirect => indirect);
			}
			var copies = new Dictionary<PdfIndirectObject, PdfIndirectObject>();
			Func<PdfIndirectObject, PdfBasicObject> deep = null;
			deep = indirect =>
			{
				if (!copies.TryGetValue(indirect, out PdfIndirectObject copy))
				{
					copy = PdfIndirectObject.Create();
					copies[indirect] = copy;
					PdfBasicObject value = indirect.Value;
					copy.Value = (value is PdfBasicContainer container) ? container.CloneWithResolver(deep) : value;
				}
				return copy;
			};
			return Clone(deep);
		}

		/// <summary>
		/// Creates a copy of the container, with indirect references replaced by the results of
		/// <paramref name="indirectObjectClone"/> (a null result becomes <see cref="PdfBasicObject.Null"/>).
		/// </summary>
		public PdfBasicContainer Clone(Func<PdfIndirectObject, PdfBasicObject> indirectObjectClone)
		{
			if (indirectObjectClone == null)
			{
				throw new ArgumentNullException(nameof(indirectObjectClone));
			}
			return CloneWithResolver(indirectObjectClone) as PdfBasicContainer;
		}

		/// <summary>
		/// Yields lazily from this object up to the root, so Any stops at the first match.
		/// </summary>
		private IEnumerable<PdfBasicContainer> _GetTrailRecursively(bool includeCurrent)
		{
			if (includeCurrent)
			{
				yield return this;
			}

			var current = GetParent();

			while (current != null)
			{
				yield return current;
				current = current.GetParent();
			}
		}
	}
}

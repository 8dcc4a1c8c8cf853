using SautinSoft.Pdf.Security;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
namespace SautinSoft.Pdf.Objects
{
	/// <summary>
	/// Represents stream object in PDF document.
	/// </summary>
	[DebuggerTypeProxy(typeof(WO))]
	public sealed class PdfStream : PdfBasicContainer
	{
		/// <summary>
		/// Bytes in encoded form, as they appear in the file. Open decodes them through Filters,
		/// and disposing a write buffer replaces them.
		/// </summary>
		private byte[] data;
		/// <summary>
		/// Non-null while a buffer from Open is alive. The buffer clears it on Dispose, and only
		/// one buffer may exist at a time.
		/// </summary>
		private Stream openStream;
		private PdfIndirectObject parent;
		private readonly PdfDictionary y;
		private readonly SautinSoft.Pdf.Filters.PdfFilterCollection filters;
		/// <summary>
		/// <inheritdoc/>
		/// </summary>
		public override PdfBasicObjectType ObjectType
		{
			get
			{
				return PdfBasicObjectType.Stream;
			}
		}
		/// <summary>
		/// Returns length of decoded source data (or null if value not set).
		/// </summary>
		public int? DecodedLength
		{
			get
			{
				// /DL counts only when it is an integer that is not negative. A real or negative
				// entry reads as null.
				PdfInteger pdfInteger = DictionaryChain.GetEntryResolved(this.Dictionary, PdfName.DL, true, new PdfBasicObjectType[]
				{
					PdfBasicObjectType.Number
				}) as PdfInteger;
				if (pdfInteger != null && pdfInteger.Value >= 0)
				{
					return new int?(pdfInteger.Value);
				}
				return null;
			}
		}
		/// <summary>
		/// Collection of all key-value pairs found in the PDF stream's dictionary. This collection is directly read and
		/// parsed from the original PDF file and represents the actual data present in the source document. Modifications
		/// made to this collection will be directly reflected in the output file.For example, if you add a new 
		/// key-value pair to this collection, the stream dictionary in the output PDF will contain this new entry.
		/// This makes it  possible to directly manipulate and customize the PDF structure by altering this collection
		/// before generating  the modified PDF file.
		/// </summary>
		public PdfDictionary Dictionary
		{
			get
			{
				return this.y;
			}
		}
		/// <summary>
		/// Collection of filters (or empty collection).
		/// </summary>
		public SautinSoft.Pdf.Filters.PdfFilterCollection Filters
		{
			get
			{
				return this.filters;
			}
		}
		/// <summary>
		/// Returns actual length of encoded source data.
		/// </summary>
		public int Length
		{
			get
			{
				// An absent /Length reads as zero.
				return DictionaryChain.GetEntryOrDefault<PdfInteger>(this.Dictionary, PdfName.Length, PdfInteger.Zero2).Value;
			}
		}
		internal PdfStream(PdfDictionary dictionary)
		{
			// The dictionary is parented to this stream before the filter collection is built from
			// its entries.
			dictionary.SetParent(this);
			this.y = dictionary;
			this.filters = SautinSoft.Pdf.Filters.PdfFilterCollection.Z(dictionary);
		}
		internal sealed override PdfBasicContainer MakeIndirect(bool create)
		{
			PdfIndirectObject pdfIndirectObject = Indirect;
			if (pdfIndirectObject == null)
			{
				// A stream may only sit under an indirect object (see SetParentContainer), so one
				// is created when none exists yet.
				return PdfIndirectObject.Create(this);
			}
			return pdfIndirectObject;
		}
		internal PdfBasicContainer ToIndirect(bool create) => MakeIndirect(create);

		/// <summary>
		/// Returns the indirect object that holds this stream; one is created when
		/// <paramref name="assign_number"/> is true and none exists yet.
		/// </summary>
		internal PdfBasicContainer GetIndirectReference(bool assign_number) => MakeIndirect(assign_number);

		/// <summary>
		/// The stream data ends with the endstream keyword, not with a delimiter.
		/// </summary>
		internal override bool IsRaw()
		{
			return false;
		}

		/// <summary>
		/// Returns copy of current object.
		/// </summary>
		/// <param name="shallowIndirect">Value indicates that references to indirect objects
		/// will be copied as is (shared). In otherwise, all indirect objects will be cloned as
		/// well.</param>
		/// <returns>New indirect object instance.</returns>
		public PdfStream Clone(bool shallowIndirect)
		{
			return (PdfStream)base.Clone(shallowIndirect);
		}
		internal sealed override PdfBasicContainer GetParent()
		{
			return this.parent;
		}
		internal sealed override void SetParent(PdfBasicContainer container)
		{
			if (container != null)
			{
				// A stream belongs to at most one indirect object. It must be detached by passing
				// null before it can be attached elsewhere.
				if (GetParent() != null)
				{
					throw new ArgumentException(NameTable.Z(-1718245440));
				}
				if (container as PdfIndirectObject == null)
				{
					throw new ArgumentException(NameTable.Z(-1718245494));
				}
				// The dictionary takes the new container's document. SetDocument ignores null, so
				// detaching leaves the dictionary's document as it was.
				this.SetDocument(container.GetDocument());
			}
			this.parent = (PdfIndirectObject)container;
		}
		internal sealed override PdfDocument GetDocument()
		{
			PdfBasicContainer pdfBasicContainer = this.parent;
			return pdfBasicContainer?.GetDocument();
		}
		internal sealed override void SetDocument(PdfDocument document)
		{
			if (document == null)
			{
				return;
			}
			this.Dictionary.SetDocument(document);
		}
		/// <summary>
		/// Returns copy of current object.
		/// </summary>
		/// <param name="indirectObjectClone">Callback method that will be used to clone
		/// indirect objects. Method should returns new cloned instance of source indirect object.
		/// Also method could returns same instance of indirect object (parallel object).
		/// Method could returns null as well, in this case reference to indirect object will be
		/// replaced by special <see cref="T:SautinSoft.Pdf.Objects.PdfBasicObject.Null"/> object.</param>
		/// <returns>New indirect object instance.</returns>
		public PdfStream Clone(Func<PdfIndirectObject, PdfBasicObject> indirectObjectClone)
		{
			return (PdfStream)base.Clone(indirectObjectClone);
		}
		/// <summary>
		/// Returns string that represents current object.
		/// </summary>
		public override string ToString()
		{
			return string.Format(NameTable.Z(-1718245805), Dictionary, Length);
		}
		/// <summary>
		/// Opens stream data for read or write. Any source filters (if they are) will be processed automatically.
		/// </summary>
		/// <param name="mode"><see cref="T:SautinSoft.Pdf.Objects.PdfStreamDataMode"/> enumeration.</param>
		/// <param name="state"><see cref="T:SautinSoft.Pdf.Objects.PdfStreamDataState"/> enumeration (<see cref="F:SautinSoft.Pdf.Objects.PdfStreamDataState.Decoded"/> by default).</param>
		/// <returns>Data stream.</returns>
		public Stream Open(PdfStreamDataMode mode, PdfStreamDataState state)
		{
			// Dispose the stream from the previous Open before calling Open again.
			if (this.openStream != null)
			{
				throw new InvalidOperationException(NameTable.Z(-1718245780));
			}
			if (mode == PdfStreamDataMode.Write)
			{
				Invalidate();
				// Writing starts from an empty buffer. The stored data is replaced only when this
				// buffer is disposed.
				this.openStream = new PdfStreamBuffer(this, new MemoryStream(), state);
			}
			else
			{
				byte[] array = this.data;
				// Encoded reads return the raw bytes. Decoded reads run the filters in collection
				// order, first filter first.
				if (state == PdfStreamDataState.Decoded)
				{
					foreach (SautinSoft.Pdf.Filters.PdfFilter item in Filters)
					{
						array = item.C(array);
					}
				}
				// A non-writable MemoryStream marks this buffer as a reader; the buffer takes its
				// mode from that flag.
				this.openStream = new PdfStreamBuffer(this, new MemoryStream(array, false), state);
			}
			return this.openStream;
		}
		internal sealed override PdfBasicObject CloneWithResolver(Func<PdfIndirectObject, PdfBasicObject> indirectObjectClone)
		{
			PdfDictionary dictionary = (PdfDictionary)Dictionary.CloneWithResolver(indirectObjectClone);
			// The bytes are copied so that writing to the clone leaves the source untouched.
			byte[] copy = (byte[])this.data.Clone();
			return new PdfStream(dictionary)
			{
				data = copy
			};
		}
		internal sealed override void WriteTo(ByteSink writer)
		{
			byte[] array = this.data;
			PdfPasswordEncryption pdfPasswordEncryption = writer.AOFgZ() as PdfPasswordEncryption;
			// Applies only to password encryption with the EncryptContent flag set. Other
			// handlers, or no handler, write the bytes as stored.
			if (this.data.Length > 0 && pdfPasswordEncryption != null && (pdfPasswordEncryption.Options & PdfEncryptionOptions.EncryptContent) == PdfEncryptionOptions.EncryptContent)
			{
				array = writer.AOFgZ().Decrypt(array);
			}
			// AES adds an IV and padding, so a copy of the dictionary carries the written /Length.
			PdfDictionary dictionary = Dictionary;
			if (array.Length != this.data.Length)
			{
				dictionary = Dictionary.Clone(true);
				dictionary[PdfName.Length] = PdfInteger.Create(array.Length);
			}
			dictionary.WriteTo(writer);
			PdfName.J.WriteTo(writer);
			writer.AOFgZ(false);
			// With empty data, nothing is written between the two names.
			if (this.data.Length > 0)
			{
				writer.Z(array);
				writer.AOFgZ(false);
			}
			PdfName.g.WriteTo(writer);
		}
		/// <summary>
		/// Creates new stream instance. By default stream will contains required minimum
		/// (/<see cref="F:SautinSoft.Pdf.Objects.PdfName.Length"/> /0 and empty source data).
		/// </summary>
		/// <returns>New stream.</returns>
		public static PdfStream Create()
		{
			PdfDictionary dictionary = PdfDictionary.Create();
			dictionary[PdfName.Length] = PdfInteger.Create(0);
			return new PdfStream(dictionary)
			{
				data = Array.Empty<byte>()
			};
		}
		/// <summary>
		/// Wraps the MemoryStream given by Open. For write mode, disposing it commits the content
		/// back to the owning stream.
		/// </summary>
		private sealed class PdfStreamBuffer : Stream
		{
			private PdfStream owner;

			private readonly PdfStreamDataState state;

			private readonly MemoryStream memory;

			public override bool CanRead
			{
				get
				{
					// The read and write capabilities both follow from whether the wrapped memory
					// is writable.
					return !this.memory.CanWrite;
				}
			}

			public override bool CanSeek
			{
				get
				{
					return !this.memory.CanWrite;
				}
			}

			public override bool CanWrite
			{
				get
				{
					return this.memory.CanWrite;
				}
			}

			public override long Length
			{
				get
				{
					return this.memory.Length;
				}
			}

			public override long Position
			{
				get
				{
					return this.memory.Position;
				}
				set
				{
					Seek(value, SeekOrigin.Begin);
				}
			}

			public PdfStreamBuffer(PdfStream owner, MemoryStream memory, PdfStreamDataState state)
			{
				this.owner = owner;
				this.state = state;
				this.memory = memory;
			}

			public override void Flush()
			{
			}

			public override int Read(byte[] buffer, int offset, int count)
			{
				if (!this.memory.CanRead)
				{
					throw new NotSupportedException();
				}
				// The owner is cleared on Dispose, so a null owner means this buffer is closed.
				object current = this.owner;
				if (current == null)
				{
					throw new ObjectDisposedException(GetType().Name);
				}
				return this.memory.Read(buffer, offset, count);
			}

			public override int ReadByte()
			{
				if (!this.memory.CanRead)
				{
					throw new NotSupportedException();
				}
				object current = this.owner;
				if (current == null)
				{
					throw new ObjectDisposedException(GetType().Name);
				}
				return this.memory.ReadByte();
			}

			public override long Seek(long offset, SeekOrigin origin)
			{
				if (!this.memory.CanSeek)
				{
					throw new NotSupportedException();
				}
				object current = this.owner;
				if (current == null)
				{
					throw new ObjectDisposedException(GetType().Name);
				}
				return this.memory.Seek(offset, origin);
			}

			public override void SetLength(long value)
			{
				// The length of a read buffer is fixed, and a write buffer only grows through
				// Write.
				throw new NotSupportedException();
			}

			public override void Write(byte[] buffer, int offset, int count)
			{
				if (!this.memory.CanWrite)
				{
					throw new NotSupportedException();
				}
				object current = this.owner;
				if (current == null)
				{
					throw new ObjectDisposedException(GetType().Name);
				}
				this.memory.Write(buffer, offset, count);
			}

			public override void WriteByte(byte value)
			{
				if (!this.memory.CanWrite)
				{
					throw new NotSupportedException();
				}
				object current = this.owner;
				if (current == null)
				{
					throw new ObjectDisposedException(GetType().Name);
				}
				this.memory.WriteByte(value);
			}

			protected sealed override void Dispose(bool disposing)
			{
				if (this.owner != null)
				{
					try
					{
						if (this.memory.CanWrite)
						{
							// Encoded content is stored as given. It must already match what
							// Filters expect.
							if (this.state == PdfStreamDataState.Encoded)
							{
								this.owner.data = this.memory.ToArray();
							}
							else
							{
								byte[] array = this.memory.ToArray();
								int length = array.Length;
								// Encoding runs the filters in reverse, so the first filter in the
								// list is applied last, and decoding applies it first.
								foreach (SautinSoft.Pdf.Filters.PdfFilter item in this.owner.Filters.Reverse<SautinSoft.Pdf.Filters.PdfFilter>())
								{
									array = item.y(array);
								}
								this.owner.data = array;
								// /DL records the decoded size only when encoding changed it. For
								// example, 1000 bytes written and compressed to 300 give /DL 1000
								// and /Length 300. With no filters the sizes match and /DL is
								// removed.
								if (length != array.Length)
								{
									this.owner.Dictionary[PdfName.DL] = PdfNumber.Create(length);
								}
								else
								{
									this.owner.Dictionary.Remove(PdfName.DL);
								}
							}
							// /Length is refreshed on every committed write, in both states.
							this.owner.Dictionary[PdfName.Length] = PdfNumber.Create(this.owner.data.Length);
						}
					}
					finally
					{
						// Runs even if a filter throws, so the stream can be opened again.
						// Clearing the owner makes a second Dispose do nothing.
						this.owner.openStream = null;
						this.owner = null;
					}
				}
				base.Dispose(disposing);
			}
		}
	}
}

using System;
using SautinSoft.Pdf.Security;

namespace SautinSoft.Pdf
{
	/// <summary>
	/// Options of loading the document.
	/// </summary>
	/// <seealso cref="PdfLoadOptions"/>
	public sealed class PdfLoadOptions
	{
		private string _Password;
		private bool _ReadOnly;
		private bool _AuthorizationOnDocumentOpen;
		private bool _RebuildXrefIfCorrupted;

		/// <summary>
		/// Creates options for loading PDF document equals to <see cref="PdfLoadOptions.Default"/>.
		/// </summary>
		public
		PdfLoadOptions()
		{
			// Every new instance starts with Password never null, read-write access, no owner
			// authorization and xref repair on. Default returns a new instance on each read, so
			// changing it never affects other loads.
			this.Password = string.Empty;
			this.ReadOnly = false;
			this.AuthorizationOnDocumentOpen = false;
			this.RebuildXrefIfCorrupted = true;
		}

		/// <summary>
		/// Gets default options for loading PDF document.
		/// </summary>
		public static
		PdfLoadOptions Default
		{ get { return new PdfLoadOptions(); } }

		/// <summary>
		/// Gets or sets password for encrypted PDF document.
		/// </summary>
		public
		string Password
		{
			get
			{
				return this._Password;
			}
			set
			{
				// Null is rejected, so Password is never null and readers need no null check.
				if (value is null)
					throw new ArgumentNullException("Password can't be null.");

				this._Password = value;
			}
		}

		/// <summary>
		/// Gets or sets access mode.<br/>
		/// </summary>
		/// <remarks>
		/// When true, document will be only available for reading.<br/>
		/// When false (default), reading and modification operations will be available.
		/// </remarks>
		public
		bool ReadOnly
		{
			get
			{
				return this._ReadOnly;
			}
			set
			{
				this._ReadOnly = value;
			}
		}

		/// <summary>
		/// Try to open document as owner(automatically provide owner rights, ignore <see cref="Password"/> if given).
		/// </summary>
		public
		bool AuthorizationOnDocumentOpen
		{
			get
			{
				return this._AuthorizationOnDocumentOpen;
			}
			set
			{
				this._AuthorizationOnDocumentOpen = value;
			}
		}

		/// <summary>
		/// Gets or sets whether PDF document rebuilds xref tables if it's corrupted. The default value is true.<br/>
		/// </summary>
		/// <remarks>If it is corrupted, new xref tables are built by processing all document's objects.</remarks>
		public
		bool RebuildXrefIfCorrupted
		{
			get
			{
				return this._RebuildXrefIfCorrupted;
			}
			set
			{
				this._RebuildXrefIfCorrupted = value;
			}
		}

		private EventHandler<
		PdfLoadingEncryptedEventArgs> _LoadingEncrypted;

		internal void
		RaiseLoadingEncrypted(
			PdfLoadingEncryptedEventArgs e)
        {
			// With no subscribers this does nothing. Handlers run synchronously in the order they
			// were added, on the thread doing the load.
			this._LoadingEncrypted?.Invoke(this, e);
        }

		/// <summary>
		/// Occurs when <see cref="SautinSoft.Pdf.PdfDocument"/> loads an encrypted document.
		/// </summary>
		public event
		EventHandler<PdfLoadingEncryptedEventArgs> LoadingEncrypted
		{
            add
            {
				// Explicit accessors store handlers in a private field so RaiseLoadingEncrypted
				// can invoke them from inside the library.
				this._LoadingEncrypted += value;
			}
            remove
            {
				this._LoadingEncrypted -= value;
			}
        }
	}
}

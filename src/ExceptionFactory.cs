using System;
using System.ComponentModel;
using System.IO;

/// <summary>
/// Builds the exceptions that the library throws. The arguments are those of the call site: a
/// parameter name, the rejected value and its bounds for range errors, or a message and the
/// accepted values for unsupported ones.
/// </summary>
internal static class ExceptionFactory
{
	private static object Arg(object[] args, int index)
	{
		return (args != null && args.Length > index) ? args[index] : null;
	}

	private static string Text(object[] args, int index)
	{
		return Arg(args, index)?.ToString();
	}

	/// <summary>
	/// A value outside its allowed range: (parameter name, value, bounds...).
	/// </summary>
	private static ArgumentOutOfRangeException OutOfRange(object[] args)
	{
		return new ArgumentOutOfRangeException(Text(args, 0), Arg(args, 1), null);
	}

	/// <summary>
	/// A collection was changed while it was being enumerated.
	/// </summary>
	internal static InvalidOperationException hgn() => new InvalidOperationException();

	internal static InvalidOperationException CollectionModified() => hgn();

	internal static InvalidOperationException CreateCollectionModified() => hgn();

	internal static InvalidOperationException ObjectModified() => hgn();

	/// <summary>
	/// The value is below its minimum: (parameter name, value, minimum).
	/// </summary>
	internal static ArgumentOutOfRangeException b(params object[] args) => OutOfRange(args);

	internal static ArgumentOutOfRangeException ArgumentTooSmall(params object[] args) => OutOfRange(args);

	internal static ArgumentOutOfRangeException U(params object[] args) => OutOfRange(args);

	/// <summary>
	/// The value is outside its bounds: (parameter name, value, minimum, maximum).
	/// </summary>
	internal static ArgumentOutOfRangeException Z(params object[] args) => OutOfRange(args);

	internal static ArgumentOutOfRangeException ArgumentOutOfRange(params object[] args) => OutOfRange(args);

	/// <summary>
	/// A key that is already present was added again.
	/// </summary>
	internal static ArgumentException U() => new ArgumentException();

	/// <summary>
	/// The value is not one of the supported ones: (message, supported values...).
	/// </summary>
	internal static NotSupportedException hgk(params object[] args) => new NotSupportedException(Text(args, 0));

	/// <summary>
	/// The object is read-only.
	/// </summary>
	internal static InvalidOperationException hgt() => new InvalidOperationException();

	/// <summary>
	/// The document has no writable source.
	/// </summary>
	internal static IOException hgs() => new IOException();

	/// <summary>
	/// An invalid argument: (message, parameter name).
	/// </summary>
	internal static ArgumentException hgc(params object[] args) => new ArgumentException(Text(args, 0), Text(args, 1));

	/// <summary>
	/// An invalid argument: (message).
	/// </summary>
	internal static ArgumentException hgh(params object[] args) => new ArgumentException(Text(args, 0));

	/// <summary>
	/// An invalid argument: (parameter name).
	/// </summary>
	internal static ArgumentException hgg(params object[] args) => new ArgumentException(null, Text(args, 0));

	/// <summary>
	/// The colour space of the value is not supported.
	/// </summary>
	internal static ArgumentException hgo() => new ArgumentException();

	/// <summary>
	/// The colour cannot be converted to RGB.
	/// </summary>
	internal static ArgumentException u() => new ArgumentException();

	/// <summary>
	/// The element already belongs to a collection: (element name, collection name).
	/// </summary>
	internal static InvalidOperationException hge(params object[] args) => new InvalidOperationException();

	/// <summary>
	/// The element is not in the collection: (element name, collection name).
	/// </summary>
	internal static InvalidOperationException hgf(params object[] args) => new InvalidOperationException();

	/// <summary>
	/// The collection is empty: (collection name).
	/// </summary>
	internal static InvalidOperationException hga(params object[] args) => new InvalidOperationException();

	/// <summary>
	/// The content can no longer be edited.
	/// </summary>
	internal static InvalidOperationException hgq() => new InvalidOperationException();

	/// <summary>
	/// The content is changed outside an editing session.
	/// </summary>
	internal static InvalidOperationException hgr() => new InvalidOperationException();

	/// <summary>
	/// The operation is not valid in the current state: (object name, reason).
	/// </summary>
	internal static InvalidOperationException InvalidOperation(params object[] args) => new InvalidOperationException(Text(args, 1));

	/// <summary>
	/// The enumeration value cannot be set: (parameter name, message).
	/// </summary>
	internal static InvalidEnumArgumentException InvalidEnumArgument(params object[] args) => new InvalidEnumArgumentException(Text(args, 1));

	/// <summary>
	/// The dash phase is negative.
	/// </summary>
	internal static ArgumentOutOfRangeException InvalidPhaseValue(double phase) => new ArgumentOutOfRangeException(nameof(phase), phase, null);

	/// <summary>
	/// A nonzero dash phase was given without a dash array.
	/// </summary>
	internal static ArgumentException PhaseWithoutArray(double phase) => new ArgumentException(null, nameof(phase));

	/// <summary>
	/// The dash array holds only zeros.
	/// </summary>
	internal static ArgumentException InvalidArrayContent(string paramName) => new ArgumentException(null, paramName);

	/// <summary>
	/// The dash array holds a negative element at the given index.
	/// </summary>
	internal static ArgumentOutOfRangeException InvalidArrayElement(string paramName, int index) => new ArgumentOutOfRangeException(paramName, index, null);
}

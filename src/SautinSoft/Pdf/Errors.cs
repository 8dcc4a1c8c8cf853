/*
 * Holds the fixed exception message texts of the PDF object model as compile-time constants. Three
 * of them are single words rather than sentences.
 */
namespace SautinSoft.Pdf
{
	/// <summary>
	/// Messages of the exceptions thrown by the PDF object model.
	/// </summary>
	internal static class Errors
	{
		internal const string BeginSubpathRequired = "A subpath must be started before a segment is added.";

		internal const string ChangeParentingObjectErrorText = "The object already belongs to a container; remove it from there first.";

		internal const string ReferencingLoopErrorText = "The object cannot be added to itself or to one of its descendants.";

		internal const string CreateArrayWithNullCollectionErrorText = "collection";

		internal const string SetArrayItemToNullErrorText = "value";

		internal const string InsertIncorrectIndexErrorText = "index";

		/// <summary>
		/// The {0} placeholder takes the rejected index when the text is formatted.
		/// </summary>
		internal const string IncorrectIndexErrorTextFormat = "Index {0} is out of range.";

		internal const string ReadOnlyCollectionErrorText = "The collection is read-only.";
	}
}

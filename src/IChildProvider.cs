using System.Collections.Generic;

/// <summary>A node that holds child collections.</summary>
internal interface IChildProvider
{
	IEnumerable<IEditorOperation> w8FgZ();
}

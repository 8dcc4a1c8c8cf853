using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;

/// <summary>
///     Represents a typed list of items.
/// </summary>
/// <typeparam name="T"> Represents the type of the items. </typeparam>
internal abstract class ItemCollection<T> : IEditorOperation, IList<T> where T : Document2
{
	/// <summary>
	/// Reads come straight from this list. Add, Insert, Remove and the indexer setter go through
	/// base-class members, which reach the list via GetItemList.
	/// </summary>
	private readonly Collection<T> items;

	/// <summary>
	///     Initializes a new instance of <see cref="ItemCollection{T}" /> class.
	/// </summary>
	/// <param name="document"> Represents the owning document object. </param>
	/// <param name="values"> Represents the initial values to initialize a collection with. </param>
	internal ItemCollection(Document2 document, params Category[] values) : base(document, values) =>
		items = new Collection<T>();

	/// <summary>
	///     Indexing access to the values in a collection by an index value. The first value has an index equal to 0.
	/// </summary>
	/// <param name="index">Defines the index value of the value to get.</param>
	/// <returns>Returns the value in a collection located at the index specified by <paramref name="index" />.</returns>
	/// <exception cref="T:System.ArgumentOutOfRangeException">Index is not a valid index in the collection.</exception>
	public T this[int index]
	{
		// Throws ArgumentOutOfRangeException for an index outside 0 to Count - 1, as Collection<T>
		// does.
		get { return items[index]; }

		// Goes through the non-generic IList indexer instead of writing to items, so the
		// assignment takes whatever path that indexer implements.
		set { ((IList)this)[index] = value; }
	}

	/// <summary>
	///     Represents a value that indicates whether the collection is read-only.
	/// </summary>
	/// <value>A value of <see langword="true" /> if the <see cref="ICollection{T}" /> is read-only; otherwise <see langword="false" />.</value>
	bool ICollection<T>.IsReadOnly => false;

	/// <summary>
	///     Removes the first occurrence of a specific object from the <see cref="ICollection{T}" />.
	/// </summary>
	/// <param name="item">Defines the object to be removed.</param>
	/// <returns>Returns <see langword="true"/> if item was removed successfully; otherwise, <see langword="false"/>. This method also returns <see langword="false"/> if item is not found in the <see cref="ICollection{T}" />.</returns>
	public bool Remove(T item)
	{
		// Equality follows Collection<T>.IndexOf, so only the first matching item is removed and
		// later duplicates stay.
		var index = IndexOf(item);
		// -1 means not found; the list is left unchanged and false is returned.
		if (index > -1)
		{
			// Removal is by position, so the item found above is the one taken out.
			c8Fgu(index);
			return true;
		}

		return false;
	}

	/// <summary>
	///     Inserts an item to the <see cref="IList{T}" /> at the specified index.
	/// </summary>
	/// <param name="index">Defines the zero-based index at which item should be inserted.</param>
	/// <param name="item">Defines the object to insert into the <see cref="IList{T}" />.</param>
	public void Insert(int index, T item) =>
		c8FgZ(index, item);

	/// <summary>
	///     Determines the index of a specific value in the <see cref="IList{T}" />.
	/// </summary>
	/// <param name="item">Defines the value to locate in the <see cref="IList{T}" />.</param>
	/// <returns>Returns the index of <paramref name="item"/> if found in the list; otherwise, -1.</returns>
	public int IndexOf(T item) =>
		items.IndexOf(item);

	/// <summary>
	///     Copies the elements of the <see cref="ICollection{T}" /> to an array, starting at a particular array index.
	/// </summary>
	/// <param name="array">
	///     Defines the one-dimensional array that is the destination of the elements copied from
	///     <see cref="ICollection{T}" />. The array must have zero-based indexing.
	/// </param>
	/// <param name="arrayIndex">
	///     Defines the zero-based index in array at which copying begins.
	/// </param>
	public void CopyTo(T[] array, int arrayIndex) =>
		items.CopyTo(array, arrayIndex);

	/// <summary>
	///     Determines whether the <see cref="ICollection{T}" /> contains a specific value.
	/// </summary>
	/// <param name="item">
	///     Defines the value to locate in the <see cref="ICollection{T}" />.
	/// </param>
	/// <returns>
	///     Returns <see langword="true"/> if item is found in the <see cref="ICollection{T}" />; otherwise, <see langword="false"/>.
	/// </returns>
	public bool Contains(T item) =>
		IndexOf(item) > -1;

	/// <summary>
	///     Adds an item to the <see cref="ICollection{T}" />.
	/// </summary>
	/// <param name="item">
	///     Defines the object to add to the <see cref="ICollection{T}" />.
	/// </param>
	public void Add(T item) =>
		c8FgZ(Count, item);

	/// <summary>
	///     Returns an enumerator that iterates through the collection.
	/// </summary>
	/// <returns> A <see cref="IEnumerator{T}" /> that can be used to iterate through the collection. </returns>
	public IEnumerator<T> GetEnumerator() =>
		items.GetEnumerator();

	/// <summary>
	///     Returns the underlying list of items.
	/// </summary>
	/// <returns> The list that holds the items. </returns>
	[System.Runtime.CompilerServices.SpecialName]
	protected override IList GetItemList() =>
		items;
}

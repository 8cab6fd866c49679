/// <summary>
/// Untyped cursor contract: MoveNext advances, Current returns the item as object, and Dispose
/// releases the cursor.
/// </summary>
internal interface IEnumeratorCore
{
	bool MoveNext();

	object Current();

	void Dispose();
}

/// <summary>
/// Contract for a sequence that hands out an untyped IEnumeratorCore cursor through GetEnumerator2.
/// </summary>
internal interface IIterable
{
	IEnumeratorCore GetEnumerator2();
}

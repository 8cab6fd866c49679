/// <summary>
/// Typed sequence whose GetEnumerator returns a typed cursor, while still exposing the untyped
/// GetEnumerator2 through IIterable.
/// </summary>
internal interface ITypedIterable<T> : IIterable
{
	ITypedEnumerator<T> GetEnumerator();
}

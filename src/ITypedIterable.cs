/// <summary>
/// Typed sequence whose GetEnumerator returns a typed cursor, while still exposing the untyped
/// GetEnumerator2 through IIterable.
/// </summary>
internal interface ITypedIterable<T0> : IIterable
{
	ITypedEnumerator<T0> GetEnumerator();
}

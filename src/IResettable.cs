/// <summary>
/// Single-method contract for resetting; ITypedEnumerator inherits it alongside the untyped cursor.
/// </summary>
internal interface IResettable
{
	void Reset();
}

/*
 * Typed cursor that combines the untyped cursor with Reset; its new Current returns T and hides
 * the object-returning Current.
 */
using System.Runtime.CompilerServices;

internal interface ITypedEnumerator<T> : IEnumeratorCore, IResettable
{
	[SpecialName]
	new T Current();
}

/*
 * Typed cursor that combines the untyped cursor with Reset; its new Current returns T0 and hides
 * the object-returning Current.
 */
using System.Runtime.CompilerServices;

internal interface ITypedEnumerator<T0> : IEnumeratorCore, IResettable
{
	[SpecialName]
	new T0 Current();
}

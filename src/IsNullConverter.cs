/*
 * A binding converter that returns true for a null source value; converting back always throws, so
 * it only works in one-way bindings.
 */
using System;
using System.Windows.Data;

public sealed class IsNullConverter : IValueConverter
{
    public Object Convert(Object value, Type targetType, Object parameter, System.Globalization.CultureInfo culture)
    { return value == null; }

    public Object ConvertBack(Object value, Type targetType, Object parameter, System.Globalization.CultureInfo culture)
    { throw new InvalidOperationException(StringLookup.gg(30591738)); }
}

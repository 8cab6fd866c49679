/*
 * A binding converter that returns true when the bound string is null or empty.
 */
using System;
using System.Windows.Data;

namespace App.Forms
{
    public sealed class IsEmptyStringConverter : IValueConverter
    {
        /// <summary>
        /// A value that is not a string makes the cast throw InvalidCastException; ConvertBack
        /// always throws.
        /// </summary>
        public Object Convert(Object value, Type targetType, Object parameter, System.Globalization.CultureInfo culture)
        { return string.IsNullOrEmpty((string)value); }

        public Object ConvertBack(Object value, Type targetType, Object parameter, System.Globalization.CultureInfo culture)
        { throw new InvalidOperationException(StringLookup.gg(30591659)); }
    }
}

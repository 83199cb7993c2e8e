using System;
using System.Globalization;
using Xamarin.Forms;

namespace InmateRoster.Converter
{
    /// <summary>
    /// A text is visible when it is not empty.
    /// </summary>
    public class IsVisibleConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return !string.IsNullOrEmpty(value as string);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Binding.DoNothing;
        }
    }
}

using System;
using System.Globalization;
using System.IO;
using Xamarin.Forms;

namespace InmateRoster.Converter
{
    /// <summary>
    /// Turns picture bytes into an ImageSource read from them; null stays null.
    /// </summary>
    public class ImageFromByteConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (!(value is byte[] bytes))
            {
                return null;
            }
            return ImageSource.FromStream(() => new MemoryStream(bytes));
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Binding.DoNothing;
        }
    }
}

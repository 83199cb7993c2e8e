/*
 * Adds two bindable properties to Entry for a platform renderer to read: a border width that
 * defaults to 0 and a background colour that defaults to Color.Default. The class draws nothing
 * itself.
 */
using Xamarin.Forms;

namespace InmateRoster.CustomControl
{
    /// <summary>
    /// An Entry whose border width and background colour a platform renderer draws.
    /// </summary>
    public class CustomEntry : Entry
    {
        public static readonly BindableProperty BorderWidthProperty =
            BindableProperty.Create(nameof(BorderWidth), typeof(int), typeof(CustomEntry), 0);

        /// <summary>
        /// Setting this through the bindable property raises change notification, so a renderer
        /// that listens can redraw.
        /// </summary>
        public static readonly BindableProperty MyBackColorProperty =
            BindableProperty.Create(nameof(MyBackColor), typeof(Color), typeof(CustomEntry), Color.Default);

        public int BorderWidth { get => (int)GetValue(BorderWidthProperty); set => SetValue(BorderWidthProperty, value); }
        public Color MyBackColor { get => (Color)GetValue(MyBackColorProperty); set => SetValue(MyBackColorProperty, value); }
    }
}

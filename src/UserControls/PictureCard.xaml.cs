/*
 * Shows an image decoded from a byte array and forwards close-button clicks to subscribers. The
 * bytes become an ImageSource, which is applied to the image element whenever layout gives the
 * card a new width.
 */
using InmateRoster.Converter;
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace InmateRoster.UserControls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PictureCard : ContentView
    {
        ImageSource _inmateImage;
        public PictureCard()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Runs the parameterless constructor first, so the XAML elements exist before the image is
        /// converted.
        /// </summary>
        public PictureCard(byte[] image) : this()
        {
            ImageFromByteConverter converter = new ImageFromByteConverter();
            _inmateImage = (ImageSource)converter.Convert(image, null, null, null);
        }

        public event EventHandler CloseImageClick;

        void CloseImageButton_Clicked(object sender, EventArgs e)
        {
            CloseImageClick?.Invoke(sender, e);
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
            // A width of -1 means no real size has been allocated yet.
            if (width == -1) return;


            // Comparing against WidthRequest stops repeated layout passes at the same width from
            // reloading the image.
            if (inmateImage.IsVisible && inmateImage.WidthRequest != width)
            {
                inmateImage.WidthRequest = width;
                inmateImage.CustomWidth = width - 20;
                inmateImage.Source = _inmateImage;
                inmateImage.ReloadImage();
            }
        }
    }
}

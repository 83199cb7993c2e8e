/*
 * Defines an FFImageLoading CachedImage that loads at highest priority, downsamples to 1000 pixels
 * wide, and resizes itself each time an image loads. When AspectFitWidth is off, the load handler
 * pins one side of the image. Portrait images get height CustomHeight, and landscape images get
 * width CustomWidth. When AspectFitWidth is on and the control already has a width, portrait
 * images take the laid-out width minus CustomWidth, with a height scaled to match. Landscape
 * images are centred instead. Exceptions raised in the handler are caught and ignored.
 */
using System;
using FFImageLoading.Forms;
using FFImageLoading.Work;
using Xamarin.Forms;

namespace InmateRoster.CustomControl
{
    public class CustomCachedImage : CachedImage
    {
        public CustomCachedImage()
        {
            LoadingPriority = LoadingPriority.Highest;
            DownsampleWidth = 1000;
            this.Success += LocalCachedImage_Success;
        }

        async void LocalCachedImage_Success(object sender, FFImageLoading.Forms.CachedImageEvents.SuccessEventArgs e)
        {
            try
            {
                var height = e.ImageInformation.OriginalHeight;
                var width = e.ImageInformation.OriginalWidth;
                // A square image, whose height equals its width, takes the portrait branch.
                bool isLandscape = (height < width);
                if (!AspectFitWidth)
                {
                    if (!isLandscape)
                    {
                        // A request of -1 leaves that side unset, so only the height is fixed and
                        // the width follows the image.
                        WidthRequest = -1;
                        HeightRequest = CustomHeight;
                    }
                    else
                    {
                        HeightRequest = -1;
                        WidthRequest = CustomWidth;
                    }
                }
                else
                {
                    bool shouldInvalidateMeasure = false;
                    // A change in width is noted before any request is rewritten, so a remeasure
                    // and reload only happen when the layout width has moved from the one the
                    // width request was made for.
                    if (WidthRequest != Width - CustomWidth)
                    {
                        shouldInvalidateMeasure = true;
                    }
                    // Width stays -1 until the control has been laid out, so nothing is resized
                    // before a real width exists.
                    if (Width != -1)
                    {
                        if (!isLandscape)
                        {
                            // Example: Width 400 and an 800 by 1200 image give a ratio of 0.5, so
                            // HeightRequest becomes 600 and WidthRequest becomes 400 minus
                            // CustomWidth.
                            var ratio = Width / e.ImageInformation.OriginalWidth;
                            WidthRequest = Width - CustomWidth;
                            HeightRequest = e.ImageInformation.OriginalHeight * ratio;
                            if (shouldInvalidateMeasure)
                            {
                                InvalidateMeasure();
                                // Reloading raises Success again. By then WidthRequest already
                                // equals Width minus CustomWidth, so the second pass neither
                                // remeasures nor reloads unless Width has moved.
                                ReloadImage();
                            }
                        }
                        else
                        {
                            VerticalOptions = LayoutOptions.Center;
                            HorizontalOptions = LayoutOptions.Center;
                        }
                    }
                }
            }
            catch (Exception)
            {

            }

        }

        ~CustomCachedImage()
        {
            this.Success -= LocalCachedImage_Success;
        }

        /// <summary>
        /// Subtracted from the laid-out width in fit mode, or used as the fixed width of landscape
        /// images otherwise.
        /// </summary>
        public double CustomWidth { get; set; }
        public double CustomHeight { get; set; }
        public bool AspectFitWidth { get; set; }

    }
}

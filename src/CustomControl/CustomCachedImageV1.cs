/*
 * Works like the other cached-image control, but keeps its cache on disk and does nothing after a
 * load unless AspectFitWidth is set and the control already has a width. Portrait images are then
 * given the full laid-out width, with a height scaled by the same ratio, and landscape images are
 * centred.
 */
using System;
using FFImageLoading.Forms;
using FFImageLoading.Work;
using Xamarin.Forms;
namespace InmateRoster.CustomControl
{
    public class CustomCachedImageV1 :CachedImage
    {

        public CustomCachedImageV1()
        {
            CacheType = FFImageLoading.Cache.CacheType.Disk;
            LoadingPriority = LoadingPriority.Highest;
            DownsampleWidth = 1000;
            this.Success += LocalCachedImage_Success;
        }

        async void LocalCachedImage_Success(object sender, FFImageLoading.Forms.CachedImageEvents.SuccessEventArgs e)
        {
            try
            {
                bool shouldInvalidateMeasure = false;
                // The check runs before WidthRequest is rewritten. The reload below raises Success
                // again, and that later pass finds WidthRequest equal to Width and stops.
                if (WidthRequest != Width)
                {
                    shouldInvalidateMeasure = true;
                }
                var height = e.ImageInformation.OriginalHeight;
                var width = e.ImageInformation.OriginalWidth;
                bool isLandscape = (height < width);
                if (AspectFitWidth && Width != -1)
                {
                    if (!isLandscape)
                    {
                        // Example: Width 300 and a 600 by 900 image give a ratio of 0.5 and a
                        // HeightRequest of 450.
                        var ratio = Width / e.ImageInformation.OriginalWidth;

                        WidthRequest = Width;
                        HeightRequest = e.ImageInformation.OriginalHeight * ratio;
                        if (shouldInvalidateMeasure)
                        {
                            InvalidateMeasure();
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
            catch (Exception)
            {
                
            }

        }
        ~CustomCachedImageV1()
        {
            this.Success -= LocalCachedImage_Success;
        }
        public bool AspectFitWidth { get; set; }

    }
}

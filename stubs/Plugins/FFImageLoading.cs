// Stand-in for the Xamarin.FFImageLoading.Forms package's CachedImage: on a new Source, and on
// ReloadImage, it reads the picture's bytes and raises Success with the width and height from its
// PNG or JPEG header. A picture already shown at the same laid-out width is kept, as a cache hit,
// without a new Success. Drawing is the phone's. Called members only.
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using FFImageLoading.Cache;
using FFImageLoading.Work;
using Xamarin.Forms;

namespace FFImageLoading.Cache
{
    public enum CacheType
    {
        Memory,
        Disk,
        All,
        None
    }
}

namespace FFImageLoading.Work
{
    public enum LoadingPriority
    {
        Lowest,
        Low,
        Normal,
        High,
        Highest
    }

    public class ImageInformation
    {
        public int OriginalWidth { get; set; }
        public int OriginalHeight { get; set; }
    }
}

namespace FFImageLoading.Forms
{
    public static class CachedImageEvents
    {
        public class SuccessEventArgs : EventArgs
        {
            public SuccessEventArgs(ImageInformation imageInformation)
            {
                ImageInformation = imageInformation;
            }

            public ImageInformation ImageInformation { get; }
        }
    }

    public class CachedImage : View
    {
        public static readonly BindableProperty SourceProperty =
            BindableProperty.Create(nameof(Source), typeof(ImageSource), typeof(CachedImage), null, propertyChanged: (b, o, n) => ((CachedImage)b).Load(false));

        public static readonly BindableProperty AspectProperty =
            BindableProperty.Create(nameof(Aspect), typeof(Aspect), typeof(CachedImage), Aspect.AspectFit);

        public static readonly BindableProperty CacheTypeProperty =
            BindableProperty.Create(nameof(CacheType), typeof(CacheType), typeof(CachedImage), CacheType.All);

        public static readonly BindableProperty CacheDurationProperty =
            BindableProperty.Create(nameof(CacheDuration), typeof(TimeSpan), typeof(CachedImage), TimeSpan.FromDays(30));

        ImageSource _ShownSource;
        double _ShownWidth;

        public ImageSource Source { get => (ImageSource)GetValue(SourceProperty); set => SetValue(SourceProperty, value); }
        public Aspect Aspect { get => (Aspect)GetValue(AspectProperty); set => SetValue(AspectProperty, value); }
        public CacheType CacheType { get => (CacheType)GetValue(CacheTypeProperty); set => SetValue(CacheTypeProperty, value); }
        public TimeSpan CacheDuration { get => (TimeSpan)GetValue(CacheDurationProperty); set => SetValue(CacheDurationProperty, value); }
        public LoadingPriority LoadingPriority { get; set; }
        /// <summary>
        /// In this stub, DownsampleWidth, CacheType, CacheDuration and LoadingPriority are only
        /// stored and never change loading, unlike FFImageLoading, which uses them when it decodes
        /// and caches.
        /// </summary>
        public double DownsampleWidth { get; set; }

        /// <summary>
        /// What the last Success reported; null until a picture has loaded.
        /// </summary>
        public ImageInformation LoadedImage { get; private set; }

        public event EventHandler<CachedImageEvents.SuccessEventArgs> Success;

        public void ReloadImage() => Load(true);

        async void Load(bool reload)
        {
            // Only a StreamImageSource loads in this stub. Any other source gives no Success,
            // whereas FFImageLoading also loads file and URI sources.
            var source = Source as StreamImageSource;
            if (source == null)
            {
                LoadedImage = null;
                return;
            }
            byte[] bytes;
            using (var stream = await source.Stream(CancellationToken.None))
            using (var memory = new MemoryStream())
            {
                await stream.CopyToAsync(memory);
                bytes = memory.ToArray();
            }
            var info = ReadSize(bytes);
            Device.BeginInvokeOnMainThread(() =>
            {
                // A picture that is neither PNG nor JPEG raises nothing here, while FFImageLoading
                // decodes more formats and raises its Error event on failure.
                if (info == null || source != Source || (reload && source == _ShownSource && Width == _ShownWidth))
                {
                    return;
                }
                _ShownSource = source;
                _ShownWidth = Width;
                LoadedImage = info;
                Success?.Invoke(this, new CachedImageEvents.SuccessEventArgs(info));
            });
        }

        static ImageInformation ReadSize(byte[] b)
        {
            // PNG: the IHDR chunk holds the width and height, big-endian, at bytes 16 and 20.
            if (b.Length >= 24 && b[0] == 0x89 && b[1] == 'P' && b[2] == 'N' && b[3] == 'G')
            {
                return new ImageInformation { OriginalWidth = BigEndian(b, 16, 4), OriginalHeight = BigEndian(b, 20, 4) };
            }
            // JPEG: walk the segments to a start-of-frame marker, which holds height then width.
            if (b.Length >= 4 && b[0] == 0xFF && b[1] == 0xD8)
            {
                var i = 2;
                while (i + 9 < b.Length && b[i] == 0xFF)
                {
                    var marker = b[i + 1];
                    if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC)
                    {
                        return new ImageInformation { OriginalHeight = BigEndian(b, i + 5, 2), OriginalWidth = BigEndian(b, i + 7, 2) };
                    }
                    i += 2 + BigEndian(b, i + 2, 2);
                }
            }
            return null;
        }

        static int BigEndian(byte[] b, int offset, int count)
        {
            var value = 0;
            for (var i = 0; i < count; i++)
            {
                value = (value << 8) | b[offset + i];
            }
            return value;
        }
    }
}

// Stand-in for Xamarin.Forms' platform half on a phone: one main thread that runs queued work in
// order, like a phone's UI thread, timers, the ticker, a plain native size for what a renderer would
// measure, the system resources that Application asks for, and alerts printed and answered.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using FFImageLoading.Forms;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Phone
{
    public static class MainThread
    {
        static readonly BlockingCollection<Action> _Queue = new BlockingCollection<Action>();
        static int _Running;
        static Thread _Thread;

        public static bool IsCurrent => Thread.CurrentThread == _Thread;

        /// <summary>
        /// No queued work and nothing running.
        /// </summary>
        public static bool IsIdle => _Queue.Count == 0 && _Running == 0;

        public static void Start()
        {
            _Thread = new Thread(() =>
            {
                SynchronizationContext.SetSynchronizationContext(new MainThreadContext());
                foreach (var action in _Queue.GetConsumingEnumerable())
                {
                    Interlocked.Exchange(ref _Running, 1);
                    try
                    {
                        action();
                    }
                    catch (Exception e)
                    {
                        Console.WriteLine("[crash] " + e);
                    }
                    finally
                    {
                        Interlocked.Exchange(ref _Running, 0);
                    }
                }
            }) { IsBackground = true, Name = "main" };
            _Thread.Start();
        }

        public static void Post(Action action) => _Queue.Add(action);

        /// <summary>
        /// Runs the function on the main thread and waits for its result.
        /// </summary>
        public static T Invoke<T>(Func<T> function)
        {
            if (IsCurrent)
            {
                return function();
            }
            var done = new TaskCompletionSource<T>();
            Post(() =>
            {
                try { done.SetResult(function()); }
                catch (Exception e) { done.SetException(e); }
            });
            return done.Task.GetAwaiter().GetResult();
        }

        class MainThreadContext : SynchronizationContext
        {
            public override void Post(SendOrPostCallback d, object state) => MainThread.Post(() => d(state));
        }
    }

    public class SystemResources : ISystemResourcesProvider
    {
        public IResourceDictionary GetSystemResources() => new ResourceDictionary();
    }

    class PhoneTicker : Ticker
    {
        Timer _Timer;

        protected override void EnableTimer() =>
            _Timer = new Timer(_ => MainThread.Post(() => SendSignals(16)), null, 16, 16);

        protected override void DisableTimer() => _Timer?.Dispose();
    }

    class PhoneDeviceInfo : DeviceInfo
    {
        public override Size PixelScreenSize => PlatformServices.Screen;
        public override Size ScaledScreenSize => PlatformServices.Screen;
        /// <summary>
        /// Fixed at 1 here, so pixel and scaled sizes are the same; a real phone reports its screen
        /// density.
        /// </summary>
        public override double ScalingFactor => 1;
    }

    public class PlatformServices : IPlatformServices
    {
        public static readonly Size Screen = new Size(360, 640);

        /// <summary>
        /// Starts the main thread and makes this the platform of Xamarin.Forms.
        /// </summary>
        public static void Init()
        {
            MainThread.Start();
            Device.PlatformServices = new PlatformServices();
            Device.Info = new PhoneDeviceInfo { CurrentOrientation = DeviceOrientation.Portrait };
            Device.SetIdiom(TargetIdiom.Phone);
            DependencyService.Register<SystemResources>();
            // Each alert is printed and answered at once with false, the cancel answer. A phone
            // instead shows a dialog and completes only when the user taps a button.
            MessagingCenter.Subscribe<Page, AlertArguments>(typeof(PlatformServices), Page.AlertSignalName, (page, alert) =>
            {
                Console.WriteLine($"[alert] {alert.Title}: {alert.Message}");
                alert.SetResult(false);
            });
        }

        public bool IsInvokeRequired => !MainThread.IsCurrent;
        /// <summary>
        /// Always Light in this stub, while a phone reports the system theme.
        /// </summary>
        public OSAppTheme RequestedTheme => OSAppTheme.Light;
        public string RuntimePlatform => Device.Android;

        public void BeginInvokeOnMainThread(Action action) => MainThread.Post(action);
        public Ticker CreateTicker() => new PhoneTicker();
        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();
        public string GetHash(string input) => GetMD5Hash(input);
        public string GetMD5Hash(string input) => Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(input)));
        /// <summary>
        /// Every named size gives 14 here, while real platforms return a different size for each
        /// NamedSize.
        /// </summary>
        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) => 14;
        public Color GetNamedColor(string name) => Color.Default;
        public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => new HttpClient().GetStreamAsync(uri, cancellationToken);
        /// <summary>
        /// Throws here, whereas a real platform returns the app's isolated storage.
        /// </summary>
        public IIsolatedStorageFile GetUserStoreForApplication() => throw new NotSupportedException();
        /// <summary>
        /// Only prints the link; a phone would open it in another app.
        /// </summary>
        public void OpenUriAction(Uri uri) => Console.WriteLine("[open] " + uri);
        public void QuitApplication() => Environment.Exit(0);

        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            Timer timer = null;
            timer = new Timer(_ => MainThread.Post(() =>
            {
                if (!callback())
                {
                    timer.Dispose();
                }
            }), null, interval, interval);
        }

        /// <summary>
        /// What a renderer would measure: text at 8 x 20 a character, a picture at its own size.
        /// </summary>
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint)
        {
            var width = double.IsInfinity(widthConstraint) ? Screen.Width : widthConstraint;
            switch (view)
            {
                case Label label:
                    var length = (label.Text ?? label.FormattedText?.ToString() ?? string.Empty).Length * 8.0;
                    var lines = length == 0 || width <= 0 ? 1 : Math.Ceiling(length / width);
                    return new SizeRequest(new Size(Math.Min(length, width), 20 * lines));
                case Image image:
                    return new SizeRequest(image.Source == null ? Size.Zero : new Size(50, 50));
                case CachedImage cached:
                    var info = cached.LoadedImage;
                    return new SizeRequest(info == null ? Size.Zero : new Size(info.OriginalWidth, info.OriginalHeight));
                case Entry _:
                    return new SizeRequest(new Size(width, 40));
                default:
                    return new SizeRequest(new Size(width, double.IsInfinity(heightConstraint) ? Screen.Height : heightConstraint));
            }
        }
    }
}

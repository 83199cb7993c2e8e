// Part of the phone stand-in: what a platform renderer shows and what a person's finger does, as text.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Acr.UserDialogs;
using FFImageLoading.Forms;
using Refractored.XamForms.PullToRefresh;
using Xamarin.Forms;

namespace Phone
{
    public class Screen
    {
        readonly Application _App;
        List<Action> _Taps = new List<Action>();

        public Screen(Application app)
        {
            _App = app;
        }

        /// <summary>
        /// Carries out one typed command on the main thread, then shows the screen.
        /// </summary>
        public void Run(string command)
        {
            var parts = command.Split(new[] { ' ' }, 2);
            var argument = parts.Length > 1 ? parts[1] : string.Empty;
            MainThread.Invoke(() =>
            {
                var shown = Shown(_App.MainPage);
                switch (parts[0])
                {
                    case "tap":
                        if (int.TryParse(argument, out var n) && n >= 1 && n <= _Taps.Count)
                        {
                            _Taps[n - 1]();
                        }
                        else
                        {
                            Console.WriteLine("[phone] nothing to tap at " + argument);
                        }
                        break;
                    case "type":
                        var entry = Find<Entry>(shown).FirstOrDefault();
                        if (entry != null)
                        {
                            // The whole text is set in one step, so TextChanged fires once,
                            // whereas typing on a phone changes the text key by key.
                            entry.Text = argument;
                        }
                        break;
                    case "pull":
                        var list = Find<ListView>(shown).FirstOrDefault(l => l.IsPullToRefreshEnabled);
                        if (list != null)
                        {
                            list.BeginRefresh();
                        }
                        else
                        {
                            Find<PullToRefreshLayout>(shown).FirstOrDefault()?.RefreshCommand?.Execute(null);
                        }
                        break;
                    case "menu":
                        if (_App.MainPage is MasterDetailPage menuPage)
                        {
                            menuPage.IsPresented = true;
                        }
                        break;
                    case "back":
                        // When no page handles back, a phone would leave the app. Here the app
                        // stays, and only a NavigationPage deeper than its root is popped.
                        if (!_App.MainPage.SendBackButtonPressed() && _App.MainPage is NavigationPage navigation && navigation.StackDepth > 1)
                        {
                            navigation.PopAsync();
                        }
                        break;
                    case "show":
                        break;
                    default:
                        Console.WriteLine("[phone] commands: tap N, type TEXT, pull, menu, back, show, quit");
                        break;
                }
                return true;
            });
            Show();
        }

        /// <summary>
        /// Waits until the app has gone quiet (nothing queued on the main thread, no loading dialog
        /// or refresh, no work on the thread pool, and the screen unchanged for a while), then
        /// prints the screen and a prompt.
        /// </summary>
        public void Show()
        {
            string last = null;
            long lastWork = -1;
            var started = DateTime.UtcNow;
            var stableSince = started;
            while (true)
            {
                Thread.Sleep(100);
                // Work done on the thread pool since the last look, less this look's own.
                var work = ThreadPool.CompletedWorkItemCount + ThreadPool.PendingWorkItemCount;
                var (text, busy, taps) = MainThread.Invoke(Render);
                var idle = MainThread.IsIdle;
                var now = DateTime.UtcNow;
                if (text != last || work != lastWork)
                {
                    last = text;
                    stableSince = now;
                }
                lastWork = ThreadPool.CompletedWorkItemCount + ThreadPool.PendingWorkItemCount;
                var stable = now - stableSince;
                if ((idle && !busy && stable.TotalMilliseconds >= 500) || stable.TotalSeconds >= 3 || (now - started).TotalSeconds >= 20)
                {
                    _Taps = taps;
                    Console.WriteLine(text);
                    Console.WriteLine(">");
                    return;
                }
            }
        }

        (string, bool, List<Action>) Render()
        {
            var added = Enable(_App.MainPage);
            Lay(_App.MainPage, new Rectangle(Point.Zero, PlatformServices.Screen));
            if (added)
            {
                Relayout(_App.MainPage);
            }
            var shown = Shown(_App.MainPage);
            var lines = new List<string> { "== " + shown.Title + " ==" };
            var taps = new List<Action>();
            var loading = UserDialogs.Instance.LoadingText;
            if (loading != null)
            {
                lines.Add("(" + loading + ")");
            }
            if (shown is ContentPage content && content.Content != null)
            {
                Walk(content.Content, lines, taps);
            }
            var busy = loading != null
                || Find<ListView>(shown).Any(l => l.IsRefreshing)
                || Find<PullToRefreshLayout>(shown).Any(p => p.IsRefreshing);
            return (string.Join(Environment.NewLine, lines), busy, taps);
        }

        /// <summary>
        /// Gives each page its bounds, as a renderer does; a master-detail page its master and
        /// detail bounds.
        /// </summary>
        static void Lay(Page page, Rectangle bounds)
        {
            if (page.Bounds != bounds)
            {
                page.Layout(bounds);
            }
            switch (page)
            {
                case MasterDetailPage masterDetail:
                    var controller = (IMasterDetailPageController)masterDetail;
                    controller.MasterBounds = new Rectangle(0, 0, bounds.Width * 0.8, bounds.Height);
                    controller.DetailBounds = bounds;
                    Lay(masterDetail.Master, controller.MasterBounds);
                    Lay(masterDetail.Detail, controller.DetailBounds);
                    break;
                case NavigationPage navigation when navigation.CurrentPage != null:
                    Lay(navigation.CurrentPage, bounds);
                    break;
            }
        }

        /// <summary>
        /// Marks each element as having its native view, as a renderer does when it creates one;
        /// Xamarin.Forms lays out only such elements. True when any was new.
        /// </summary>
        static bool Enable(Element element)
        {
            var added = false;
            if (element is VisualElement visual && !visual.IsPlatformEnabled)
            {
                visual.IsPlatformEnabled = true;
                added = true;
            }
            foreach (var child in ((IElementController)element).LogicalChildren)
            {
                added |= Enable(child);
            }
            return added;
        }

        /// <summary>
        /// Lays out again every page and layout, outermost first, so that newly shown views get
        /// their bounds.
        /// </summary>
        static void Relayout(Element element)
        {
            switch (element)
            {
                case Page page:
                    page.ForceLayout();
                    break;
                case Layout layout:
                    layout.ForceLayout();
                    break;
            }
            foreach (var child in ((IElementController)element).LogicalChildren)
            {
                Relayout(child);
            }
        }

        static Page Shown(Page page)
        {
            switch (page)
            {
                case MasterDetailPage masterDetail:
                    return masterDetail.IsPresented ? masterDetail.Master : Shown(masterDetail.Detail);
                case NavigationPage navigation:
                    return Shown(navigation.CurrentPage);
                default:
                    return page;
            }
        }

        /// <summary>
        /// Each visible text in order. A list row, or a view that can be tapped, is one numbered line
        /// with all its texts.
        /// </summary>
        static void Walk(Element element, List<string> lines, List<Action> taps)
        {
            if (element is VisualElement visual && !visual.IsVisible)
            {
                return;
            }
            if (element is ListView list)
            {
                var cells = ((ITemplatedItemsView<Cell>)list).TemplatedItems;
                for (var i = 0; i < cells.Count; i++)
                {
                    var index = i;
                    // Only ViewCell rows are handled. A list of TextCell or other cells throws an
                    // invalid cast here, while a phone's ListView draws them.
                    var cell = (ViewCell)cells[i];
                    // A row tap here notifies the ListView and also fires the first tap gestures
                    // found inside the row's view. On a phone, a finger on a row reaches inner
                    // gestures only where it lands on them.
                    taps.Add(() =>
                    {
                        ((IListViewController)list).NotifyRowTapped(index, cell);
                        Tap(cell.View);
                    });
                    lines.Add($"[{taps.Count}] " + Texts(cell.View));
                }
                return;
            }
            if (element is View view && view.GestureRecognizers.OfType<TapGestureRecognizer>().Any())
            {
                taps.Add(() => Tap(view));
                lines.Add($"[{taps.Count}] " + Texts(view));
                return;
            }
            var text = Describe(element);
            if (text != null)
            {
                lines.Add(text);
            }
            if (element is ILayoutController layout)
            {
                foreach (var child in layout.Children)
                {
                    Walk(child, lines, taps);
                }
            }
        }

        static string Texts(Element element)
        {
            var texts = new List<string>();
            Collect(element, texts);
            return string.Join(" | ", texts);
        }

        static void Collect(Element element, List<string> texts)
        {
            if (element is VisualElement visual && !visual.IsVisible)
            {
                return;
            }
            var text = Describe(element);
            if (text != null)
            {
                texts.Add(text);
            }
            if (element is ILayoutController layout)
            {
                foreach (var child in layout.Children)
                {
                    Collect(child, texts);
                }
            }
        }

        static string Describe(Element element)
        {
            switch (element)
            {
                case Label label:
                    var text = label.Text ?? label.FormattedText?.ToString();
                    return string.IsNullOrEmpty(text) ? null : text;
                case Entry entry:
                    return $"[{entry.Placeholder}: {entry.Text}]";
                case CachedImage cached:
                    return cached.LoadedImage == null ? null : $"(photo {cached.LoadedImage.OriginalWidth}x{cached.LoadedImage.OriginalHeight})";
                case Image image when image.Source is FileImageSource file:
                    return file.File;
                case Image image when image.Source is StreamImageSource stream:
                    // Read off the main thread: the source's own continuation would wait for it.
                    using (var bytes = Task.Run(() => stream.Stream(CancellationToken.None)).Result)
                    {
                        // Prints the size of the byte stream instead of drawing the picture.
                        return $"({bytes.Length} bytes)";
                    }
                default:
                    return null;
            }
        }

        /// <summary>
        /// A finger on the view: the first tap gesture found in it, outermost first.
        /// </summary>
        static bool Tap(Element element)
        {
            if (element is View view && view.GestureRecognizers.OfType<TapGestureRecognizer>().Any())
            {
                foreach (var gesture in view.GestureRecognizers.OfType<TapGestureRecognizer>())
                {
                    // Fires every tap recognizer on the view, whatever its NumberOfTapsRequired,
                    // while a phone fires only those whose count matches the taps made.
                    gesture.SendTapped(view);
                }
                return true;
            }
            return element is ILayoutController layout && layout.Children.Any(Tap);
        }

        static IEnumerable<T> Find<T>(Element element) where T : Element
        {
            if (element is T found)
            {
                yield return found;
            }
            foreach (var child in ((IElementController)element).LogicalChildren)
            {
                foreach (var descendant in Find<T>(child))
                {
                    yield return descendant;
                }
            }
        }
    }
}

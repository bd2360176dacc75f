// Part of the device stand-in (stubs/Device): the screen. It reads the Forms pages, popups and alerts that are showing
// and prints them as text; it finds what a command names on the screen and acts on it as a touch would.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace TelnoZa.Device
{
    public sealed partial class Phone
    {
        /// <summary>The page the user sees: the top modal page, else the main page, through tabs and navigation stacks.</summary>
        public Page TopPage
        {
            get
            {
                var app = Application.Current;
                var modals = app?.MainPage?.Navigation.ModalStack;
                Page page = modals?.Count > 0 ? modals[modals.Count - 1] : app?.MainPage;
                while (true)
                {
                    if (page is NavigationPage navigation && navigation.CurrentPage != null) page = navigation.CurrentPage;
                    else if (page is TabbedPage tabs && tabs.CurrentPage != null) page = tabs.CurrentPage;
                    else return page;
                }
            }
        }

        public PopupPage TopPopup => PopupNavigation.Instance.PopupStack.LastOrDefault();

        /// <summary>The tabs on the way to the page on top, outer first (a tab may hold tabs of its own).</summary>
        private IEnumerable<TabbedPage> Tabs
        {
            get
            {
                var modals = Application.Current?.MainPage?.Navigation.ModalStack;
                Page page = modals?.Count > 0 ? modals[modals.Count - 1] : Application.Current?.MainPage;
                while (page != null)
                {
                    while (page is NavigationPage navigation) page = navigation.CurrentPage;
                    if (!(page is TabbedPage tabs)) yield break;
                    yield return tabs;
                    page = tabs.CurrentPage;
                }
            }
        }

        /// <summary>The root the user acts on: the top popup, else the top page.</summary>
        private Element ActiveRoot => (Element)TopPopup ?? TopPage;

        public string Show() => Main.Invoke(Render);

        private string Render()
        {
            var text = new StringBuilder();
            lock (_events)
            {
                foreach (var e in _events) text.AppendLine("> " + e);
                _events.Clear();
            }
            foreach (var tabs in Tabs)
            {
                text.AppendLine("Tabs: " + string.Join(" | ", tabs.Children.Select(c => c == tabs.CurrentPage ? $"[{TabName(c)}]" : TabName(c))));
            }
            var page = TopPage;
            if (page != null)
            {
                text.AppendLine($"== {page.Title ?? page.GetType().Name} ==");
                Write(page, text, "", new ListCounter());
            }
            foreach (var popup in PopupNavigation.Instance.PopupStack)
            {
                text.AppendLine($"-- popup {popup.GetType().Name} --");
                Write(popup, text, "", new ListCounter());
            }
            var dialog = OpenDialog;
            if (dialog is AlertArguments alert)
            {
                text.AppendLine($"!! {alert.Title}: {alert.Message} " + string.Join(" ", new[] { alert.Accept, alert.Cancel }.Where(b => b != null).Select(b => $"<{b}>")));
            }
            else if (dialog is ActionSheetArguments sheet)
            {
                text.AppendLine($"!! {sheet.Title} " + string.Join(" ", sheet.Buttons.Concat(new[] { sheet.Destruction, sheet.Cancel }).Where(b => b != null).Select(b => $"<{b}>")));
            }
            else if (dialog is PhotoPick pick)
            {
                text.AppendLine($"!! {pick.Title}: a photo file? (answer <file>, back cancels)");
            }
            return text.ToString().TrimEnd();
        }

        private sealed class ListCounter
        {
            public int Lists;
            public int InItem; // > 0 while an item of a list is written
        }

        private object OpenDialog
        {
            get
            {
                lock (_dialogs)
                {
                    _dialogs.RemoveAll(d => d is AlertArguments a && a.Result.Task.IsCompleted || d is ActionSheetArguments s && s.Result.Task.IsCompleted || d is PhotoPick p && p.Result.Task.IsCompleted);
                    return _dialogs.LastOrDefault();
                }
            }
        }

        /// <summary>A tab's name: its title, else its first page's title, else that page's type.</summary>
        private static string TabName(Page tab)
        {
            var root = (tab as NavigationPage)?.RootPage ?? tab;
            return !string.IsNullOrWhiteSpace(tab.Title) ? tab.Title : !string.IsNullOrWhiteSpace(root.Title) ? root.Title : root.GetType().Name;
        }

        private static IEnumerable<Element> Children(Element element) => ((IElementController)element).LogicalChildren;

        private static bool Visible(Element element) => !(element is VisualElement v) || v.IsVisible;

        private static string Name(Element element) => element.StyleId;

        /// <summary>The text a view shows, as the screen prints it; null for views that show no text.</summary>
        private static string Text(Element element)
        {
            switch (element)
            {
                case Label label:
                    var text = label.FormattedText?.ToString() ?? label.Text;
                    if (string.IsNullOrWhiteSpace(text)) return null;
                    return label.TextDecorations.HasFlag(TextDecorations.Strikethrough) ? $"~~{text.Trim()}~~" : text.Trim(); // struck through
                case Button button:
                    return $"[{(string.IsNullOrWhiteSpace(button.Text) ? Name(button) ?? "button" : button.Text.Trim())}]";
                case ImageButton imageButton:
                    return $"[{Name(imageButton) ?? "image button"}]";
                case SearchBar search:
                    return $"{{{search.Placeholder}: {search.Text}}}";
                case InputView input:
                    return $"{{{input.Placeholder ?? Name(input)}: {(input is Entry entry && entry.IsPassword && !string.IsNullOrEmpty(entry.Text) ? "****" : input.Text)}}}";
                case Switch toggle:
                    return $"({(toggle.IsToggled ? "on" : "off")}) {Name(toggle)}".TrimEnd();
                case CheckBox check:
                    return $"[{(check.IsChecked ? "x" : " ")}] {Name(check)}".TrimEnd();
                case ActivityIndicator busy:
                    return busy.IsRunning ? "(loading…)" : null;
                case ZXing.Net.Mobile.Forms.ZXingBarcodeImageView code: // the barcode made from its value, or why it could not be made
                    return code.BarcodeMatrix != null ? $"<barcode {code.BarcodeFormat} {code.BarcodeValue}: {code.BarcodeMatrix.Width}x{code.BarcodeMatrix.Height}>"
                        : code.EncodingError != null ? $"<barcode {code.BarcodeFormat} not made: {code.EncodingError.Message}>" : null;
                case WebView svg when svg.GetType().GetProperty("ImageName")?.GetValue(svg) is string picture && picture.Length > 0:
                    return $"<image {picture}>"; // a web view that shows a named picture (the app's SvgImage)
                case Xamarin.Forms.Maps.Pin pin: // a map's pin, as its marker's info window shows it
                    return $"<pin {pin.Label}: {pin.Address}>";
                case WebView web:
                    return $"<web {web.CurrentUrl ?? (web.Source as UrlWebViewSource)?.Url ?? (NativeControl(web) as Android.Webkit.WebView)?.Url}>";
                case ContentView video when NativeControl(video) is Android.Views.ViewGroup native && native.GetChildAt(0) is Android.Widget.VideoView player:
                    return $"<video {player.VideoUri}>"; // what the video view's native player was given (VideoView_Droid)
                case IndicatorView dots: // the carousel's dots, the current one filled
                    return dots.Count > (dots.HideSingle ? 1 : 0) ? string.Join(" ", Enumerable.Range(0, dots.Count).Select(i => i == dots.Position ? "●" : "○")) : null;
                default:
                    return null;
            }
        }

        private static readonly System.Runtime.CompilerServices.ConditionalWeakTable<View, object> _renderers =
            new System.Runtime.CompilerServices.ConditionalWeakTable<View, object>();

        /// <summary>
        /// For a view whose renderer the Android head exports (PDFWebView_Droid loads its page itself, VideoView_Droid plays its
        /// video): the renderer's native control. The renderer is made once for the view, as the phone's platform makes it.
        /// </summary>
        private static object NativeControl(View shown)
        {
            var renderer = _renderers.GetValue(shown, view =>
            {
                var export = AppDomain.CurrentDomain.GetAssemblies().Where(a => a.GetName().Name == "TelnoZa.Android")
                    .SelectMany(a => a.GetCustomAttributes(typeof(ExportRendererAttribute), false).Cast<ExportRendererAttribute>())
                    .FirstOrDefault(x => x.HandlerType == view.GetType());
                if (export == null) return null;
                var made = Activator.CreateInstance(export.TargetType, Android.App.Application.Context);
                made.GetType().GetMethod("SetElement").Invoke(made, new object[] { view });
                return made;
            });
            return renderer?.GetType().GetProperty("Control")?.GetValue(renderer);
        }

        private static IList ItemViews(Element element)
        {
            switch (element)
            {
                case ItemsView items:
                    return items.ItemViews.ToList();
                case ListView list:
                    return Children(list).ToList();
                case Layout<View> layout when BindableLayout.GetItemsSource(layout) != null:
                    return layout.Children.ToList();
                default:
                    return null;
            }
        }

        /// <summary>The name of the first picture an item shows, for items that show no text.</summary>
        private static string ImageName(Element item)
        {
            var source = Walk(item).Select(e => e.GetType().GetProperty("Source")?.GetValue(e)).FirstOrDefault(x => x is ImageSource);
            var name = source?.ToString();
            return string.IsNullOrWhiteSpace(name) ? null : $"<image {name.Split('/').Last()}>";
        }

        /// <summary>A picture from an address (a photo, a size table; not an app icon) shown outside lists, by its name.</summary>
        private static string Picture(Element element) =>
            element is View && !(element is Layout) && element.GetType().GetProperty("Source")?.GetValue(element) is UriImageSource source && source.Uri != null
                ? $"<image {source.Uri.ToString().Split('/').Last()}>" : null;

        private void Write(Element element, StringBuilder text, string indent, ListCounter lists)
        {
            if (!Visible(element)) return;
            if (element is ActivityIndicator busyIndicator && !busyIndicator.IsRunning) return;
            var own = Text(element) ?? (lists.InItem == 0 ? Picture(element) : null);
            if (own != null) text.AppendLine(indent + own);
            var items = ItemViews(element);
            if (items != null)
            {
                lists.Lists++;
                var header = Name(element);
                if (header != null && lists.Lists > 1) text.AppendLine($"{indent}<{header}>");
                var itemSet = new HashSet<object>(items.Cast<object>());
                var n = 0;
                foreach (var child in Children(element))
                {
                    if (itemSet.Contains(child))
                    {
                        if (!Visible(child)) continue;
                        n++;
                        var item = new StringBuilder();
                        lists.InItem++;
                        Write(child, item, "", lists);
                        lists.InItem--;
                        if (item.Length == 0) item.Append(ImageName(child) ?? "(no text)");
                        var lines = item.ToString().TrimEnd().Split('\n');
                        text.AppendLine($"{indent}{n}. {lines[0].TrimEnd()}");
                        foreach (var line in lines.Skip(1)) text.AppendLine($"{indent}   {line.TrimEnd()}");
                    }
                    else
                    {
                        Write(child, text, indent, lists);
                    }
                }
                return;
            }
            foreach (var child in Children(element)) Write(child, text, indent, lists);
        }

        private static IEnumerable<Element> Walk(Element root)
        {
            if (!Visible(root)) yield break;
            yield return root;
            foreach (var child in Children(root))
            {
                foreach (var e in Walk(child)) yield return e;
            }
        }

        private Element Find(string what, Func<Element, bool> filter = null)
        {
            var candidates = Walk(ActiveRoot).Where(e => filter == null || filter(e)).ToList();
            bool Matches(Element e, Func<string, bool> test) =>
                (Name(e) != null && test(Name(e))) || (Text(e) is string t && (test(t) || test(t.Trim('[', ']')))) ||
                (e is InputView input && input.Placeholder != null && test(input.Placeholder)) ||
                (e.GetType().GetProperty("Source")?.GetValue(e) is ImageSource picture && picture.ToString() is string source && test(source.Split('/').Last())); // a picture (Image, CachedImage) by its file name
            return candidates.FirstOrDefault(e => Matches(e, s => string.Equals(s, what, StringComparison.OrdinalIgnoreCase)))
                ?? candidates.FirstOrDefault(e => Matches(e, s => s.IndexOf(what, StringComparison.OrdinalIgnoreCase) >= 0))
                ?? throw new InvalidOperationException($"nothing called \"{what}\" on the screen");
        }

        private void Tap(string what)
        {
            var element = Find(what);
            // What a finger touches has been laid out: it has a size, if only 0 (nothing is measured here).
            if (element is VisualElement shown && (shown.Width < 0 || shown.Height < 0))
                shown.Layout(new Rectangle(shown.X, shown.Y, Math.Max(shown.Width, 0), Math.Max(shown.Height, 0)));
            // A tap on a disabled button ends the command with a reported error here, where a real
            // device simply ignores the touch.
            if ((element is Button || element is ImageButton) && !((VisualElement)element).IsEnabled)
                throw new InvalidOperationException($"\"{what}\" is disabled");
            for (var e = element; e != null && !(e is Page); e = e.Parent)
            {
                if (TryTap(e)) return;
                if (IsItem(e, out var owner))
                {
                    SelectItem(owner, e);
                    return;
                }
            }
            throw new InvalidOperationException($"\"{what}\" does not react to a tap");
        }

        private static bool TryTap(Element e)
        {
            switch (e)
            {
                case Button button when button.IsEnabled:
                    ((IButtonController)button).SendClicked();
                    return true;
                case ImageButton imageButton when imageButton.IsEnabled:
                    ((IButtonController)imageButton).SendClicked();
                    return true;
                case CheckBox check when check.IsEnabled:
                    check.IsChecked = !check.IsChecked;
                    return true;
                case Switch toggle when toggle.IsEnabled:
                    toggle.IsToggled = !toggle.IsToggled;
                    return true;
            }
            if (e is View view)
            {
                // Only the first tap recognizer fires, and its NumberOfTapsRequired is not read,
                // so a recognizer that wants two taps fires on one. Xamarin.Forms on a device does
                // not fire such a recognizer on a single tap.
                var tap = view.GestureRecognizers.OfType<TapGestureRecognizer>().FirstOrDefault();
                if (tap != null)
                {
                    tap.SendTapped(view);
                    return true;
                }
                if (Xamarin.CommunityToolkit.Effects.TouchEffect.IsTouchable(view))
                {
                    return Xamarin.CommunityToolkit.Effects.TouchEffect.SendTapped(view);
                }
            }
            return false;
        }

        private static bool IsItem(Element e, out Element owner)
        {
            owner = e.Parent;
            var items = owner == null ? null : ItemViews(owner);
            return items != null && (items.Contains(e) || owner is ListView);
        }

        private static void SelectItem(Element owner, Element item)
        {
            var data = item.BindingContext;
            switch (owner)
            {
                case ListView list:
                    list.SendItemTapped(data);
                    return;
                case SelectableItemsView selectable when selectable.SelectionMode != SelectionMode.None:
                    selectable.SelectedItem = data;
                    return;
                case CarouselView carousel:
                    carousel.CurrentItem = data;
                    return;
            }
            var tappable = Walk(item).FirstOrDefault(TryTap);
            if (tappable == null) throw new InvalidOperationException("the item does not react to a tap");
        }

        private void Select(string args)
        {
            var parts = args.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            var number = int.Parse(parts[parts.Length - 1]);
            var lists = Walk(ActiveRoot).Where(e => ItemViews(e) != null).ToList();
            var owner = parts.Length > 1
                ? lists.FirstOrDefault(e => string.Equals(Name(e), parts[0], StringComparison.OrdinalIgnoreCase))
                : lists.FirstOrDefault(e => ItemViews(e).Cast<Element>().Any(Visible));
            if (owner == null) throw new InvalidOperationException("no list on the screen" + (parts.Length > 1 ? $" called \"{parts[0]}\"" : ""));
            var items = ItemViews(owner).Cast<Element>().Where(Visible).ToList();
            if (number < 1 || number > items.Count) throw new InvalidOperationException($"the list has {items.Count} items");
            SelectItem(owner, items[number - 1]);
        }

        /// <summary>Scrolls the list on the screen (the named one where there are several) to its end.</summary>
        private void Scroll(string name)
        {
            var lists = Walk(ActiveRoot).Where(e => ItemViews(e) != null).ToList();
            var owner = name.Length > 0
                ? lists.FirstOrDefault(e => string.Equals(Name(e), name, StringComparison.OrdinalIgnoreCase))
                : lists.FirstOrDefault(e => ItemViews(e).Cast<Element>().Any(Visible));
            if (!(owner is ItemsView items)) throw new InvalidOperationException("no list to scroll on the screen" + (name.Length > 0 ? $" called \"{name}\"" : ""));
            // The event is raised whatever the view's RemainingItemsThreshold is, even at its
            // default of -1, with which Xamarin.Forms on a device never raises it. No scroll
            // position changes and no Scrolled event is raised.
            items.SendRemainingItemsThresholdReached();
        }

        /// <summary>Pulls the refresh view on the screen (the named one where there are several) down, as a pull to refresh.</summary>
        private void Refresh(string name)
        {
            var views = Walk(ActiveRoot).OfType<RefreshView>().ToList();
            var pulled = name.Length > 0 ? views.FirstOrDefault(v => string.Equals(Name(v), name, StringComparison.OrdinalIgnoreCase)) : views.FirstOrDefault();
            if (pulled == null) throw new InvalidOperationException("no refresh view on the screen" + (name.Length > 0 ? $" called \"{name}\"" : ""));
            if (pulled.IsEnabled) pulled.IsRefreshing = true;
        }

        private void Type(string args)
        {
            // Fields are found whether or not they are enabled or read-only, so text goes into
            // fields that a keyboard on a device could not reach.
            var inputs = Walk(ActiveRoot).OfType<InputView>().ToList();
            // The longest name or placeholder that starts the arguments names the field; the rest is the text.
            var match = inputs
                .SelectMany(i => new[] { Name(i), i.Placeholder }.Where(n => !string.IsNullOrEmpty(n)).Select(n => (Input: i, Key: n)))
                .Where(x => args.StartsWith(x.Key + " ", StringComparison.OrdinalIgnoreCase) || string.Equals(args, x.Key, StringComparison.OrdinalIgnoreCase))
                .OrderByDescending(x => x.Key.Length)
                .FirstOrDefault();
            if (match.Input == null && TypeIntoSlider(args)) return;
            if (match.Input == null) throw new InvalidOperationException("no field with that name or placeholder on the screen");
            var input = match.Input;
            input.Focus();
            // As a user does, what the field holds is deleted first, then the new text goes in.
            if (!string.IsNullOrEmpty(input.Text)) input.Text = string.Empty;
            // The whole text goes in with one assignment, so TextChanged is raised once for it
            // (plus once for the clearing above), where typing on a device raises it for each
            // character.
            input.Text = args.Length > match.Key.Length ? args.Substring(match.Key.Length + 1) : string.Empty;
            input.Unfocus();
            switch (input)
            {
                case SearchBar search:
                    search.OnSearchButtonPressed();
                    break;
                case Entry entry:
                    // Completed is raised after every typing, as if the return key were pressed
                    // each time. On a device it is raised only when the user presses that key.
                    entry.SendCompleted();
                    break;
            }
        }

        /// <summary>
        /// "type &lt;slider&gt; &lt;n&gt; [&lt;n&gt;]": a drawn slider (a touchable SKCanvasView named by x:Name or its type) is dragged to
        /// the values, its thumbs (its two-way number properties) in order: the finger presses on the thumb, moves to the place
        /// of the value and is lifted. The track runs between the slider's limits (its other number properties, the least
        /// first), from half the slider's height to half of it before its end; what the values become is the slider's doing.
        /// </summary>
        private bool TypeIntoSlider(string args)
        {
            var slider = Walk(ActiveRoot).OfType<SkiaSharp.Views.Forms.SKCanvasView>().Where(v => v.EnableTouchEvents)
                .FirstOrDefault(v => new[] { Name(v), v.GetType().Name }.Any(n => n != null && args.StartsWith(n + " ", StringComparison.OrdinalIgnoreCase)));
            if (slider == null) return false;
            var values = args.Split(' ', StringSplitOptions.RemoveEmptyEntries).Skip(1).Select(x => double.Parse(x, System.Globalization.CultureInfo.InvariantCulture)).ToList();
            var numbers = slider.GetType().GetFields(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Static)
                .Select(f => f.GetValue(null)).OfType<BindableProperty>().Where(p => p.ReturnType == typeof(double)).ToList();
            var thumbs = numbers.Where(p => p.DefaultBindingMode == BindingMode.TwoWay).ToList();
            var limits = numbers.Except(thumbs).Select(p => (double)slider.GetValue(p)).ToList();
            if (values.Count == 0 || values.Count > thumbs.Count) throw new InvalidOperationException($"the slider takes {thumbs.Count} number(s)");
            var size = slider.CanvasSize;
            if (size.IsEmpty) throw new InvalidOperationException("the slider is not drawn yet");
            float Place(double value) =>
                size.Height / 2 + (float)(limits[1] > limits[0] ? (value - limits[0]) / (limits[1] - limits[0]) : 0) * (size.Width - size.Height);
            var renderer = CanvasRenderer.For(slider);
            for (var i = 0; i < values.Count; i++)
            {
                var from = Place((double)slider.GetValue(thumbs[i]));
                var to = Place(values[i]);
                renderer.Touch(Android.Views.MotionEventActions.Down, from, size.Height / 2);
                renderer.Touch(Android.Views.MotionEventActions.Move, to, size.Height / 2);
                renderer.Touch(Android.Views.MotionEventActions.Up, to, size.Height / 2);
            }
            return true;
        }

        private void SelectTab(string title)
        {
            var all = Tabs.ToList();
            if (all.Count == 0) throw new InvalidOperationException("no tabs on the screen");
            foreach (var tabs in all)
            {
                var tab = tabs.Children.FirstOrDefault(c => string.Equals(TabName(c), title, StringComparison.OrdinalIgnoreCase))
                    ?? tabs.Children.FirstOrDefault(c => string.Equals(((c as NavigationPage)?.RootPage ?? c).GetType().Name, title, StringComparison.OrdinalIgnoreCase));
                if (tab == null) continue;
                tabs.CurrentPage = tab;
                return;
            }
            throw new InvalidOperationException($"no tab \"{title}\"");
        }

        private void Back()
        {
            if (OpenDialog is object dialog)
            {
                if (dialog is AlertArguments alert) alert.SetResult(false);
                else if (dialog is PhotoPick pick) pick.Result.SetResult(null);
                else ((ActionSheetArguments)dialog).SetResult(((ActionSheetArguments)dialog).Cancel);
                return;
            }
            _activity.OnBackPressed();
        }

        private void Answer(string button)
        {
            switch (OpenDialog)
            {
                case AlertArguments alert when string.Equals(button, alert.Accept, StringComparison.OrdinalIgnoreCase):
                    alert.SetResult(true);
                    break;
                case AlertArguments alert when string.Equals(button, alert.Cancel, StringComparison.OrdinalIgnoreCase):
                    alert.SetResult(false);
                    break;
                case ActionSheetArguments sheet:
                    var choice = sheet.Buttons.Concat(new[] { sheet.Destruction, sheet.Cancel })
                        .FirstOrDefault(b => string.Equals(b, button, StringComparison.OrdinalIgnoreCase))
                        ?? throw new InvalidOperationException($"no button \"{button}\"");
                    sheet.SetResult(choice);
                    break;
                case PhotoPick pick:
                    if (!System.IO.File.Exists(button)) throw new InvalidOperationException($"no file \"{button}\"");
                    pick.Result.SetResult(button);
                    break;
                case null:
                    throw new InvalidOperationException("no alert is open");
                default:
                    throw new InvalidOperationException($"no button \"{button}\"");
            }
        }

        private void Url(string address)
        {
            var web = Walk(ActiveRoot).OfType<WebView>().FirstOrDefault() ?? throw new InvalidOperationException("no web page on the screen");
            var source = new UrlWebViewSource { Url = address };
            // Only the navigation events are raised: nothing is loaded, the view's Source is left
            // as it was, and the result is always Success, where a device's WebView loads the
            // address and reports how the load went.
            if (web.SendNavigating(new WebNavigatingEventArgs(WebNavigationEvent.NewPage, source, address)))
            {
                web.SendNavigated(new WebNavigatedEventArgs(WebNavigationEvent.NewPage, source, address, WebNavigationResult.Success));
            }
        }
    }
}

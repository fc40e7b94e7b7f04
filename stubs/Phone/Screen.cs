// The phone's screen: which pages are shown (popup, else modal, else the navigation page's current
// page, else MainPage; they get Appearing and Disappearing as they come and go, and their elements
// the renderers the app exports), the screen as numbered lines of text, and the user's taps and typing.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Text;
using System.Text.RegularExpressions;
using MotionEvent = Android.Views.MotionEvent;
using MotionEventActions = Android.Views.MotionEventActions;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using FormsApplication = Xamarin.Forms.Application;

namespace StandIn
{
    public sealed partial class Phone
    {
        static readonly object NoRenderer = new object();
        readonly List<Element> shown = new List<Element>();
        readonly List<string> lines = new List<string>();
        readonly List<Page> appeared = new List<Page>();
        readonly Dictionary<Element, (Element List, object Item, Cell Cell, int Group, int Index)> items = new Dictionary<Element, (Element, object, Cell, int, int)>();
        readonly ConditionalWeakTable<VisualElement, object> renderers = new ConditionalWeakTable<VisualElement, object>();
        readonly ConditionalWeakTable<ItemsView, Dictionary<object, View>> itemViews = new ConditionalWeakTable<ItemsView, Dictionary<object, View>>();
        readonly ConditionalWeakTable<Cell, object> cellsShown = new ConditionalWeakTable<Cell, object>();
        readonly ConditionalWeakTable<VisualElement, object> focusable = new ConditionalWeakTable<VisualElement, object>();
        DatePicker openDate;

        static Rectangle ScreenBounds => new Rectangle(Point.Zero, Device.Info.ScaledScreenSize);

        static List<Page> Popups()
        {
            var navigation = Type.GetType("Rg.Plugins.Popup.Services.PopupNavigation, Rg.Plugins.Popup")?.GetProperty("Instance")?.GetValue(null);
            return (navigation?.GetType().GetProperty("PopupStack")?.GetValue(navigation) as IEnumerable<Page>)?.ToList() ?? new List<Page>();
        }

        /// <summary>The main page or top modal and the pages inside it down to the current one, then the popups.</summary>
        static List<Page> VisiblePages()
        {
            var pages = new List<Page>();
            var main = FormsApplication.Current?.MainPage;
            if (main != null)
            {
                var modals = main.Navigation.ModalStack;
                for (var page = modals.Count > 0 ? modals[modals.Count - 1] : main; page != null && !pages.Contains(page);
                     page = (page as IPageContainer<Page>)?.CurrentPage ?? (page as FlyoutPage)?.Detail)
                    pages.Add(page);
            }
            pages.AddRange(Popups());
            return pages;
        }

        /// <summary>Pages that went away disappear, new ones are laid out on the screen and appear; true if any did.</summary>
        bool UpdateShown()
        {
            if (activity == null || activity.IsStopped) return false;
            var now = VisiblePages();
            var gone = appeared.Where(p => !now.Contains(p)).ToList();
            var come = now.Where(p => !appeared.Contains(p)).ToList();
            foreach (var page in gone)
            {
                appeared.Remove(page);
                Guard(page.SendDisappearing);
            }
            foreach (var page in come)
            {
                appeared.Add(page);
                Guard(() =>
                {
                    Attach(page);
                    page.Layout(ScreenBounds);
                    page.SendAppearing();
                });
            }
            foreach (var page in now) Guard(() => Attach(page));
            return gone.Count + come.Count > 0 || MainQueue.Current?.Count > 0;
        }

        static void Guard(Action action)
        {
            try { action(); }
            catch (Exception e) { Console.WriteLine("[phone] crash: " + e); }
        }

        void PrintScreen()
        {
            shown.Clear();
            lines.Clear();
            items.Clear();
            if (activity.IsFinishing) { Console.WriteLine("(home screen: the app is closed)"); return; }
            if (activity.IsStopped) { Console.WriteLine("(home screen: the app is in the background)"); return; }
            var pages = VisiblePages();
            if (pages.Count == 0) { Console.WriteLine("(no page)"); return; }
            var popups = Popups();
            var top = pages[pages.Count - 1];
            var kind = popups.Contains(top) ? " (popup)" : FormsApplication.Current.MainPage.Navigation.ModalStack.Contains(pages[0]) ? " (modal)" : "";
            var screen = new StringBuilder($"== {top.GetType().Name}{(string.IsNullOrEmpty(top.Title) ? "" : " \"" + top.Title + "\"")}{kind} ==\n");
            int depth = 0;
            if (kind == " (popup)") { Add(screen, top, "outside the popup", 0); depth = 1; }
            foreach (var child in top.LogicalChildren) Walk(child, depth, screen);
            if (dialogs.Count > 0)
            {
                var dialog = dialogs[^1];
                screen.Append("[dialog] ").AppendLine(dialog.Title);
                if (!string.IsNullOrEmpty(dialog.Message)) screen.Append("  ").AppendLine(OneLine(dialog.Message));
                for (int i = 0; i < dialog.Buttons.Length; i++) screen.Append($"  {shown.Count + i + 1} button \"{dialog.Buttons[i]}\"\n");
            }
            Console.Write(screen.ToString());
        }

        void Add(StringBuilder screen, Element element, string line, int depth)
        {
            shown.Add(element);
            lines.Add(line);
            screen.Append(' ', depth * 2).Append(shown.Count).Append(' ').AppendLine(line);
        }

        void Walk(Element element, int depth, StringBuilder screen)
        {
            // A view with Opacity 0 counts as hidden here, so it is neither listed nor tappable.
            // On Android a fully transparent view still takes touches. The one exception is the
            // date picker the app has focused.
            if (element is VisualElement visual && (!visual.IsVisible || visual.Opacity <= 0) && element != openDate) return;
            var line = Describe(element);
            if (line != null) Add(screen, element, line, depth++);
            if (IsLeaf(element)) return;
            foreach (var child in Children(element)) Walk(child, depth, screen);
        }

        /// <summary>What the platform does for a shown element: it is platform-enabled (so pending alerts
        /// go out and layout measures it), gets its exported renderer, and a list row appears.</summary>
        void Attach(Element element)
        {
            if (element is VisualElement visual)
            {
                // A picker's renderer opens its dialog when the app focuses it (also a hidden one).
                if ((visual is Picker || visual is DatePicker) && !focusable.TryGetValue(visual, out _))
                {
                    focusable.Add(visual, NoRenderer);
                    visual.FocusChangeRequested += OpenPicker;
                }
                // A hidden element gets no renderer and is not platform-enabled, and its children
                // are not attached until it is visible on a later update. Xamarin.Forms on Android
                // creates renderers for hidden elements too and only sets their native views'
                // visibility.
                if (!visual.IsVisible) return;
                visual.IsPlatformEnabled = true;
                if (!renderers.TryGetValue(visual, out _))
                {
                    object renderer = NoRenderer;
                    Guard(() => renderer = Xamarin.Forms.Platform.Android.Platform.CreateRendererWithContext(visual, activity) ?? NoRenderer);
                    renderers.AddOrUpdate(visual, renderer);
                }
            }
            if (element is Cell cell && items.TryGetValue(cell, out var row) && row.List is ListView list && !cellsShown.TryGetValue(cell, out _))
            {
                cellsShown.Add(cell, NoRenderer);
                // Each ListView row gets ItemAppearing once, when first attached, and never
                // ItemDisappearing. Every row counts as on screen at once, whereas a real ListView
                // raises both events as rows scroll in and out or are removed.
                Guard(() => list.SendCellAppearing(cell));
            }
            if (IsLeaf(element)) return;
            foreach (var child in Children(element).ToList()) Attach(child);
        }

        /// <summary>A picker's list shows as a dialog; a date picker comes on the screen (even a hidden one) to type the date in.</summary>
        void OpenPicker(object sender, VisualElement.FocusRequestArgs args)
        {
            args.Result = true;
            if (!args.Focus) return;
            if (sender is Picker picker) Show(new Dialog(picker));
            else openDate = (DatePicker)sender;
        }

        IEnumerable<Element> Children(Element element)
        {
            switch (element)
            {
                case ViewCell cell: return cell.View == null ? Enumerable.Empty<Element>() : new[] { cell.View };
                case ListView list: return ListChildren(list);
                case ItemsView view: return ItemsChildren(view);
                default: return element.LogicalChildren;
            }
        }

        List<Element> ListChildren(ListView list)
        {
            var children = new List<Element>();
            if (list.HeaderElement != null) children.Add(list.HeaderElement);
            var rows = ((ITemplatedItemsView<Cell>)list).TemplatedItems;
            if (list.IsGroupingEnabled)
                for (int g = 0; g < rows.Count; g++)
                {
                    var group = rows.GetGroup(g);
                    if (group.HeaderContent != null) children.Add(group.HeaderContent);
                    for (int i = 0; i < group.Count; i++) children.Add(Row(list, group[i], group[i].BindingContext, g, i));
                }
            else
                for (int i = 0; i < rows.Count; i++) children.Add(Row(list, rows[i], rows[i].BindingContext, -1, i));
            if (list.FooterElement != null) children.Add(list.FooterElement);
            return children;
        }

        Element Row(Element list, Element row, object item, int group, int index)
        {
            items[row] = (list, item, row as Cell, group, index);
            return row;
        }

        /// <summary>Each item of ItemsSource made from the ItemTemplate (kept for the next screen), with its BindingContext.</summary>
        List<Element> ItemsChildren(ItemsView view)
        {
            var children = new List<Element>();
            // Every item of ItemsSource gets its own view, kept for later screens. A
            // CollectionView on a device realizes views only for items near the visible area and
            // recycles them as it scrolls.
            var made = itemViews.GetOrCreateValue(view);
            View Make(object key, DataTemplate template, object context)
            {
                if (!made.TryGetValue(key, out var v))
                {
                    if (template is DataTemplateSelector selector) template = selector.SelectTemplate(context, view);
                    v = template?.CreateContent() as View ?? new Label { Text = context?.ToString() };
                    v.Parent = view;
                    v.BindingContext = context;
                    made[key] = v;
                }
                return v;
            }
            if (view is StructuredItemsView structured && structured.Header is View header) children.Add(header);
            var source = view.ItemsSource?.Cast<object>().ToList() ?? new List<object>();
            if (source.Count == 0 && view.EmptyView is View empty) children.Add(empty);
            int index = 0;
            foreach (var entry in source)
            {
                if (view is GroupableItemsView groupable && groupable.IsGrouped && entry is IEnumerable group)
                {
                    if (groupable.GroupHeaderTemplate != null) children.Add(Make(Tuple.Create(entry), groupable.GroupHeaderTemplate, entry));
                    foreach (var item in group) children.Add(Row(view, Make(item, view.ItemTemplate, item), item, -1, index++));
                }
                else children.Add(Row(view, Make(entry, view.ItemTemplate, entry), entry, -1, index++));
            }
            if (view is StructuredItemsView withFooter && withFooter.Footer is View footer) children.Add(footer);
            return children;
        }

        static bool IsLeaf(Element e) =>
            e is Label || e is InputView || e is Button || e is Image || e is ImageButton || e is Switch || e is CheckBox || e is Picker
            || e is DatePicker || e is TimePicker || e is WebView || e.GetType().GetMethod("SendClicked", Type.EmptyTypes) != null;

        string Describe(Element e)
        {
            string line = e switch
            {
                Label l => $"label \"{OneLine(l.FormattedText != null ? string.Concat(l.FormattedText.Spans.Select(s => s.Text)) : l.Text)}\"",
                Button b => $"button \"{b.Text}\"",
                Entry en => $"entry \"{en.Placeholder}\" = \"{(en.IsPassword ? new string('*', en.Text?.Length ?? 0) : en.Text)}\"",
                Editor ed => $"editor \"{ed.Placeholder}\" = \"{OneLine(ed.Text)}\"",
                SearchBar sb => $"search \"{sb.Placeholder}\" = \"{sb.Text}\"",
                Switch sw => "switch " + (sw.IsToggled ? "on" : "off"),
                CheckBox cb => "checkbox " + (cb.IsChecked ? "[x]" : "[ ]"),
                RadioButton rb => "radio " + (rb.IsChecked ? "(*)" : "( )") + (rb.Content is string s ? $" \"{s}\"" : ""),
                Picker p => $"picker \"{p.Title}\" = \"{(p.SelectedIndex >= 0 && p.SelectedIndex < p.Items.Count ? p.Items[p.SelectedIndex] : "")}\"",
                DatePicker d => "date " + d.Date.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture),
                TimePicker t => "time " + t.Time,
                WebView w => "web " + (w.Source is UrlWebViewSource u ? u.Url : w.Source is HtmlWebViewSource h ? $"\"{Shorten(Regex.Replace(h.Html ?? "", "<[^>]*>", " "))}\"" : ""),
                Image i => "image " + Source(i.Source),
                ImageButton ib => "imagebutton " + Source(ib.Source),
                TextCell tc => $"\"{tc.Text}\"" + (string.IsNullOrEmpty(tc.Detail) ? "" : $" \"{tc.Detail}\""),
                ActivityIndicator a => a.IsRunning ? "busy" : null,
                _ => Other(e),
            };
            bool taps = e is View view && view.GestureRecognizers.OfType<TapGestureRecognizer>().Any();
            if (items.ContainsKey(e)) line = "item" + (line == null ? "" : " " + line);
            else if (line == null && taps) line = e.GetType().Name.ToLowerInvariant();
            if (line != null && e is VisualElement { IsEnabled: false } && (taps || e is InputView || e is Button || e.GetType().GetMethod("SendClicked", Type.EmptyTypes) != null))
                line += " (disabled)";
            return line;
        }

        /// <summary>Other views by their Text or Source, e.g. the app's IconView or RedCorners' ImageButton2.</summary>
        static string Other(Element e)
        {
            var name = e.GetType().Name.ToLowerInvariant();
            if (e.GetType().GetProperty("Text")?.GetValue(e) is string text) return $"{name} \"{OneLine(text)}\"";
            var source = e.GetType().GetProperty("Source");
            return source == null ? null : name + " " + Source(source.GetValue(e));
        }

        static string Source(object source) => source switch
        {
            null => "(none)",
            FileImageSource f => f.File,
            UriImageSource u => u.Uri?.ToString(),
            FontImageSource g => "glyph " + g.Glyph,
            ImageSource i => i.GetType().Name,
            _ => source.ToString(),
        };

        static string OneLine(string s) => Regex.Replace(s ?? "", @"\s*\n\s*", " / ");
        static string Shorten(string s) { s = Regex.Replace(s.Trim(), @"\s+", " "); return s.Length > 60 ? s.Substring(0, 60) + "..." : s; }

        void Tap(string what)
        {
            var dialog = dialogs.Count > 0 ? dialogs[^1] : null;
            Element target = null;
            if (what.StartsWith("\""))
            {
                var text = Unquote(what);
                int button = dialog == null ? -1 : Array.FindIndex(dialog.Buttons, b => string.Equals(b, text, StringComparison.OrdinalIgnoreCase));
                if (button >= 0) { dialog.Answer(button); return; }
                int at = lines.FindIndex(l => l.Contains("\"" + text + "\""));
                if (at < 0) at = lines.FindIndex(l => l.Contains(text, StringComparison.OrdinalIgnoreCase));
                if (at >= 0) target = shown[at];
            }
            else if (int.TryParse(what, out var n))
            {
                if (dialog != null && n > shown.Count && n <= shown.Count + dialog.Buttons.Length) { dialog.Answer(n - shown.Count - 1); return; }
                if (n >= 1 && n <= shown.Count) target = shown[n - 1];
            }
            if (dialog != null) Console.WriteLine("[phone] a dialog is open: tap one of its buttons, or back");
            else if (target == null) Console.WriteLine("[phone] there is nothing like that to tap");
            else Press(target);
        }

        /// <summary>The touch goes to the element's renderer, then to the element or the nearest one above
        /// it that takes taps, else to the first one inside it that does (what covers its area).</summary>
        void Press(Element target)
        {
            if (target is VisualElement visual && renderers.TryGetValue(visual, out var r) && r is IVisualElementRenderer renderer)
            {
                // Every press reaches the native view at point (0,0) with event time 0. A native
                // handler that checks where the finger landed sees the top-left corner, unlike a
                // device touch, which carries its real position and time.
                renderer.View.DispatchTouchEvent(MotionEvent.Obtain(0, 0, MotionEventActions.Down, 0, 0, 0));
                renderer.View.DispatchTouchEvent(MotionEvent.Obtain(0, 0, MotionEventActions.Up, 0, 0, 0));
            }
            for (var e = target; e != null && !(e is FormsApplication); e = e.Parent)
                if (TryPress(e)) return;
            if (!PressInside(target)) Console.WriteLine("[phone] nothing happens");
        }

        bool PressInside(Element element) => !IsLeaf(element) && Children(element)
            .Any(c => !(c is VisualElement v && (!v.IsVisible || v.Opacity <= 0)) && (TryPress(c) || PressInside(c)));

        bool TryPress(Element e)
        {
            if (e is VisualElement { IsEnabled: false } && !(e is Page)) { Console.WriteLine("[phone] it is disabled"); return true; }
            switch (e)
            {
                case Page page when Popups().Contains(page):
                    // A tap on anything inside a popup that nothing below handles ends up here as
                    // a background click. With Rg.Plugins.Popup on a device, only a touch outside
                    // the popup's content raises the background click.
                    page.GetType().GetMethod("SendBackgroundClick")?.Invoke(page, null);
                    return true;
                case Page _: return false;
                case Switch s: s.IsToggled = !s.IsToggled; return true;
                case CheckBox c: c.IsChecked = !c.IsChecked; return true;
                case RadioButton rb: rb.IsChecked = true; return true;
                case Picker p: Show(new Dialog(p)); return true;
                case InputView _: Console.WriteLine("[phone] type N text writes in it"); return true;
            }
            var click = e.GetType().GetMethod("SendClicked", Type.EmptyTypes);
            if (click != null) { Invoke(() => click.Invoke(e, null)); return true; }
            if (e is View view && view.GestureRecognizers.OfType<TapGestureRecognizer>().ToList() is { Count: > 0 } taps)
            {
                foreach (var tap in taps) tap.SendTapped(view);
                return true;
            }
            if (!items.TryGetValue(e, out var item)) return false;
            switch (item.List)
            {
                case ListView list:
                    if (item.Group >= 0) list.NotifyRowTapped(item.Group, item.Index, item.Cell);
                    else list.NotifyRowTapped(item.Index, item.Cell);
                    return true;
                case SelectableItemsView selectable when selectable.SelectionMode == SelectionMode.Single:
                    selectable.SelectedItem = item.Item;
                    return true;
                case SelectableItemsView selectable when selectable.SelectionMode == SelectionMode.Multiple:
                    if (!selectable.SelectedItems.Remove(item.Item)) selectable.SelectedItems.Add(item.Item);
                    return true;
            }
            return false;
        }

        static void Invoke(Action call)
        {
            try { call(); }
            catch (TargetInvocationException e) { ExceptionDispatchInfo.Throw(e.InnerException); }
        }

        /// <summary>The user pulls down the list on the screen: its pull-to-refresh runs (RefreshCommand).</summary>
        void Pull()
        {
            var list = shown.Select(e => { while (e != null && !(e is ListView)) e = e.Parent; return e as ListView; })
                .FirstOrDefault(l => l != null && l.IsPullToRefreshEnabled);
            if (list == null) Console.WriteLine("[phone] there is no list to pull down here");
            else ((IListViewController)list).SendRefreshing();
        }

        /// <summary>Writes text in field n; a closing \n presses the keyboard's enter key.</summary>
        void TypeIn(int n, string text)
        {
            var e = n >= 1 && n <= shown.Count ? shown[n - 1] : null;
            if (text.EndsWith("\\n") && (e is Entry || e is SearchBar) && e is VisualElement { IsEnabled: true })
            {
                TypeIn(n, text.Substring(0, text.Length - 2));
                if (e is Entry entered) entered.SendCompleted();
                else ((SearchBar)e).OnSearchButtonPressed();
                return;
            }
            switch (e)
            {
                case VisualElement { IsEnabled: false }: Console.WriteLine("[phone] it is disabled"); break;
                case Entry entry: entry.Text = text; break;
                case Editor editor: editor.Text = text; break;
                case SearchBar search: search.Text = text; break;
                case Picker picker when picker.Items.IndexOf(text) is var i && i >= 0: picker.SelectedIndex = i; break;
                case DatePicker date:
                    date.Date = DateTime.Parse(text, CultureInfo.InvariantCulture);
                    if (date == openDate) openDate = null;
                    break;
                case TimePicker time: time.Time = TimeSpan.Parse(text, CultureInfo.InvariantCulture); break;
                default: Console.WriteLine($"[phone] {n} takes no text"); break;
            }
        }
    }
}

// Stand-in for the phone's screen: reads the shown Xamarin.Forms page as a person sees it and fires what a finger would.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Device
{
    public class ScreenItem
    {
        public string Text;
        public Element Element;
        public Action Tap;
        public Action<string> Type;
        public Action Swipe;
        public override string ToString() => Text;
    }

    public static class Screen
    {
        public static List<ScreenItem> Read(Page page, object dialog)
        {
            var items = new List<ScreenItem>();
            if (dialog != null)
            {
                AddDialog(items, dialog);
                if (items.Count > 0)
                    return items;
            }
            if (page != null)
                Walk(page, items, 0);
            foreach (var item in items)
                item.Swipe = SwipeOf(item.Element);
            return items;
        }

        // A finger swipes a row leftwards, across most of the screen: the pan recognizer of the item or of the nearest view around it.
        static Action SwipeOf(Element e)
        {
            for (; e != null; e = e.Parent)
                if (e is View v && v.GestureRecognizers.OfType<PanGestureRecognizer>().Any())
                    return () =>
                    {
                        foreach (var pan in v.GestureRecognizers.OfType<PanGestureRecognizer>().ToList())
                        {
                            pan.SendPanStarted(v, 1);
                            // The whole swipe arrives as one pan update to 0.8 of the screen
                            // width, from a start point to an end point. A real drag in
                            // Xamarin.Forms sends a stream of running updates as the finger moves.
                            pan.SendPan(v, -0.8 * Xamarin.Forms.Device.Info.ScaledScreenSize.Width, 0, 1);
                            pan.SendPanCompleted(v, 1);
                        }
                    };
            return null;
        }

        static void AddDialog(List<ScreenItem> items, object dialog)
        {
            switch (dialog)
            {
                case AlertArguments a:
                    items.Add(new ScreenItem { Text = "dialog: " + a.Title + " - " + a.Message });
                    if (a.Accept != null)
                        items.Add(new ScreenItem { Text = "[button] " + a.Accept, Tap = () => a.SetResult(true) });
                    if (a.Cancel != null)
                        items.Add(new ScreenItem { Text = "[button] " + a.Cancel, Tap = () => a.SetResult(false) });
                    break;
                case ActionSheetArguments s:
                    items.Add(new ScreenItem { Text = "dialog: " + s.Title });
                    foreach (var b in (s.Buttons ?? new string[0]).Concat(new[] { s.Destruction, s.Cancel }).Where(b => b != null))
                        items.Add(new ScreenItem { Text = "[button] " + b, Tap = () => s.SetResult(b) });
                    break;
                case AndroidX.AppCompat.App.AlertDialog d:
                    items.Add(new ScreenItem { Text = "dialog: " + d.Title + " - " + d.Message });
                    foreach (var b in d.Buttons)
                        items.Add(new ScreenItem { Text = "[button] " + b.text, Tap = () => d.Click(b.which) });
                    break;
                case Android.App.DatePickerDialog d:
                    items.Add(new ScreenItem { Text = "dialog: date" });
                    // Android's UpdateDate takes a zero-based month, so the typed text
                    // "2024-03-05" becomes UpdateDate(2024, 2, 5).
                    items.Add(new ScreenItem { Text = "[date] " + d.Date.ToString("yyyy-MM-dd"), Type = t => { var date = DateTime.Parse(t); d.UpdateDate(date.Year, date.Month - 1, date.Day); } });
                    items.Add(new ScreenItem { Text = "[button] OK", Tap = d.Ok });
                    items.Add(new ScreenItem { Text = "[button] Cancel", Tap = d.Cancel });
                    break;
                case PromptArguments p:
                    string answer = p.InitialValue;
                    items.Add(new ScreenItem { Text = "dialog: " + p.Title + " - " + p.Message });
                    items.Add(new ScreenItem { Text = "[entry] " + p.Placeholder, Type = t => answer = t });
                    items.Add(new ScreenItem { Text = "[button] " + p.Accept, Tap = () => p.SetResult(answer) });
                    items.Add(new ScreenItem { Text = "[button] " + p.Cancel, Tap = () => p.SetResult(null) });
                    break;
            }
        }

        static bool Shown(Element e) => !(e is VisualElement v) || (v.IsVisible && v.Opacity > 0 && OnScreen(v));

        // A view laid out or moved wholly outside the screen (e.g. a parked side menu) is not seen.
        static bool OnScreen(VisualElement v)
        {
            if (v.Width <= 0 || v.Height <= 0)
                return true;
            double x = 0, y = 0;
            for (Element e = v; e is VisualElement ve && !(e is Page); e = e.Parent)
            {
                x += ve.X + ve.TranslationX;
                y += ve.Y + ve.TranslationY;
                if (e.Parent is ScrollView sv)
                {
                    x -= sv.ScrollX;
                    y -= sv.ScrollY;
                }
            }
            var screen = Xamarin.Forms.Device.Info.ScaledScreenSize;
            return x < screen.Width && y < screen.Height && x + v.Width > 0 && y + v.Height > 0;
        }

        static void Walk(Element e, List<ScreenItem> items, int depth)
        {
            if (e == null || !Shown(e) || depth > 60)
                return;
            Action tap = TapOf(e);
            string text = TextOf(e);
            if (text != null)
                items.Add(new ScreenItem { Text = text, Element = e, Tap = tap, Type = TypeOf(e) });
            else if (tap != null)
            {
                // a tappable container shows as the texts inside it, each of which taps it
                int first = items.Count;
                WalkChildren(e, items, depth);
                for (int i = first; i < items.Count; i++)
                    items[i].Tap ??= tap;
                if (first == items.Count)
                    items.Add(new ScreenItem { Text = "[tap] " + e.GetType().Name, Element = e, Tap = tap });
                return;
            }
            WalkChildren(e, items, depth);
        }

        static void WalkChildren(Element e, List<ScreenItem> items, int depth)
        {
            switch (e)
            {
                case ListView lv:
                    WalkList(lv, items, depth);
                    return;
                case ItemsView iv:
                    WalkItems(iv, items, depth);
                    return;
                case Gem2Go.MapViewRender map:
                    // the map renderer draws the pins as markers; a marker tap calls PinClick
                    foreach (var pin in map.pinData ?? new List<Gem2Go.mapViewDataPin>())
                        items.Add(new ScreenItem { Text = "[pin] " + pin.PinTitle, Element = map, Tap = () => map.PinClick?.Invoke(map, pin.ClickActionData) });
                    return;
                case View v when (Xamarin.Forms.Platform.Android.Platform.GetRenderer(v) as Xamarin.Forms.Platform.Android.ViewRenderer<View, Android.Views.View>)?.Control is Com.Wikitude.Architect.ArchitectView ar:
                    // the AR camera shows the points the app assigned as markers; a tap on one picks it
                    for (int i = 0; ar.IsResumed && i < ar.Markers.Count; i++)
                    {
                        int marker = i;
                        items.Add(new ScreenItem { Text = "[marker] " + ar.Markers[i], Element = v, Tap = () => ar.SelectMarker(marker) });
                    }
                    return;
                case TableView tv:
                    foreach (var section in tv.Root)
                        foreach (var cell in section)
                            WalkCell(cell, items, depth, null);
                    return;
            }
            var children = ((IElementController)e).LogicalChildren.ToList();
            for (int i = 0; i < children.Count; i++)
                if (!children.Skip(i + 1).Any(later => Covers(later, children[i])))
                    Walk(children[i], items, depth + 1);
        }

        // A later sibling is drawn above: when it is opaque and wholly over a view, that view is not seen.
        static bool Covers(Element later, Element e)
        {
            if (!(later is VisualElement top) || !(e is VisualElement v) || !(e.Parent is Layout) || !Shown(top) || top.Opacity < 1 || top.BackgroundColor.A < 1 || top.Width <= 0 || top.Height <= 0)
                return false;
            double tx = top.X + top.TranslationX, ty = top.Y + top.TranslationY, vx = v.X + v.TranslationX, vy = v.Y + v.TranslationY;
            return tx <= vx && ty <= vy && tx + top.Width >= vx + v.Width && ty + top.Height >= vy + v.Height;
        }

        static void WalkList(ListView lv, List<ScreenItem> items, int depth)
        {
            if (lv.Header is Element h)
                Walk(h, items, depth + 1);
            var cells = ((ITemplatedItemsView<Cell>)lv).TemplatedItems;
            if (lv.IsGroupingEnabled)
            {
                for (int g = 0; g < cells.Count; g++)
                {
                    var group = cells.GetGroup(g);
                    if (group.HeaderContent != null)
                        WalkCell(group.HeaderContent, items, depth, null);
                    for (int i = 0; i < group.Count; i++)
                    {
                        int gi = g, ii = i;
                        var cell = group[i];
                        WalkCell(cell, items, depth, () => lv.NotifyRowTapped(gi, ii, cell));
                    }
                }
            }
            else
            {
                for (int i = 0; i < cells.Count; i++)
                {
                    int ii = i;
                    var cell = cells[i];
                    WalkCell(cell, items, depth, () => lv.NotifyRowTapped(ii, cell));
                }
            }
            if (lv.Footer is Element f)
                Walk(f, items, depth + 1);
        }

        static readonly System.Runtime.CompilerServices.ConditionalWeakTable<object, View> made = new System.Runtime.CompilerServices.ConditionalWeakTable<object, View>();

        static void WalkItems(ItemsView iv, List<ScreenItem> items, int depth)
        {
            if (iv.ItemsSource == null)
                return;
            bool grouped = iv is GroupableItemsView g && g.IsGrouped;
            foreach (var entry in iv.ItemsSource.Cast<object>().ToList())
                if (grouped && entry is IEnumerable group)
                {
                    WalkItem(iv, ((GroupableItemsView)iv).GroupHeaderTemplate, group, false, items, depth);
                    foreach (var item in group.Cast<object>().ToList())
                        WalkItem(iv, iv.ItemTemplate, item, true, items, depth);
                }
                else
                    WalkItem(iv, iv.ItemTemplate, entry, true, items, depth);
        }

        static void WalkItem(ItemsView iv, DataTemplate itemTemplate, object item, bool selectable, List<ScreenItem> items, int depth)
        {
            if (itemTemplate == null && !selectable)
                return;
            var template = itemTemplate is DataTemplateSelector sel ? sel.SelectTemplate(item, iv) : itemTemplate;
            View view;
            // Each item's view is built once and kept in the weak table for as long as the item
            // object lives. Later reads therefore see the same view, with the text or toggles set
            // by earlier taps.
            if (!made.TryGetValue(item, out view))
            {
                view = template?.CreateContent() as View ?? new Label { Text = item?.ToString() };
                view.BindingContext = item;
                view.Parent = iv;
                made.Add(item, view);
            }
            Action tap = null;
            if (selectable && iv is SelectableItemsView s && s.SelectionMode != SelectionMode.None)
                tap = () => s.SelectedItem = item;
            int first = items.Count;
            Walk(view, items, depth + 1);
            for (int i = first; i < items.Count; i++)
                items[i].Tap ??= tap;
        }

        static void WalkCell(Cell cell, List<ScreenItem> items, int depth, Action tap)
        {
            int first = items.Count;
            switch (cell)
            {
                case ViewCell vc:
                    Walk(vc.View, items, depth + 1);
                    break;
                case TextCell tc:
                    items.Add(new ScreenItem { Text = string.Join(" - ", new[] { tc.Text, tc.Detail }.Where(t => !string.IsNullOrEmpty(t))), Element = tc });
                    break;
                case SwitchCell sc:
                    items.Add(new ScreenItem { Text = "[switch " + (sc.On ? "on" : "off") + "] " + sc.Text, Element = sc, Tap = () => sc.On = !sc.On });
                    break;
                case EntryCell ec:
                    items.Add(new ScreenItem { Text = "[entry] " + ec.Label + ": " + ec.Text, Element = ec, Type = t => ec.Text = t });
                    break;
            }
            for (int i = first; i < items.Count; i++)
                items[i].Tap ??= tap;
        }

        static string TextOf(Element e)
        {
            switch (e)
            {
                case Label l:
                    var t = l.FormattedText != null ? string.Concat(l.FormattedText.Spans.Select(s => s.Text)) : l.Text;
                    return string.IsNullOrWhiteSpace(t) ? null : Flat(t);
                case Button b:
                    return "[button] " + Flat(b.Text ?? (b.ImageSource != null ? Source(b.ImageSource) : ""));
                case ImageButton ib:
                    return "[button] " + Source(ib.Source);
                case Entry en:
                    return "[entry] " + (string.IsNullOrEmpty(en.Text) ? "(" + en.Placeholder + ")" : (en.IsPassword ? "***" : en.Text));
                case Editor ed:
                    return "[editor] " + (string.IsNullOrEmpty(ed.Text) ? "(" + ed.Placeholder + ")" : Flat(ed.Text));
                case SearchBar sb:
                    return "[search] " + (string.IsNullOrEmpty(sb.Text) ? "(" + sb.Placeholder + ")" : sb.Text);
                case Switch sw:
                    return "[switch " + (sw.IsToggled ? "on" : "off") + "]";
                case CheckBox cb:
                    return "[check " + (cb.IsChecked ? "on" : "off") + "]";
                case Picker p:
                    return "[picker] " + (p.SelectedItem != null ? p.ItemDisplayBinding == null ? p.SelectedItem.ToString() : p.Items.ElementAtOrDefault(p.SelectedIndex) : "(" + p.Title + ")");
                case DatePicker dp:
                    return "[date] " + dp.Date.ToString("yyyy-MM-dd");
                case WebView wv:
                    return "[web] " + WebText(wv.Source);
                case Gem2Go.VideoViewRender video:
                    return "[video] " + video.FileSource;
                case Image img:
                    return img.Source == null ? null : "[image] " + Source(img.Source);
            }
            return null;
        }

        static string Flat(string s)
        {
            s = s.Replace("\r", "").Replace("\n", " ").Trim();
            // an icon font glyph (private use area) shows as its code
            return s.Length > 0 && s.All(c => c >= '\ue000' && c <= '\uf8ff' || c == ' ') ? "[icon " + string.Join(" ", s.Where(c => c != ' ').Select(c => ((int)c).ToString("x"))) + "]" : s;
        }

        static string WebText(WebViewSource source)
        {
            switch (source)
            {
                case UrlWebViewSource u:
                    return u.Url;
                case HtmlWebViewSource h:
                    return Flat(System.Text.RegularExpressions.Regex.Replace(h.Html ?? "", "<[^>]*>", " ")).Replace("  ", " ");
            }
            return "";
        }

        static string Source(ImageSource source)
        {
            switch (source)
            {
                case FileImageSource f:
                    return f.File;
                case UriImageSource u:
                    return u.Uri?.ToString();
                case FontImageSource fi:
                    return "glyph " + string.Join(" ", (fi.Glyph ?? "").Select(c => ((int)c).ToString("x")));
                case null:
                    return "";
            }
            return source.GetType().Name;
        }

        static Action TapOf(Element e)
        {
            switch (e)
            {
                case Button b:
                    return () => { if (b.IsEnabled) { ((IButtonController)b).SendClicked(); } };
                case ImageButton ib:
                    return () => ((IButtonController)ib).SendClicked();
                case Switch sw:
                    return () => sw.IsToggled = !sw.IsToggled;
                case CheckBox cb:
                    return () => cb.IsChecked = !cb.IsChecked;
                case Picker p:
                    // A tap steps to the next item and wraps around. With three items, index 2
                    // goes to 0, and no selection (-1) goes to 0. On Android, Xamarin.Forms
                    // instead opens a list dialog to choose from.
                    return () => { if (p.Items.Count > 0) p.SelectedIndex = (p.SelectedIndex + 1) % p.Items.Count; };
                case DatePicker dp:
                    return () => dp.Focus();
                case InputView iv:
                    // a finger on a text field gives it the focus
                    return () => iv.Focus();
            }
            if (e is View v)
            {
                var taps = v.GestureRecognizers.OfType<TapGestureRecognizer>().ToList();
                if (taps.Count > 0)
                    return () =>
                    {
                        foreach (var t in taps)
                            t.SendTapped(v);
                    };
            }
            return null;
        }

        static Action<string> TypeOf(Element e)
        {
            switch (e)
            {
                case Entry en:
                    // Typing sets the whole text at once and fires Completed straight away. A real
                    // keyboard changes the text one key at a time and raises Completed only when
                    // the return key is pressed.
                    return t => { en.Text = t; en.SendCompleted(); };
                case Editor ed:
                    return t => { ed.Text = t; ed.SendCompleted(); };
                case SearchBar sb:
                    // Typed text runs the search at once, as if the search key had been pressed
                    // after typing.
                    return t => { sb.Text = t; sb.OnSearchButtonPressed(); };
                case DatePicker dp:
                    return t => dp.Date = DateTime.Parse(t);
            }
            return null;
        }
    }
}

// Stand-in for the person's eyes and fingers on the phone: reads what the current screen shows
// (page, toolbar, labels, fields, buttons, check boxes, pickers, list rows, web views, maps,
// popups, dialogs) as text, and finds the element a command names by its visible text, its
// placeholder or its x:Name.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using PhoneStandIn;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace DeviceStandIn
{
    /// <summary>One thing on screen a command can name.</summary>
    public class Item
    {
        public Element Element;
        public string Text;             // what the screen prints
        public List<string> Names = new List<string>();   // what a command may call it
        public ListView List;           // for a list row: its list and index
        public int Row = -1;
        public Cell Cell;
    }

    public class Screen
    {
        public readonly List<Item> Items = new List<Item>();
        readonly StringBuilder text = new StringBuilder();
        readonly Dictionary<Element, string> names = new Dictionary<Element, string>();
        readonly Browser browser;
        readonly HashSet<Label> captions = new HashSet<Label>();

        Screen(Browser browser) { this.browser = browser; }

        public override string ToString() => text.ToString().TrimEnd();

        /// <summary>Reads the screen; call on the UI thread.</summary>
        public static Screen Read(Phone phone, Browser browser)
        {
            var screen = new Screen(browser);
            var activity = phone.CurrentActivity;
            if (activity == null) { screen.Line("(home screen: the app is not running)"); return screen; }
            var root = PhonePlatform.Root;
            if (!(activity is FormsAppCompatActivity) || root == null)
            {
                screen.Line("== " + activity.GetType().Name + " ==");
                foreach (var view in activity.ContentView?.Descendants() ?? Enumerable.Empty<Android.Views.View>())
                    if (view.IdName != null)
                        screen.Line(view.Kind + " " + view.IdName + (view.TranslationY != 0 ? " (moved " + (view.TranslationY < 0 ? "up " : "down ") + Math.Abs(view.TranslationY) + ")" : ""));
                return screen;
            }
            var popups = PopupNavigation.Instance.PopupStack;
            screen.Page(root, popups.Count == 0);
            foreach (var popup in popups)
            {
                screen.Line("-- popup " + popup.GetType().Name + " --");
                screen.Names(popup);
                screen.Walk(popup.Content, popup == popups.Last());
            }
            var dialog = PhonePlatform.Dialog;
            if (dialog != null)
            {
                var head = dialog.Alert != null ? "** alert: " : "** choose: ";
                screen.Line(head + Clean(dialog.Title) + (dialog.Message != null ? " / " + Clean(dialog.Message) : "")
                    + "  " + string.Join(" ", dialog.Buttons.Select(b => "[" + b + "]")));
            }
            if (phone.FingerPrompt != null)
                screen.Line("** fingerprint: " + Clean(phone.FingerPrompt) + "  (finger ok|fail)");
            if (phone.PermissionAsked != null)
                screen.Line("** allow " + activity.PackageManager.GetPackageInfo(activity.PackageName, 0).PackageName + " to use " + phone.PermissionAsked + "?  [Allow] [Deny]");
            return screen;
        }

        void Line(string line) => text.AppendLine(line);

        static string Clean(string s)
        {
            if (s == null) return "";
            var b = new StringBuilder();
            foreach (var c in s.Replace("\r", "").Replace("\n", " ").Trim())
                b.Append(c >= '\uE000' && c <= '\uF8FF' ? "\\u" + ((int)c).ToString("X4") : c.ToString());
            return b.ToString();
        }

        /// <summary>The fields of a page or popup that hold its elements, by name.</summary>
        void Names(object owner)
        {
            for (var type = owner.GetType(); type != null && type.Assembly != typeof(Page).Assembly; type = type.BaseType)
                foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly))
                    if (field.GetValue(owner) is Element element && !names.ContainsKey(element))
                        names[element] = field.Name;
        }

        void Page(Page page, bool reachable, bool header = true)
        {
            switch (page)
            {
                case NavigationPage navigation:
                    Page(navigation.CurrentPage, reachable);
                    return;
                case FlyoutPage masterDetail:
                    if (masterDetail.IsPresented) { Line("-- menu --"); Page(masterDetail.Flyout, reachable); }
                    else Page(masterDetail.Detail, reachable);
                    return;
                case TabbedPage tabbed:
                    Heading(tabbed, reachable);
                    Line("tabs: " + string.Join(" ", tabbed.Children.Select(c => (c == tabbed.CurrentPage ? "*" : "") + "[" + c.Title + "]")));
                    foreach (var tab in tabbed.Children)
                        Add(new Item { Element = tab, Text = tab.Title, Names = { tab.Title } }, reachable);
                    Page(tabbed.CurrentPage, reachable, false);
                    return;
            }
            if (header) Heading(page, reachable);
            Names(page);
            if (page is ContentPage content) Walk(content.Content, reachable);
        }

        /// <summary>The page's name, its title and toolbar when its navigation bar shows.</summary>
        void Heading(Page page, bool reachable)
        {
            var bar = !(page.Parent is NavigationPage) || NavigationPage.GetHasNavigationBar(page);
            Line("== " + page.GetType().Name + (bar && !string.IsNullOrWhiteSpace(page.Title) ? " \"" + page.Title.Trim() + "\"" : "") + " ==");
            if (bar && page.ToolbarItems.Count > 0)
            {
                var tools = page.ToolbarItems.Select(t => new Item { Element = t, Text = string.IsNullOrEmpty(t.Text) ? "{" + t.IconImageSource + "}" : "{" + t.Text + "}" }).ToList();
                foreach (var tool in tools)
                {
                    var t = (ToolbarItem)tool.Element;
                    tool.Names.Add(t.Text);
                    var file = (t.IconImageSource as FileImageSource)?.File;
                    if (file != null) { tool.Names.Add(file); tool.Names.Add(System.IO.Path.GetFileNameWithoutExtension(file)); tool.Text = "{" + file + "}"; }
                    Add(tool, reachable);
                }
                Line("toolbar: " + string.Join(" ", tools.Select(t => t.Text)));
            }
        }

        void Add(Item item, bool reachable)
        {
            if (names.TryGetValue(item.Element, out var name)) item.Names.Add(name);
            if (reachable) Items.Add(item);
        }

        void Walk(Element element, bool reachable, List<Item> row = null, string indent = "")
        {
            if (element == null) return;
            // Only IsVisible hides an element here. An element that is transparent, covered, of
            // zero size or scrolled out of view is still listed and can be named by a command,
            // which a person looking at a real screen could not do.
            if (element is VisualElement visual && !visual.IsVisible) return;
            Item item = null;
            switch (element)
            {
                case Label label when captions.Contains(label):
                    return;
                case Label label:
                    var said = Clean(label.FormattedText?.ToString() ?? label.Text);
                    if (said.Length > 0) item = new Item { Element = label, Text = said, Names = { said } };
                    break;
                case Button button:
                    var caption = Clean(button.Text);
                    item = new Item { Element = button, Text = "(" + caption + ")", Names = { caption } };
                    break;
                case Image image when Tappable(image) != null || row != null:
                    var file = (image.Source as FileImageSource)?.File ?? (image.Source as UriImageSource)?.Uri?.ToString() ?? "";
                    item = new Item { Element = image, Text = "(image " + file + ")", Names = { file, System.IO.Path.GetFileNameWithoutExtension(file) } };
                    break;
                case ImageButton imageButton:
                    item = new Item { Element = imageButton, Text = "(image button)", Names = { "image button" } };
                    break;
                case SearchBar search:
                    item = new Item { Element = search, Text = "[search " + Clean(search.Placeholder) + ": " + search.Text + "]", Names = { Clean(search.Placeholder) } };
                    break;
                case Entry entry:
                    var field = NativeField.Of(entry);
                    var masked = field != null ? field.TransformationMethod != null : entry.IsPassword;
                    var value = masked ? new string('*', (entry.Text ?? "").Length) : entry.Text;
                    var title = string.IsNullOrWhiteSpace(entry.Placeholder) ? Before(entry) : Clean(entry.Placeholder);
                    item = new Item { Element = entry, Text = "[" + title + ": " + value + "]" + (field?.EndIcon > 0 ? (masked ? " (eye: hidden)" : " (eye: shown)") : ""), Names = { title } };
                    break;
                case Editor editor:
                    item = new Item { Element = editor, Text = "[" + Clean(editor.Placeholder) + ": " + editor.Text + "]", Names = { Clean(editor.Placeholder) } };
                    break;
                case CheckBox check:
                    var near = Caption(check, captions);
                    item = new Item { Element = check, Text = (check.IsChecked ? "[x]" : "[ ]") + (row == null && near != null ? " " + near : ""), Names = { near ?? "" } };
                    break;
                case RadioButton radio:
                    var content = Clean(radio.Content?.ToString());
                    item = new Item { Element = radio, Text = (radio.IsChecked ? "(o) " : "( ) ") + content, Names = { content } };
                    break;
                case Picker picker:
                    item = new Item { Element = picker, Text = "<" + Clean(picker.Title) + ": " + picker.SelectedItem + ">" + (picker.Items.Count > 0 ? " (" + string.Join(" | ", picker.Items) + ")" : ""), Names = { Clean(picker.Title) } };
                    break;
                case DatePicker date:
                    // A date picker gets no names, and Find drops empty names, so no command can
                    // reach it, though a person on a phone could tap it.
                    item = new Item { Element = date, Text = "<date: " + date.Date.ToString(date.Format ?? "d") + ">" };
                    break;
                case ActivityIndicator spinner:
                    if (spinner.IsRunning) item = new Item { Element = spinner, Text = "(loading…)" };
                    break;
                case WebView web:
                    item = new Item { Element = web, Text = "web: " + browser.Describe(web) };
                    break;
                case ListView list:
                    Line(indent + "list:");
                    // Every item of ItemsSource is read as a row, not only the rows a real list
                    // would fit on screen, so a command can name a row that a person would first
                    // have to scroll to.
                    var templated = ((ITemplatedItemsView<Cell>)list).TemplatedItems;
                    var index = 0;
                    foreach (var _ in list.ItemsSource ?? new object[0])
                    {
                        var cell = templated[index];
                        var parts = new List<Item>();
                        if (cell is ViewCell viewCell) Walk(viewCell.View, reachable, parts);
                        else if (cell is TextCell textCell) parts.Add(new Item { Element = cell, Text = Clean(textCell.Text + " " + textCell.Detail), Names = { Clean(textCell.Text) } });
                        var shown = parts.Where(p => !System.Text.RegularExpressions.Regex.IsMatch(p.Text, @"^[():]$"));
                        var rowItem = new Item { Element = cell, List = list, Row = index, Cell = cell, Text = string.Join(" | ", shown.Select(p => p.Text)) };
                        rowItem.Names.AddRange(parts.SelectMany(p => p.Names));
                        rowItem.Names.Add("row " + (index + 1));
                        Add(rowItem, reachable);
                        foreach (var part in parts) if (!(part.Element is Label) || Tappable(part.Element) != null) Add(part, reachable);
                        Line(indent + "  - " + rowItem.Text);
                        index++;
                    }
                    return;
                case Xamarin.Forms.Maps.Map map:
                    item = new Item { Element = map, Text = Map(map) };
                    break;
                case Lottie.Forms.AnimationView animation:
                    item = new Item { Element = animation, Text = "(animation: " + animation.Animation + ")" };
                    break;
            }
            if (item != null)
            {
                if (row != null) { if (names.TryGetValue(element, out var n)) item.Names.Add(n); row.Add(item); }
                else { Add(item, reachable); Line(indent + item.Text); }
                if (!(element is Layout) && !(element is ContentView)) return;
            }
            foreach (var child in ((IElementController)element).LogicalChildren.ToList())
                Walk(child, reachable, row, indent);
        }

        /// <summary>A field without placeholder is named by the label just before it.</summary>
        static string Before(View field)
        {
            var siblings = (field.Parent as Layout<View>)?.Children.ToList();
            var at = siblings?.IndexOf(field) ?? 0;
            return at > 0 && siblings[at - 1] is Label label ? Clean(label.Text) : "";
        }

        /// <summary>A check box's caption: the label that follows it.</summary>
        static string Caption(CheckBox check, HashSet<Label> captions)
        {
            if (!(check.Parent is Layout<View> layout)) return null;
            var siblings = layout.Children.ToList();
            var label = siblings.Skip(siblings.IndexOf(check) + 1).FirstOrDefault() as Label;
            if (label == null || !label.IsVisible || string.IsNullOrEmpty(label.Text)) return null;
            captions.Add(label);
            return Clean(label.Text);
        }

        static string Map(Xamarin.Forms.Maps.Map map)
        {
            var region = map.VisibleRegion;
            var centre = region == null ? "" : " centre " + region.Center.Latitude + "," + region.Center.Longitude + ";";
            return "map:" + centre + " pins: " + string.Join("; ", map.Pins.Select(p => p.Label + " (" + p.Position.Latitude + "," + p.Position.Longitude + ")"));
        }

        /// <summary>The element itself or its nearest ancestor that answers a tap gesture.</summary>
        public static View Tappable(Element element)
        {
            for (var e = element; e != null && !(e is Page); e = e.Parent)
                if (e is View v && v.GestureRecognizers.OfType<TapGestureRecognizer>().Any()) return v;
            return null;
        }

        /// <summary>The one item a command names: exact text first, then ignoring case, then a unique part.</summary>
        public Item Find(string target, Func<Item, bool> kind)
        {
            var candidates = Items.Where(kind).ToList();
            var key = target.Trim();
            candidates.ForEach(i => i.Names.RemoveAll(string.IsNullOrEmpty));
            var found = candidates.Where(i => i.Names.Any(n => n.Trim() == key)).ToList();
            if (found.Count == 0) found = candidates.Where(i => i.Names.Any(n => string.Equals(n.Trim(), key, StringComparison.OrdinalIgnoreCase))).ToList();
            if (found.Count == 0) found = candidates.Where(i => i.Names.Any(n => n.IndexOf(key, StringComparison.OrdinalIgnoreCase) >= 0)).ToList();
            // A row and an element inside it can both carry the text: the element wins.
            if (found.Count > 1) found = found.Where(i => i.List == null).DefaultIfEmpty(found[0]).ToList();
            return found.Count >= 1 ? found[0] : null;
        }
    }
}

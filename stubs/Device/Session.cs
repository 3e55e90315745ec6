// Stand-in for the host around the phone: launches the installed app as Android does (the
// MainLauncher activity, then each StartActivity) and offers each thing a person does with the
// phone as a method, so the console and the tests drive the app the same way.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using PhoneStandIn;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace DeviceStandIn
{
    public class DeviceException : Exception
    {
        public DeviceException(string message) : base(message) { }
    }

    public sealed class Session
    {
        public Phone Phone { get; }
        readonly Browser browser;
        int openedShown, toastsShown, crashesShown;

        Session(Phone phone)
        {
            Phone = phone;
            browser = new Browser(phone, Environment.GetEnvironmentVariable("DEVICE_HOSTS"));
        }

        /// <summary>
        /// Switches the phone on (DEVICE_DATA, or the given folder) and starts the app from the
        /// launcher, or from a notification, which opens the main activity with its data.
        /// </summary>
        public static Session Start(string dataFolder = null, bool fromNotification = false)
        {
            var phone = Phone.Boot(dataFolder);
            var session = new Session(phone);
            var app = typeof(Savings.Droid.MainActivity).Assembly;
            if (fromNotification)
            {
                var extras = new Android.OS.Bundle();
                // A notification launch carries only this fixed title extra, not the extras of any
                // notification the app itself posted.
                extras.PutString("title", "Notification");
                phone.Launch(app, typeof(Savings.Droid.MainActivity), extras);
            }
            else phone.Launch(app);
            for (var i = 0; i < 100 && !(phone.CurrentActivity is FormsAppCompatActivity); i++) Thread.Sleep(50);
            phone.WaitIdle();
            return session;
        }

        /// <summary>Runs one command line and answers what it printed.</summary>
        public string Run(string line)
        {
            var words = line.Trim().Split(new[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0) return "";
            var rest = words.Length > 1 ? words[1] : "";
            try
            {
                switch (words[0].ToLowerInvariant())
                {
                    case "screen": return Screen();
                    case "type": Split(rest, IsTypeable, (target, text) => Type(target, text)); break;
                    case "pick": Split(rest, i => i.Element is Picker, (target, item) => Pick(target, item)); break;
                    case "tap": Tap(rest); break;
                    case "check": Check(rest); break;
                    case "eye": Eye(rest); break;
                    case "answer": Answer(rest); break;
                    case "menu": Menu(); break;
                    case "back": Back(); break;
                    case "finger": Finger(rest.Trim() == "ok"); break;
                    case "network": Network(rest.Trim() == "on"); break;
                    case "wait": Wait(int.Parse(rest.Trim())); break;
                    case "quit": Quit(); break;
                    default: return "error: unknown command " + words[0];
                }
                return "";
            }
            catch (DeviceException e)
            {
                return "error: " + e.Message;
            }
        }

        // ---- what a person sees ----

        public string Screen()
        {
            if (Phone.Looper.Stopped) return "(the phone is switched off)";
            Phone.WaitIdle();
            var text = Phone.Looper.Invoke(() => DeviceStandIn.Screen.Read(Phone, browser).ToString());
            var lines = new List<string> { text };
            lock (Phone.Opened) { lines.AddRange(Phone.Opened.Skip(openedShown).Select(o => "phone opened: " + o)); openedShown = Phone.Opened.Count; }
            lock (Phone.Toasts) { lines.AddRange(Phone.Toasts.Skip(toastsShown).Select(t => "toast: " + t)); toastsShown = Phone.Toasts.Count; }
            lock (Phone.Crashes) { lines.AddRange(Phone.Crashes.Skip(crashesShown).Select(c => "!! the app threw: " + c.GetType().Name + ": " + c.Message)); crashesShown = Phone.Crashes.Count; }
            return string.Join(Environment.NewLine, lines);
        }

        // ---- what a person does ----

        public void Type(string target, string text) => Act(target, IsTypeable, item =>
        {
            var entry = (InputView)item.Element;
            // Typing empties the field and then adds one character at a time, so the app sees a
            // text change per character. A real keyboard would insert at the cursor and keep the
            // existing text.
            entry.Text = "";
            foreach (var c in text ?? "") entry.Text = (entry.Text ?? "") + c;
        });

        public void Pick(string target, string choice) => Act(target, i => i.Element is Picker, item =>
        {
            var picker = (Picker)item.Element;
            var index = picker.Items.IndexOf(choice);
            if (index < 0) index = picker.Items.ToList().FindIndex(i => string.Equals(i, choice, StringComparison.OrdinalIgnoreCase));
            if (index < 0) throw new DeviceException(choice + " is not among " + string.Join(", ", picker.Items));
            picker.SelectedIndex = index;
        });

        public void Tap(string target)
        {
            var outside = target.Trim().Equals("outside", StringComparison.OrdinalIgnoreCase);
            if (outside)
            {
                Ui(() =>
                {
                    if (!(PopupNavigation.Instance.PopupStack.LastOrDefault() is PopupPage popup)) throw new DeviceException("no popup is open");
                    popup.SendBackgroundClick();
                });
                return;
            }
            Act(target, i => true, item =>
            {
                switch (item.Element)
                {
                    case Button button: if (button.IsEnabled) button.SendClicked(); return;
                    case ImageButton imageButton: if (imageButton.IsEnabled) imageButton.SendClicked(); return;
                    case ToolbarItem tool: if (tool.IsEnabled) ((IMenuItemController)tool).Activate(); return;
                    case RadioButton radio: radio.IsChecked = true; return;
                    case CheckBox check: check.IsChecked = !check.IsChecked; return;
                    case Page tab when tab.Parent is TabbedPage tabbed: tabbed.CurrentPage = tab; return;
                }
                var view = DeviceStandIn.Screen.Tappable(item.Element);
                if (view != null)
                {
                    if (Enabled(view))
                        foreach (var tap in view.GestureRecognizers.OfType<TapGestureRecognizer>().ToList()) tap.SendTapped(view);
                    return;
                }
                var row = item.List != null ? item : null;
                if (row == null) throw new DeviceException(target + " does not answer a tap");
                if (Enabled(row.List)) row.List.NotifyRowTapped(row.Row, row.Cell);
            });
        }

        public void Check(string target) => Act(target, i => i.Element is CheckBox || i.Element is RadioButton || (i.List != null && Cells(i).OfType<CheckBox>().Any()), item =>
        {
            var check = item.Element as CheckBox ?? Cells(item).OfType<CheckBox>().FirstOrDefault();
            if (check != null) { if (Enabled(check)) check.IsChecked = !check.IsChecked; }
            else ((RadioButton)item.Element).IsChecked = true;
        });

        /// <summary>Touches the icon at the right edge of a text field.</summary>
        public void Eye(string target) => Act(target, i => i.Element is Entry, item =>
        {
            var field = NativeField.Of((Entry)item.Element);
            if (field == null || field.EndIcon == 0) throw new DeviceException(target + " shows no icon");
            field.Touch(field.Right - 1);
        });

        /// <summary>Presses a button of the open dialog, or answers the phone's permission dialog.</summary>
        public void Answer(string button) => Ui(() =>
        {
            button = button.Trim();
            if (Phone.PermissionAsked != null && (button == "Allow" || button == "Deny")) { Phone.AnswerPermission(button == "Allow"); return; }
            var dialog = PhonePlatform.Dialog;
            if (dialog == null) throw new DeviceException("no dialog is open");
            if (!dialog.Press(button)) throw new DeviceException(button + " is not a button of the dialog: " + string.Join(", ", dialog.Buttons));
        });

        /// <summary>Opens or closes the menu of the page on screen.</summary>
        public void Menu() => Ui(() =>
        {
            var menu = Chain(PhonePlatform.Root).OfType<FlyoutPage>().LastOrDefault();
            if (menu == null) throw new DeviceException("this page has no menu");
            menu.IsPresented = !menu.IsPresented;
        });

        /// <summary>The phone's back key: closes an open dialog, else goes to the activity.</summary>
        public void Back() => Ui(() =>
        {
            var dialog = PhonePlatform.Dialog;
            if (dialog != null) { dialog.Cancel(); return; }
            if (Phone.FingerPrompt != null) { Phone.Finger(false); return; }
            if (Phone.PermissionAsked != null) { Phone.AnswerPermission(false); return; }
            Phone.CurrentActivity?.OnBackPressed();
        });

        public void Finger(bool ok)
        {
            if (!Phone.Finger(ok)) throw new DeviceException("nothing asks for a finger");
            Phone.WaitIdle();
        }

        public void Network(bool on) => Phone.NetworkOn = on;

        public void Wait(int ms)
        {
            Thread.Sleep(ms);
            Phone.WaitIdle();
        }

        /// <summary>Leaves the app: it goes to sleep, and the phone is switched off.</summary>
        public void Quit()
        {
            Phone.WaitIdle();
            Phone.Quit();
            browser.Detach();
        }

        // ---- helpers ----

        static bool IsTypeable(Item item) => item.Element is InputView;

        static bool Enabled(VisualElement element)
        {
            for (Element e = element; e is VisualElement v; e = e.Parent)
                if (!v.IsEnabled) return false;
            return true;
        }

        static IEnumerable<Element> Cells(Item row) =>
            row.Cell is ViewCell cell ? Descendants(cell.View) : Enumerable.Empty<Element>();

        static IEnumerable<Element> Descendants(Element e) =>
            new[] { e }.Concat(((IElementController)e).LogicalChildren.SelectMany(Descendants));

        static IEnumerable<Page> Chain(Page page)
        {
            for (var p = page; p != null;)
            {
                yield return p;
                p = p is NavigationPage n ? n.CurrentPage : p is FlyoutPage m ? m.Detail : p is TabbedPage t ? t.CurrentPage : null;
            }
        }

        void Ui(Action action)
        {
            Phone.WaitIdle();
            // An exception from the app while it handles the action is recorded and the app keeps
            // running. On Android, an unhandled exception on the UI thread would end the app.
            try { Phone.Looper.Invoke(action); }
            catch (AggregateException e) when (e.InnerException is DeviceException d) { throw d; }
            // What the app throws while handling the person's touch is the app's crash.
            catch (AggregateException e) { lock (Phone.Crashes) Phone.Crashes.Add(e.InnerException); }
            Phone.WaitIdle();
        }

        void Act(string target, Func<Item, bool> kind, Action<Item> action) => Ui(() =>
        {
            // While a dialog, fingerprint prompt or permission prompt is open, a touch on the page
            // is refused with an error, where a phone would just not pass it through.
            if (PhonePlatform.Dialog != null || Phone.FingerPrompt != null || Phone.PermissionAsked != null)
                throw new DeviceException("a dialog is open: answer it first");
            var item = DeviceStandIn.Screen.Read(Phone, browser).Find(target, kind);
            if (item == null) throw new DeviceException("nothing on screen is called " + target.Trim());
            // Acting on a disabled element is reported as an error, whereas on a phone the touch
            // would simply do nothing.
            if (item.Element is VisualElement v && !Enabled(v) && !(item.Element is Page)) throw new DeviceException(target.Trim() + " is disabled");
            action(item);
        });

        /// <summary>Splits "target text" where the target is the longest prefix naming an element (all of it: no text).</summary>
        void Split(string rest, Func<Item, bool> kind, Action<string, string> action)
        {
            var words = rest.Split(' ');
            Phone.WaitIdle();
            var screen = Phone.Looper.Invoke(() => DeviceStandIn.Screen.Read(Phone, browser));
            for (var n = words.Length; n >= 1; n--)
            {
                var target = string.Join(" ", words.Take(n));
                if (screen.Find(target, kind) != null) { action(target, string.Join(" ", words.Skip(n))); return; }
            }
            throw new DeviceException("nothing on screen is called " + words[0]);
        }
    }
}

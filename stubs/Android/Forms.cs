// Stand-in for Xamarin.Forms.Platform.Android on the phone: Forms.Init installs the phone's
// platform services (runtime platform "Android", the UI thread, timers, the animation ticker,
// OpenUri), the system resources, and a renderer pass that, after each piece of UI work, marks
// the pages on screen platform-enabled and sends them Appearing and Disappearing as Android's
// renderers do. Alerts and action sheets arrive through MessagingCenter and wait for an answer.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using PhoneStandIn;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms
{
    public static class Forms
    {
        public static void Init(global::Android.Content.Context activity, global::Android.OS.Bundle bundle)
        {
            var phone = Phone.Current;
            // Each start of the app is a new process: its dependencies are found afresh, and its
            // animations beat on its own UI thread.
            var dependencies = typeof(DependencyService);
            foreach (var name in new[] { "DependencyTypes", "DependencyImplementations" })
            {
                var collection = dependencies.GetField(name, BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
                collection.GetType().GetMethod("Clear").Invoke(collection, null);
            }
            dependencies.GetField("s_initialized", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
            typeof(Ticker).GetField("s_ticker", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            // The idiom is always Phone here; Xamarin.Forms on Android picks Tablet when the
            // screen's smallest width is at least 600 dp.
            Device.SetIdiom(TargetIdiom.Phone);
            Device.PlatformServices = new Platform.Android.PhonePlatformServices(phone);
            Device.Info = new Platform.Android.PhoneDeviceInfo(phone);
            DependencyService.Register<ISystemResourcesProvider, Platform.Android.PhoneSystemResources>();
            Registrar.RegisterAll(new Type[0]);
            Platform.Android.PhonePlatform.Start(phone);
        }
    }
}

namespace Xamarin.Forms.Platform.Android
{
    public class PhonePlatformServices : IPlatformServices
    {
        static readonly HttpClient http = new HttpClient();
        readonly Phone phone;

        public PhonePlatformServices(Phone phone) { this.phone = phone; }

        public bool IsInvokeRequired => !phone.Looper.IsCurrent;
        public string RuntimePlatform => Device.Android;
        /// <summary>
        /// The theme is always Light here; on Android it follows the system's night mode.
        /// </summary>
        public OSAppTheme RequestedTheme => OSAppTheme.Light;

        public void BeginInvokeOnMainThread(Action action) => phone.Looper.Post(action);
        public Ticker CreateTicker() => new PhoneTicker(phone.Looper);
        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();
        public string GetHash(string input) => GetMD5Hash(input);

        public string GetMD5Hash(string input)
        {
            using (var md5 = MD5.Create())
                return string.Concat(md5.ComputeHash(Encoding.UTF8.GetBytes(input)).Select(b => b.ToString("x2")));
        }

        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
        {
            switch (size)
            {
                case NamedSize.Micro: return 10;
                case NamedSize.Small: return 14;
                case NamedSize.Medium: return 17;
                case NamedSize.Large: return 22;
                case NamedSize.Title: return 24;
                case NamedSize.Caption: return 12;
                case NamedSize.Header: return 14;
                case NamedSize.Subtitle:
                case NamedSize.Body: return 16;
                default: return 14;
            }
        }

        /// <summary>
        /// Every name gives Color.Default here; Android's platform services look the name up among
        /// the system's colours.
        /// </summary>
        public Color GetNamedColor(string name) => Color.Default;

        /// <summary>
        /// The cancellation token is ignored, so a cancelled load still runs to the end;
        /// Xamarin.Forms on Android passes the token on to its request.
        /// </summary>
        public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => http.GetStreamAsync(uri);

        public IIsolatedStorageFile GetUserStoreForApplication() => new PhoneStorage(Path.Combine(phone.DataFolder, "store"));

        /// <summary>The phone opens the address: it is recorded as what the phone was asked to open.</summary>
        public void OpenUriAction(Uri uri)
        {
            // The address is only recorded and no app is started; Android opens it with a view
            // intent.
            lock (phone.Opened) phone.Opened.Add(uri.OriginalString.Trim());
        }

        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            Timer timer = null;
            timer = new Timer(_ => phone.Looper.Post(() =>
            {
                if (!callback()) timer.Dispose();
            }), null, interval, interval);
        }

        public void QuitApplication() { }

        /// <summary>
        /// The size is the constraints capped at 100 by 40 for every view; Android measures the
        /// view's native control.
        /// </summary>
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint)
            => new SizeRequest(new Size(Math.Min(widthConstraint, 100), Math.Min(heightConstraint, 40)));
    }

    /// <summary>The display's size and density.</summary>
    class PhoneDeviceInfo : DeviceInfo
    {
        readonly Phone phone;
        public PhoneDeviceInfo(Phone phone) { this.phone = phone; }
        public override Size PixelScreenSize => new Size(phone.WidthPixels, phone.HeightPixels);
        public override Size ScaledScreenSize => new Size(phone.WidthPixels / phone.Density, phone.HeightPixels / phone.Density);
        public override double ScalingFactor => phone.Density;
    }

    /// <summary>The app's private storage, a folder under the phone's data folder.</summary>
    class PhoneStorage : IIsolatedStorageFile
    {
        readonly string root;
        public PhoneStorage(string root) { this.root = root; Directory.CreateDirectory(root); }
        string Full(string path) => Path.Combine(root, path);
        public Task<bool> GetDirectoryExistsAsync(string path) => Task.FromResult(Directory.Exists(Full(path)));
        public Task CreateDirectoryAsync(string path) { Directory.CreateDirectory(Full(path)); return Task.CompletedTask; }
        public Task<bool> GetFileExistsAsync(string path) => Task.FromResult(File.Exists(Full(path)));
        public Task<DateTimeOffset> GetLastWriteTimeAsync(string path) => Task.FromResult((DateTimeOffset)File.GetLastWriteTimeUtc(Full(path)));
        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access) => Task.FromResult((Stream)File.Open(Full(path), mode, access));
        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access, FileShare share) => Task.FromResult((Stream)File.Open(Full(path), mode, access, share));
    }

    /// <summary>The animation ticker: a 16 ms beat on the UI thread while animations run.</summary>
    class PhoneTicker : Ticker
    {
        readonly Looper looper;
        Timer timer;

        public PhoneTicker(Looper looper) { this.looper = looper; }

        protected override void EnableTimer()
        {
            if (timer != null) return;
            Interlocked.Increment(ref looper.Ticks);
            timer = new Timer(_ => looper.Post(() => SendSignals()), null, 16, 16);
        }

        protected override void DisableTimer()
        {
            if (timer == null) return;
            timer.Dispose();
            timer = null;
            Interlocked.Decrement(ref looper.Ticks);
        }
    }

    public class PhoneSystemResources : ISystemResourcesProvider
    {
        /// <summary>
        /// An empty dictionary comes back, so no system styles are defined; Xamarin.Forms on
        /// Android fills it with its device styles.
        /// </summary>
        public IResourceDictionary GetSystemResources() => new ResourceDictionary();
    }

    /// <summary>An alert or action sheet the app asked the phone to show.</summary>
    public class PhoneDialog
    {
        public AlertArguments Alert;
        public ActionSheetArguments Sheet;

        public string Title => Alert?.Title ?? Sheet?.Title;
        public string Message => Alert?.Message;

        public IEnumerable<string> Buttons
        {
            get
            {
                if (Alert != null) return new[] { Alert.Accept, Alert.Cancel }.Where(b => b != null);
                return (Sheet.Buttons ?? new string[0]).Concat(new[] { Sheet.Destruction, Sheet.Cancel }).Where(b => b != null);
            }
        }

        /// <summary>Dismisses the dialog as the back key does.</summary>
        public void Cancel()
        {
            if (Alert != null) Alert.SetResult(false);
            else Sheet.SetResult(null);
        }

        /// <summary>Presses one of the dialog's buttons.</summary>
        public bool Press(string button)
        {
            button = Buttons.FirstOrDefault(b => b == button) ?? Buttons.FirstOrDefault(b => string.Equals(b, button, StringComparison.OrdinalIgnoreCase));
            if (button == null) return false;
            if (Alert != null)
            {
                if (button == Alert.Accept) Alert.SetResult(true);
                else if (button == Alert.Cancel) Alert.SetResult(false);
                else return false;
                return true;
            }
            if (!Buttons.Contains(button)) return false;
            Sheet.SetResult(button);
            return true;
        }
    }

    /// <summary>
    /// What the renderers do on the phone: keeps the pages on screen platform-enabled, sends them
    /// Appearing and Disappearing as they come and go, and holds the open dialogs.
    /// </summary>
    public static class PhonePlatform
    {
        static readonly object sink = new object();
        static List<Page> shown = new List<Page>();
        static readonly List<PhoneDialog> dialogs = new List<PhoneDialog>();
        /// <summary>Runs for each element on screen after every pass (a native view's renderer).</summary>
        public static event Action<Element> Renderer;

        public static void Start(Phone phone)
        {
            phone.Looper.AfterWork -= Render;
            phone.Looper.AfterWork += Render;
            shown = new List<Page>();
            lock (dialogs) dialogs.Clear();
            MessagingCenter.Unsubscribe<Page, AlertArguments>(sink, Page.AlertSignalName);
            MessagingCenter.Unsubscribe<Page, ActionSheetArguments>(sink, Page.ActionSheetSignalName);
            MessagingCenter.Subscribe<Page, AlertArguments>(sink, Page.AlertSignalName,
                (page, args) => Open(new PhoneDialog { Alert = args }, args.Result.Task));
            MessagingCenter.Subscribe<Page, ActionSheetArguments>(sink, Page.ActionSheetSignalName,
                (page, args) => Open(new PhoneDialog { Sheet = args }, args.Result.Task));
        }

        static void Open(PhoneDialog dialog, Task answered)
        {
            lock (dialogs) dialogs.Add(dialog);
            answered.ContinueWith(_ => { lock (dialogs) dialogs.Remove(dialog); });
        }

        /// <summary>The dialog on top, if one is open.</summary>
        public static PhoneDialog Dialog
        {
            get { lock (dialogs) return dialogs.LastOrDefault(); }
        }

        /// <summary>The page the person sees: the top modal page, or the main page.</summary>
        public static Page Root
        {
            get
            {
                var app = Application.Current;
                if (app == null) return null;
                return app.NavigationProxy.ModalStack.LastOrDefault() ?? app.MainPage;
            }
        }

        public static void Render()
        {
            var now = new List<Page>();
            Collect(Root, now);
            var attached = new HashSet<Page>();
            var app = Application.Current;
            if (app != null)
            {
                Attached(app.MainPage, attached);
                foreach (var modal in app.NavigationProxy.ModalStack) Attached(modal, attached);
            }
            var before = shown;
            shown = now;
            foreach (var page in before.Where(p => !now.Contains(p)).Reverse())
            {
                page.SendDisappearing();
                if (!attached.Contains(page)) page.IsPlatformEnabled = false;
            }
            foreach (var page in now)
            {
                Enable(page);
                if (!before.Contains(page)) page.SendAppearing();
            }
        }

        static void Collect(Page page, List<Page> into)
        {
            if (page == null || into.Contains(page)) return;
            into.Add(page);
            switch (page)
            {
                case NavigationPage navigation: Collect(navigation.CurrentPage, into); break;
                case FlyoutPage flyout: Collect(flyout.Flyout, into); Collect(flyout.Detail, into); break;
                case TabbedPage tabbed: Collect(tabbed.CurrentPage, into); break;
            }
        }

        static void Attached(Page page, HashSet<Page> into)
        {
            if (page == null || !into.Add(page)) return;
            switch (page)
            {
                case NavigationPage navigation: foreach (var p in navigation.Navigation.NavigationStack) Attached(p, into); break;
                case FlyoutPage flyout: Attached(flyout.Flyout, into); Attached(flyout.Detail, into); break;
                case TabbedPage tabbed: foreach (var p in tabbed.Children) Attached(p, into); break;
            }
        }

        /// <summary>Marks an element and what it holds as rendered, as a renderer would.</summary>
        public static void Enable(Element element)
        {
            if (element is VisualElement visual && !visual.IsPlatformEnabled) visual.IsPlatformEnabled = true;
            if (element is Entry entry && entry.Effects.Count > 0 && entry.EffectControlProvider == null)
                entry.EffectControlProvider = new NativeField(entry);
            Renderer?.Invoke(element);
            if (element is Page && !(element is ContentPage)) return;
            foreach (var child in ((IElementController)element).LogicalChildren.ToList())
                if (!(child is Page)) Enable(child);
        }
    }

    /// <summary>
    /// The native text field an entry renderer makes, masked while the entry is a password; it
    /// attaches the entry's platform effects to itself.
    /// </summary>
    public class NativeField : IEffectControlProvider
    {
        static readonly ConditionalWeakTable<Entry, global::Android.Widget.EditText> fields = new ConditionalWeakTable<Entry, global::Android.Widget.EditText>();
        readonly global::Android.Widget.EditText control;

        public NativeField(Entry entry)
        {
            control = new global::Android.Widget.EditText();
            if (entry.IsPassword) control.TransformationMethod = global::Android.Text.Method.PasswordTransformationMethod.Instance;
            fields.Add(entry, control);
        }

        public static global::Android.Widget.EditText Of(Entry entry) => fields.TryGetValue(entry, out var field) ? field : null;

        public void RegisterEffect(Effect effect)
        {
            if (effect is PlatformEffect platformEffect)
            {
                platformEffect.SetContainer(new global::Android.Views.ViewGroup());
                platformEffect.SetControl(control);
            }
        }
    }

    /// <summary>The activity that hosts a Xamarin.Forms application.</summary>
    public class FormsAppCompatActivity : global::Android.App.Activity
    {
        protected void LoadApplication(Application application)
        {
            Application.SetCurrentApplication(application);
            application.SendStart();
            PhonePlatform.Render();
        }

        /// <summary>Back goes to the page on top; a page that does not handle it closes the activity.</summary>
        public override void OnBackPressed()
        {
            var app = Application.Current;
            var root = PhonePlatform.Root;
            if (root != null && root.SendBackButtonPressed()) return;
            if (app != null && app.NavigationProxy.ModalStack.Count > 0)
            {
                app.NavigationProxy.PopModalAsync();
                return;
            }
            base.OnBackPressed();
        }

        protected override void OnStop()
        {
            base.OnStop();
            Application.Current?.SendSleep();
        }

        protected override void OnRestart()
        {
            base.OnRestart();
            Application.Current?.SendResume();
        }
    }
}

// Stand-in for the phone: the handset the app runs on. It owns the app's UI thread, the data
// folder that outlives a restart, the network switch, the fingerprint sensor, the permission
// dialog, what the phone was asked to open, and the toasts it showed. Nothing here is the app's
// own code; the Android and Xamarin.Forms.Platform.Android stand-ins beside it ask this class.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Xml.Linq;
using Android.App;
using Android.OS;
using Activity = Android.App.Activity;
using Android.Content;
using Android.Views;
using System.Threading.Tasks;

namespace PhoneStandIn
{
    public sealed class Phone
    {
        static Phone current;
        static readonly Stopwatch clock = Stopwatch.StartNew();
        /// <summary>Milliseconds since the phone stand-in was loaded.</summary>
        public static long Now => clock.ElapsedMilliseconds;
        public static Phone Current => current ?? (current = new Phone(null));

        /// <summary>Switches the phone on with its data folder (DEVICE_DATA when none is given).</summary>
        public static Phone Boot(string dataFolder)
        {
            current?.Looper.Stop();
            current = new Phone(dataFolder);
            return current;
        }

        Phone(string dataFolder)
        {
            // The app blocks threads on its requests (.Result); a phone has threads to spare.
            ThreadPool.SetMinThreads(32, 32);
            DataFolder = dataFolder ?? Environment.GetEnvironmentVariable("DEVICE_DATA")
                ?? Path.Combine(Path.GetTempPath(), "phone-data");
            Directory.CreateDirectory(DataFolder);
            Looper = new Looper();
            HttpWatch.Start();
        }

        public string DataFolder { get; }
        public Looper Looper { get; }

        // The display, in pixels, and its density.
        public int WidthPixels { get; } = 1080;
        public int HeightPixels { get; } = 2280;
        public float Density { get; } = 2.75f;

        // The network switch.
        public bool NetworkOn { get; set; } = true;

        /// <summary>What the phone was asked to open (tel:, mailto:, https: …), in order.</summary>
        public List<string> Opened { get; } = new List<string>();
        public List<string> Toasts { get; } = new List<string>();
        /// <summary>Exceptions the app let escape on its UI thread; a real phone would close the app.</summary>
        public List<Exception> Crashes => Looper.Crashes;

        // ---- fingerprint sensor: available and enrolled; a request waits for a finger ----
        TaskCompletionSource<bool> finger;
        public string FingerPrompt { get; private set; }

        public Task<bool> WaitForFinger(string prompt)
        {
            FingerPrompt = prompt;
            finger = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
            return finger.Task;
        }

        public bool Finger(bool ok)
        {
            var pending = finger;
            if (pending == null) return false;
            finger = null;
            FingerPrompt = null;
            pending.TrySetResult(ok);
            return true;
        }

        // ---- permissions: the phone's own dialog, answered by the person ----
        readonly HashSet<string> granted = new HashSet<string>();
        readonly HashSet<string> refused = new HashSet<string>();
        TaskCompletionSource<bool> permission;
        public string PermissionAsked { get; private set; }

        public bool IsGranted(string permissionName) => granted.Contains(permissionName);
        /// <summary>True once the person has refused the permission (Android then asks the app to explain).</summary>
        public bool WasRefused(string permissionName) => refused.Contains(permissionName);

        public Task<bool> AskPermission(string permissionName)
        {
            if (granted.Contains(permissionName)) return Task.FromResult(true);
            PermissionAsked = permissionName;
            permission = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
            return permission.Task;
        }

        public bool AnswerPermission(bool allow)
        {
            var pending = permission;
            if (pending == null) return false;
            if (allow) granted.Add(PermissionAsked); else refused.Add(PermissionAsked);
            permission = null;
            PermissionAsked = null;
            pending.TrySetResult(allow);
            return true;
        }

        // ---- the phone's id, made once per data folder ----
        public string AndroidId
        {
            get
            {
                var file = Path.Combine(DataFolder, "android_id");
                if (!File.Exists(file))
                    File.WriteAllText(file, Guid.NewGuid().ToString("N").Substring(0, 16));
                return File.ReadAllText(file).Trim();
            }
        }

        // ---- the installed app and its activities ----
        readonly List<Activity> activities = new List<Activity>();
        public XDocument Manifest { get; private set; }
        public Activity CurrentActivity { get { lock (activities) return activities.LastOrDefault(); } }

        /// <summary>
        /// Starts the installed app as Android does: the activity marked MainLauncher, or the
        /// activity a notification names, with the notification's extras.
        /// </summary>
        public void Launch(Assembly app, Type notificationTarget = null, Bundle notificationExtras = null)
        {
            using (var manifest = app.GetManifestResourceNames().Where(n => n.EndsWith("AndroidManifest.xml"))
                       .Select(app.GetManifestResourceStream).FirstOrDefault())
                Manifest = manifest == null ? null : XDocument.Load(manifest);
            var target = notificationTarget ?? app.GetTypes().First(t =>
                t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);
            var intent = new Intent(Android.App.Application.Context, target);
            if (notificationExtras != null)
                foreach (var key in notificationExtras.Keys) intent.PutExtra(key, notificationExtras.GetString(key));
            StartActivity(intent);
        }

        /// <summary>
        /// Starts the activity an intent names. An intent to view an address goes to the phone's
        /// browser, dialer, messages or mail; the phone has no app for other schemes (upi: …).
        /// </summary>
        public void StartActivity(Intent intent)
        {
            if (intent.Component == null)
            {
                var address = intent.Data?.ToString() ?? "";
                var scheme = address.Split(':')[0].ToLowerInvariant();
                if (!new[] { "http", "https", "tel", "sms", "mailto" }.Contains(scheme))
                    throw new ActivityNotFoundException("No Activity found to handle Intent { act=" + intent.Action + " dat=" + address + " }");
                lock (Opened) Opened.Add(address);
                return;
            }
            Looper.Post(() =>
            {
                var previous = CurrentActivity;
                var activity = (Activity)Activator.CreateInstance(intent.Component);
                activity.Intent = intent;
                lock (activities) activities.Add(activity);
                activity.Create(null);
                if (previous == null) return;
                previous.Stop();
                if (previous.GetType().GetCustomAttribute<ActivityAttribute>()?.NoHistory == true) previous.Finish();
            });
        }

        /// <summary>The person leaves the app: its activity stops, and the phone is switched off.</summary>
        public void Quit()
        {
            if (Looper.Stopped) return;
            Looper.Invoke(() => CurrentActivity?.Stop());
            Looper.Stop();
        }

        internal void Finished(Activity activity)
        {
            bool wasTop;
            lock (activities)
            {
                wasTop = activities.LastOrDefault() == activity;
                activities.Remove(activity);
            }
            if (wasTop) CurrentActivity?.Restart();
        }

        /// <summary>Builds the views of the layout file that the app's Resource.Layout id names.</summary>
        public View Inflate(Type activityType, int layoutId)
        {
            var resource = activityType.Assembly.GetTypes().First(t => t.Name == "Resource" && t.GetNestedType("Layout") != null);
            var name = IdName(resource.GetNestedType("Layout"), layoutId);
            var file = activityType.Assembly.GetManifestResourceNames().First(n => n.EndsWith("." + name + ".axml") || n.EndsWith("." + name + ".xml"));
            using (var stream = activityType.Assembly.GetManifestResourceStream(file))
                return Build(XDocument.Load(stream).Root, resource.GetNestedType("Id"));
        }

        static string IdName(Type ids, int value) => ids?.GetFields().FirstOrDefault(f => f.IsLiteral && (int)f.GetRawConstantValue() == value)?.Name;

        static View Build(XElement element, Type ids)
        {
            var type = Type.GetType("Android.Widget." + element.Name.LocalName) ?? typeof(View);
            var view = (View)Activator.CreateInstance(type);
            view.Kind = element.Name.LocalName;
            var id = (string)element.Attribute(XName.Get("id", "http://schemas.android.com/apk/res/android"));
            if (id != null)
            {
                view.IdName = id.Substring(id.IndexOf('/') + 1);
                var field = ids?.GetField(view.IdName);
                if (field != null) view.Id = (int)field.GetRawConstantValue();
            }
            foreach (var child in element.Elements()) view.Children.Add(Build(child, ids));
            return view;
        }

        /// <summary>
        /// Waits until the app has nothing left to do: no work queued on its UI thread and no
        /// request in flight, for a quiet spell; or until it waits for the person (an alert, the
        /// fingerprint sensor, a permission dialog).
        /// </summary>
        public void WaitIdle(int quietMs = 120, int maxMs = 15000)
        {
            var until = Phone.Now + maxMs;
            while (Phone.Now < until)
            {
                if (!Looper.Busy && HttpWatch.InFlight == 0 &&
                    Phone.Now - Math.Max(Looper.LastWork, HttpWatch.LastDone) >= quietMs)
                    return;
                Thread.Sleep(10);
            }
        }
    }

    /// <summary>The app's UI thread: one thread that runs what is posted to it, in order.</summary>
    public sealed class Looper : SynchronizationContext
    {
        readonly BlockingCollection<Action> queue = new BlockingCollection<Action>();
        readonly Thread thread;
        int running;
        public List<Exception> Crashes { get; } = new List<Exception>();
        /// <summary>Runs after each piece of UI work, as a renderer pass would.</summary>
        public event Action AfterWork;

        public Looper()
        {
            thread = new Thread(Loop) { IsBackground = true, Name = "ui" };
            thread.Start();
        }

        public bool IsCurrent => Thread.CurrentThread == thread;
        /// <summary>When the UI thread last had work (Phone.Now).</summary>
        public long LastWork => Volatile.Read(ref lastWork);
        long lastWork = Phone.Now;
        public bool Busy => queue.Count > 0 || Volatile.Read(ref running) > 0 || Ticks > 0;
        /// <summary>Running animations and timers that are about to fire count as work.</summary>
        public int Ticks;

        /// <summary>Counts asynchronous work of the phone's own (a popup's animations, a page loading) as busy until it ends.</summary>
        public async Task Working(Func<Task> work)
        {
            Interlocked.Increment(ref Ticks);
            try { await work(); }
            finally { Interlocked.Decrement(ref Ticks); }
        }

        void Loop()
        {
            SetSynchronizationContext(this);
            foreach (var action in queue.GetConsumingEnumerable())
            {
                Interlocked.Increment(ref running);
                try
                {
                    action();
                    AfterWork?.Invoke();
                }
                catch (Exception e)
                {
                    lock (Crashes) Crashes.Add(e);
                    Console.Error.WriteLine("[phone] the app threw on its UI thread: " + e.GetType().Name + ": " + e.Message + " " + e.StackTrace?.Split('\n')[0].Trim());
                }
                finally
                {
                    Volatile.Write(ref lastWork, Phone.Now);
                    Interlocked.Decrement(ref running);
                }
            }
        }

        public void Stop() => queue.CompleteAdding();
        public bool Stopped => queue.IsAddingCompleted;

        public void Post(Action action)
        {
            if (!queue.IsAddingCompleted) queue.Add(action);
        }

        public override void Post(SendOrPostCallback d, object state) => Post(() => d(state));

        public override void Send(SendOrPostCallback d, object state) => Invoke(() => d(state));

        public override SynchronizationContext CreateCopy() => this;

        /// <summary>Runs the action on the UI thread and waits for it, passing its exception on.</summary>
        public void Invoke(Action action)
        {
            if (IsCurrent) { action(); return; }
            if (queue.IsAddingCompleted) throw new InvalidOperationException("the phone is switched off");
            Exception error = null;
            using (var done = new ManualResetEventSlim())
            {
                Post(() =>
                {
                    try { action(); }
                    catch (Exception e) { error = e; }
                    finally { done.Set(); }
                });
                done.Wait();
            }
            if (error != null) throw new AggregateException(error);
        }

        public T Invoke<T>(Func<T> func)
        {
            T result = default(T);
            Invoke(() => { result = func(); });
            return result;
        }
    }

    /// <summary>Counts the HTTP requests the process has in flight, through HttpClient's diagnostics.</summary>
    public static class HttpWatch
    {
        static int inFlight;
        static int started;
        static long lastDone;
        public static int InFlight => Volatile.Read(ref inFlight);
        public static long LastDone => Volatile.Read(ref lastDone);

        public static void Start()
        {
            if (Interlocked.Exchange(ref started, 1) == 1) return;
            DiagnosticListener.AllListeners.Subscribe(new Observer<DiagnosticListener>(listener =>
            {
                if (listener.Name == "HttpHandlerDiagnosticListener")
                    listener.Subscribe(new Observer<KeyValuePair<string, object>>(e =>
                    {
                        if (e.Key == "System.Net.Http.HttpRequestOut.Start") Interlocked.Increment(ref inFlight);
                        else if (e.Key == "System.Net.Http.HttpRequestOut.Stop")
                        {
                            Volatile.Write(ref lastDone, Phone.Now);
                            Interlocked.Decrement(ref inFlight);
                        }
                    }), (name, a, b) => true);
            }));
        }

        sealed class Observer<T> : IObserver<T>
        {
            readonly Action<T> next;
            public Observer(Action<T> next) { this.next = next; }
            public void OnCompleted() { }
            public void OnError(Exception error) { }
            public void OnNext(T value) => next(value);
        }
    }
}

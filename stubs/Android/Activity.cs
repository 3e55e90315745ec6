// Stand-in for the phone's Android application framework (Mono.Android): contexts, activities
// and their lifecycle, intents, bundles and the display's metrics, backed by the phone.
using System;
using System.Collections.Generic;
using PhoneStandIn;

namespace Android.OS
{
    public class Bundle
    {
        readonly Dictionary<string, string> values = new Dictionary<string, string>();
        public void PutString(string key, string value) => values[key] = value;
        public string GetString(string key) => values.TryGetValue(key, out var v) ? v : null;
        public bool ContainsKey(string key) => values.ContainsKey(key);
        public ICollection<string> Keys => values.Keys;
    }
}

namespace Android.Content
{
    public class Context
    {
        public virtual ContentResolver ContentResolver { get; } = new ContentResolver();
        public virtual PM.PackageManager PackageManager => PM.PackageManager.Current;
        public virtual string PackageName => PM.PackageManager.Current.PackageName;
        public virtual Res.Resources Resources { get; } = new Res.Resources();

        public virtual void StartActivity(Type type) => StartActivity(new Intent(this, type));
        public virtual void StartActivity(Intent intent) => Phone.Current.StartActivity(intent);
    }

    public class ContentResolver { }

    public class ActivityNotFoundException : Exception
    {
        public ActivityNotFoundException(string message) : base(message) { }
    }

    public class Intent
    {
        public Intent(Context packageContext, Type type) { Component = type; }
        public Intent(string action, Net.Uri uri) { Action = action; Data = uri; }

        public const string ActionView = "android.intent.action.VIEW";
        public Type Component { get; }
        public string Action { get; }
        public Net.Uri Data { get; }
        public OS.Bundle Extras { get; private set; }

        public Intent PutExtra(string name, string value)
        {
            (Extras ?? (Extras = new OS.Bundle())).PutString(name, value);
            return this;
        }
    }
}

namespace Android.Net
{
    public class Uri
    {
        readonly string text;
        Uri(string text) { this.text = text; }
        public static Uri Parse(string uriString) => new Uri(uriString);
        public override string ToString() => text;
    }
}

namespace Android.Content.Res
{
    public class Resources
    {
        public Util.DisplayMetrics DisplayMetrics => new Util.DisplayMetrics
        {
            WidthPixels = Phone.Current.WidthPixels,
            HeightPixels = Phone.Current.HeightPixels,
            Density = Phone.Current.Density
        };
    }
}

namespace Android.Util
{
    public class DisplayMetrics
    {
        public int WidthPixels { get; set; }
        public int HeightPixels { get; set; }
        public float Density { get; set; }
    }
}

namespace Android.App
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public string Theme { get; set; }
        public bool MainLauncher { get; set; }
        public bool NoHistory { get; set; }
        public Content.PM.ConfigChanges ConfigurationChanges { get; set; }
    }

    /// <summary>The application's context, as the phone gives it.</summary>
    public class Application : Content.Context
    {
        public static Content.Context Context { get; } = new Application();
    }

    public class Activity : Content.Context
    {
        public Content.Intent Intent { get; internal set; }
        public bool IsFinishing { get; private set; }
        public Views.View ContentView { get; private set; }

        protected virtual void OnCreate(OS.Bundle savedInstanceState) { }
        protected virtual void OnStop() { }
        protected virtual void OnRestart() { }
        protected virtual void OnDestroy() { }
        public virtual void OnBackPressed() => Finish();

        internal void Create(OS.Bundle state) => OnCreate(state);
        internal void Stop() => OnStop();
        internal void Restart() => OnRestart();

        public void Finish()
        {
            if (IsFinishing) return;
            IsFinishing = true;
            Phone.Current.Finished(this);
            // Finish calls OnDestroy at once and skips OnStop; on Android, finish() only asks for
            // the activity to end, and onPause, onStop and onDestroy follow later through the
            // lifecycle.
            OnDestroy();
        }

        public void SetContentView(int layoutResID) => ContentView = Phone.Current.Inflate(GetType(), layoutResID);

        public T FindViewById<T>(int id) where T : Views.View => ContentView?.Find(id) as T;

        /// <summary>
        /// This always posts the action, even when called on the UI thread; Android's runOnUiThread
        /// runs it at once in that case.
        /// </summary>
        public void RunOnUiThread(Action action) => Phone.Current.Looper.Post(action);
    }
}

namespace Android.Content.PM
{
    [Flags]
    public enum ConfigChanges { ScreenSize = 1024, Orientation = 128, UiMode = 512, ScreenLayout = 256, SmallestScreenSize = 2048 }
}

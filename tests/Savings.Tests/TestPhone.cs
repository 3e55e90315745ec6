/*
 * Boots a phone in a fresh temp folder and starts an activity that shows one Forms page inside a
 * NavigationPage. UI work goes through the phone's looper and then waits for idle. Parallel test
 * runs are turned off for the assembly, which keeps one test from overwriting the static hosted
 * page before another test's activity reads it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using PhoneStandIn;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Savings.Tests
{
    /// <summary>A phone running one Forms page in a host activity, for the library's tests.</summary>
    public class TestPhone
    {
        /// <summary>
        /// Static because the phone creates HostActivity itself, so WithPage must set it before
        /// StartActivity.
        /// </summary>
        static Page hosted;
        public Phone Phone;
        public Page Host;

        class HostActivity : FormsAppCompatActivity
        {
            protected override void OnCreate(Android.OS.Bundle savedInstanceState)
            {
                global::Xamarin.Forms.Forms.Init(this, savedInstanceState);
                LoadApplication(new Application { MainPage = new NavigationPage(hosted) });
            }
        }

        public static TestPhone WithPage(Page page)
        {
            hosted = page;
            // A new GUID in "N" form (32 hex digits, no hyphens) gives every phone its own folder.
            var phone = Phone.Boot(Path.Combine(Path.GetTempPath(), "phone-" + Guid.NewGuid().ToString("N")));
            phone.StartActivity(new Android.Content.Intent(Android.App.Application.Context, typeof(HostActivity)));
            var test = new TestPhone { Phone = phone, Host = page };
            test.Idle();
            return test;
        }

        public void Idle() => Phone.WaitIdle(50);

        /// <summary>
        /// Both overloads run on the looper and then Idle, so callers see the settled screen.
        /// </summary>
        public void Ui(Action action) { Phone.Looper.Invoke(action); Idle(); }
        public T Ui<T>(Func<T> func) { var r = Phone.Looper.Invoke(func); Idle(); return r; }

        public void Back() => Ui(() => Phone.CurrentActivity.OnBackPressed());

        public void Answer(string button) => Ui(() => PhonePlatform.Dialog.Press(button));

        /// <summary>
        /// Yields the root first, then each logical child recursively; the filter on T applies
        /// afterwards, so children of non-T elements are still searched.
        /// </summary>
        public static IEnumerable<T> Find<T>(Element root) =>
            new[] { root }.Concat(((IElementController)root).LogicalChildren.SelectMany(Find<Element>)).OfType<T>();
    }
}

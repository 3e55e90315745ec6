// Stand-in for the Rg.Plugins.Popup package: the popup stack (PopupNavigation.Instance), its
// contracts, the INavigation extensions, and Popup.Init / Popup.SendBackPressed that the Android
// activity calls. Every change to the stack runs on the app's UI thread.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using PhoneStandIn;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace Rg.Plugins.Popup
{
    public static class Popup
    {
        static global::Android.Content.Context context;

        /// <summary>Called by the activity that hosts the app; popups are drawn over its window.</summary>
        public static void Init(global::Android.Content.Context context)
        {
            // Popups left over from another activity's window are gone with that window.
            if (Popup.context != null && Popup.context != context) PopupStackNavigation.Current.Clear();
            Popup.context = context;
            var looper = Phone.Current.Looper;
            looper.AfterWork -= Render;
            looper.AfterWork += Render;
        }

        internal static void CheckInitialized()
        {
            if (context == null)
                throw new InvalidOperationException("Rg.Plugins.Popup.Popup.Init(context) must be called before a popup is shown.");
        }

        // After each piece of UI work, as for the pages on screen: what the open popups hold is rendered.
        static void Render()
        {
            foreach (var page in PopupNavigation.Instance.PopupStack) PhonePlatform.Enable(page);
        }

        /// <summary>
        /// The activity's back button: the top popup gets it and is closed unless it handles it
        /// (true); with no popup open the handler runs (false).
        /// </summary>
        public static bool SendBackPressed(Action backPressedHandler = null)
        {
            var top = PopupNavigation.Instance.PopupStack.LastOrDefault();
            if (top == null)
            {
                backPressedHandler?.Invoke();
                return false;
            }
            if (!top.SendBackButtonPressed()) PopupNavigation.Instance.RemovePageAsync(top);
            return true;
        }
    }
}

namespace Rg.Plugins.Popup.Contracts
{
    public interface IPopupNavigation
    {
        IReadOnlyList<PopupPage> PopupStack { get; }
        Task PushAsync(PopupPage page, bool animate = true);
        Task PopAsync(bool animate = true);
        Task PopAllAsync(bool animate = true);
        Task RemovePageAsync(PopupPage page, bool animate = true);
    }

    public interface IPopupAnimation
    {
        void Preparing(View content, PopupPage page);
        void Disposing(View content, PopupPage page);
        Task Appearing(View content, PopupPage page);
        Task Disappearing(View content, PopupPage page);
    }
}

namespace Rg.Plugins.Popup.Services
{
    using Rg.Plugins.Popup.Contracts;

    public static class PopupNavigation
    {
        public static IPopupNavigation Instance => PopupStackNavigation.Current;
    }

    sealed class PopupStackNavigation : IPopupNavigation
    {
        internal static readonly PopupStackNavigation Current = new PopupStackNavigation();

        readonly List<PopupPage> stack = new List<PopupPage>();
        // Pages animating out: still on the stack, closed once.
        readonly Dictionary<PopupPage, Task> leaving = new Dictionary<PopupPage, Task>();

        public IReadOnlyList<PopupPage> PopupStack { get { lock (stack) return stack.ToArray(); } }

        public Task PushAsync(PopupPage page, bool animate = true) => OnUiThread(async () =>
        {
            if (page == null) throw new ArgumentNullException(nameof(page));
            global::Rg.Plugins.Popup.Popup.CheckInitialized();
            lock (stack)
            {
                if (stack.Contains(page)) throw new InvalidOperationException("The page is already on the popup stack.");
                stack.Add(page);
            }
            await page.Show(animate);
        });

        public Task PopAsync(bool animate = true) => OnUiThread(async () =>
        {
            PopupPage top;
            lock (stack) top = stack.LastOrDefault(p => !leaving.ContainsKey(p)) ?? stack.LastOrDefault();
            if (top == null) throw new InvalidOperationException("No page in the popup stack.");
            await Remove(top, animate);
        });

        public Task PopAllAsync(bool animate = true) => OnUiThread(async () =>
        {
            PopupPage[] pages;
            lock (stack) pages = stack.ToArray();
            if (pages.Length == 0) throw new InvalidOperationException("No page in the popup stack.");
            await Task.WhenAll(Enumerable.Reverse(pages).Select(p => Remove(p, animate)));
        });

        public Task RemovePageAsync(PopupPage page, bool animate = true) => OnUiThread(async () =>
        {
            if (page == null) throw new ArgumentNullException(nameof(page));
            lock (stack)
                if (!stack.Contains(page))
                    throw new InvalidOperationException("The page is not on the popup stack: it was never pushed or is removed already.");
            await Remove(page, animate);
        });

        async Task Remove(PopupPage page, bool animate)
        {
            Task pending;
            lock (stack) leaving.TryGetValue(page, out pending);
            if (pending != null) { await pending; return; }
            var done = new TaskCompletionSource<bool>();
            lock (stack) leaving[page] = done.Task;
            try
            {
                await page.Hide(animate);
            }
            finally
            {
                lock (stack)
                {
                    stack.Remove(page);
                    leaving.Remove(page);
                }
                page.Removed();
                done.TrySetResult(true);
            }
        }

        internal void Clear()
        {
            lock (stack)
            {
                stack.Clear();
                leaving.Clear();
            }
        }

        /// <summary>A popup coming or going, animations and hooks included, is work on the UI thread.</summary>
        static Task OnUiThread(Func<Task> work) => Device.IsInvokeRequired
            ? Device.InvokeOnMainThreadAsync(() => Phone.Current.Looper.Working(work))
            : Phone.Current.Looper.Working(work);
    }
}

namespace Rg.Plugins.Popup.Extensions
{
    public static class NavigationExtension
    {
        public static Task PushPopupAsync(this INavigation sender, PopupPage page, bool animate = true)
            => PopupNavigation.Instance.PushAsync(page, animate);

        public static Task RemovePopupPageAsync(this INavigation sender, PopupPage page, bool animate = true)
            => PopupNavigation.Instance.RemovePageAsync(page, animate);
    }
}

// Stand-in for the Rg.Plugins.Popup package: PopupPage, a ContentPage shown over the app by
// PopupNavigation. It dims the app behind it, runs the animation hooks the navigation calls as it
// comes and goes, and answers the back button and a tap on the background around its content.
using System.Linq;
using System.Threading.Tasks;
using PhoneStandIn;
using Rg.Plugins.Popup.Animations;
using Rg.Plugins.Popup.Contracts;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace Rg.Plugins.Popup.Pages
{
    public class PopupPage : ContentPage
    {
        public static readonly BindableProperty IsAnimationEnabledProperty =
            BindableProperty.Create(nameof(IsAnimationEnabled), typeof(bool), typeof(PopupPage), true);
        public static readonly BindableProperty AnimationProperty =
            BindableProperty.Create(nameof(Animation), typeof(IPopupAnimation), typeof(PopupPage));
        public static readonly BindableProperty HasSystemPaddingProperty =
            BindableProperty.Create(nameof(HasSystemPadding), typeof(bool), typeof(PopupPage), true);
        public static readonly BindableProperty CloseWhenBackgroundIsClickedProperty =
            BindableProperty.Create(nameof(CloseWhenBackgroundIsClicked), typeof(bool), typeof(PopupPage), true);

        IPopupAnimation toDispose;
        bool parented;

        public PopupPage()
        {
            // The dimmed layer over the app; a page's own BackgroundColor replaces it.
            BackgroundColor = Color.FromRgba(0, 0, 0, 0.5);
            Animation = new ScaleAnimation();
        }

        public bool IsAnimationEnabled
        {
            get => (bool)GetValue(IsAnimationEnabledProperty);
            set => SetValue(IsAnimationEnabledProperty, value);
        }

        public IPopupAnimation Animation
        {
            get => (IPopupAnimation)GetValue(AnimationProperty);
            set => SetValue(AnimationProperty, value);
        }

        /// <summary>Whether the content keeps clear of the status bar; the phone draws none, so it is only kept.</summary>
        public bool HasSystemPadding
        {
            get => (bool)GetValue(HasSystemPaddingProperty);
            set => SetValue(HasSystemPaddingProperty, value);
        }

        public bool CloseWhenBackgroundIsClicked
        {
            get => (bool)GetValue(CloseWhenBackgroundIsClickedProperty);
            set => SetValue(CloseWhenBackgroundIsClickedProperty, value);
        }

        protected override bool OnBackButtonPressed() => false;

        protected virtual bool OnBackgroundClicked() => CloseWhenBackgroundIsClicked;

        /// <summary>A tap on the background around the content: closes the popup when OnBackgroundClicked says so.</summary>
        public void SendBackgroundClick()
        {
            if (Device.IsInvokeRequired) { Device.BeginInvokeOnMainThread(SendBackgroundClick); return; }
            if (OnBackgroundClicked() && PopupNavigation.Instance.PopupStack.Contains(this))
                PopupNavigation.Instance.RemovePageAsync(this);
        }

        protected virtual void OnAppearingAnimationBegin() { }
        protected virtual Task OnAppearingAnimationBeginAsync() => Task.CompletedTask;
        protected virtual void OnAppearingAnimationEnd() { }
        protected virtual Task OnAppearingAnimationEndAsync() => Task.CompletedTask;
        protected virtual void OnDisappearingAnimationBegin() { }
        protected virtual Task OnDisappearingAnimationBeginAsync() => Task.CompletedTask;
        protected virtual void OnDisappearingAnimationEnd() { }
        protected virtual Task OnDisappearingAnimationEndAsync() => Task.CompletedTask;

        /// <summary>Puts the page on screen over the whole display, as the popup renderer does, and animates it in.</summary>
        internal async Task Show(bool animate)
        {
            var animation = animate && IsAnimationEnabled ? Animation : null;
            animation?.Preparing(Content, this);
            toDispose = animation;
            if (Parent == null && Application.Current != null) { Parent = Application.Current; parented = true; }
            PhonePlatform.Enable(this);
            var phone = Phone.Current;
            Layout(new Rectangle(0, 0, phone.WidthPixels / phone.Density, phone.HeightPixels / phone.Density));
            SendAppearing();

            OnAppearingAnimationBegin();
            await OnAppearingAnimationBeginAsync();
            if (animation != null) await animation.Appearing(Content, this);
            OnAppearingAnimationEnd();
            await OnAppearingAnimationEndAsync();
        }

        /// <summary>Animates the page out; it is still on the popup stack meanwhile.</summary>
        internal async Task Hide(bool animate)
        {
            var animation = animate && IsAnimationEnabled ? Animation : null;
            if (animation != null) toDispose = animation;

            OnDisappearingAnimationBegin();
            await OnDisappearingAnimationBeginAsync();
            if (animation != null) await animation.Disappearing(Content, this);
            OnDisappearingAnimationEnd();
            await OnDisappearingAnimationEndAsync();
        }

        /// <summary>The page has left the popup stack: it disappears and is no longer rendered.</summary>
        internal void Removed()
        {
            SendDisappearing();
            IsPlatformEnabled = false;
            toDispose?.Disposing(Content, this);
            toDispose = null;
            if (parented) { Parent = null; parented = false; }
        }
    }
}

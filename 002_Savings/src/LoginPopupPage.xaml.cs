/*
 * Popup page that shows a title, a description and an optional image loaded from a URL, with
 * custom appear and disappear animations. Before appearing, it puts the close image into a
 * rotated, shrunk, transparent start state, and after appearing it animates that image and the
 * title back to normal together. On dismissal it fades both texts, then shrinks the container
 * height to 170 and waits before letting the popup close. Tapping the close button or the
 * background pops every popup on the stack.
 */
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using System;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
namespace Savings
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoginPopupPage : PopupPage
    {
        public LoginPopupPage(string Title, string Desc,string Url)
        {
            
            InitializeComponent();
            lblTitle.Text = Title;
            lblDesc.Text = Desc;

            // An empty URL hides the image; any other value must parse as an absolute URI, or the
            // Uri constructor throws.
            if (Url == "")
            {
                PopupImage.IsVisible = false;
            }
            else
            {
                PopupImage.IsVisible = true;
                PopupImage.Source = ImageSource.FromUri(new Uri(Url));
            }
        }
        protected override void OnAppearingAnimationBegin()
        {
            base.OnAppearingAnimationBegin();
            // -1 clears any height request left by an earlier dismissal, so the frame sizes itself
            // again.
            FrameContainer.HeightRequest = -1;

            if (IsAnimationEnabled)
            {
                CloseImage.Rotation = 30;
                CloseImage.Scale = 0.3;
                CloseImage.Opacity = 0;
                FrameContainer.HeightRequest = PopupImage.Height + lblTitle.Height + lblDesc.Height + 100;
            }
            else
            {
                CloseImage.Rotation = 0;
                CloseImage.Scale = 1;
                CloseImage.Opacity = 1;
            }
        }

        protected override async Task OnAppearingAnimationEndAsync()
        {
            if (!IsAnimationEnabled)
                return;

            await Task.WhenAll(
                CloseImage.FadeTo(1),
                CloseImage.ScaleTo(1, easing: Easing.SpringOut),
                CloseImage.RotateTo(0),
                lblTitle.ScaleTo(1),
                lblTitle.FadeTo(1));
        }

        protected override async Task OnDisappearingAnimationBeginAsync()
        {
            if (!IsAnimationEnabled)
                return;

            var taskSource = new TaskCompletionSource<bool>();

            var currentHeight = FrameContainer.Height;

            await Task.WhenAll(
                lblDesc.FadeTo(0),
                lblTitle.FadeTo(0));

            // Steps HeightRequest from the current height down to 170 every 16 ms over 250 ms; the
            // finish callback waits a further 300 ms before releasing the awaited task.
            FrameContainer.Animate("HideAnimation", (d) =>
            {
                FrameContainer.HeightRequest = d;
            }, currentHeight, 170, 16, 250, null, async (d, b) =>
            {
                await Task.Delay(300);
                taskSource.TrySetResult(true);
            });

            await taskSource.Task;
        }        

        private async void OnLogin(object sender, EventArgs e)
        {
            
        }

        private void OnCloseButtonTapped(object sender, EventArgs e)
        {
            CloseAllPopup();
        }

        protected override bool OnBackgroundClicked()
        {
            CloseAllPopup();
            return false;
        }

        async void CloseAllPopup()
        {
            await PopupNavigation.Instance.PopAllAsync(true);
        }

    }
}

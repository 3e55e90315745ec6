/*
 * Shows a popup with a title, a description and an optional image loaded from a URL, closed by the
 * close button or a background tap, either of which pops every open popup. When animation is
 * enabled, the appearing hooks first shrink and hide the close image and size the frame from its
 * children, then animate the close image and title in together. Disappearing fades both labels,
 * then shrinks the frame height to 170 before it completes.
 */
using System;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;

namespace Savings
{
    /// <summary>
    /// Popup showing a title, a description and an optional image
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MsgPopup : Rg.Plugins.Popup.Pages.PopupPage
    {
        public MsgPopup(string Title, string Desc, string Url)
        {
            InitializeComponent();
            lblTitle.Text = Title;
            lblDesc.Text = Desc;

            // An empty Url hides the image and skips loading it; any other value must be an
            // absolute URI that the Uri constructor accepts.
            if(Url == "")
            {
                PopupImage.IsVisible = false;
                return;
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

            // Setting -1 clears any explicit height so the frame sizes to its content, which the
            // non-animated path keeps.
            FrameContainer.HeightRequest = -1;

            if (!IsAnimationEnabled)
            {
                CloseImage.Rotation = 0;
                CloseImage.Scale = 1;

                CloseImage.Opacity = 1;
                return;
            }
            else
            {
                // These are the starting values that OnAppearingAnimationEndAsync animates back to
                // rotation 0, scale 1 and opacity 1 over 250 ms.
                CloseImage.Rotation = 30;
                CloseImage.Scale = 0.3f;

                CloseImage.Opacity = 0;
            }

            // For example, an image height of 200, a title of 30 and a description of 60 request
            // 390.
            FrameContainer.HeightRequest = PopupImage.Height + lblTitle.Height + lblDesc.Height +100;
        }

        protected override async Task OnAppearingAnimationEndAsync()
        {

            if (!IsAnimationEnabled)
            {
                return;
            }

            await Task.WhenAll(
          
                 CloseImage.FadeTo(1, 250),
                CloseImage.ScaleTo(1, 250, Easing.SpringOut),
                CloseImage.RotateTo(0, 250),
                lblTitle.ScaleTo(1, 250),
                lblTitle.FadeTo(1, 250));
        }

        protected override async Task OnDisappearingAnimationBeginAsync()
        {
            if (!IsAnimationEnabled)
            {
                return;
            }
            // Animate returns no task, so its finished callback completes this source, letting the
            // method await the whole height animation.
            var taskSource = new TaskCompletionSource<bool>();



            var currentHeight = FrameContainer.Height;



            await Task.WhenAll(
             
                lblDesc.FadeTo(0, 250),
              
                 lblTitle.FadeTo(0, 250)
            );
          
            // Steps HeightRequest from the current height to 170 every 16 ms over 250 ms; the
            // finished callback then waits 300 ms more before signalling.
            FrameContainer.Animate("HideAnimation",
                d => FrameContainer.HeightRequest = d,
                currentHeight,
                170,
                16,
                250, null,
                async (d, b) =>
                {
                    await Task.Delay(300);
                    taskSource.TrySetResult(true);

                });

            await taskSource.Task;
        }
        async void OnLogin(object sender, EventArgs e)
        {
        }

        void OnCloseButtonTapped(object sender, EventArgs e)
        {
            CloseAllPopup();
        }
        protected override bool OnBackgroundClicked()
        {
            CloseAllPopup();

            // Returning false leaves the closing to CloseAllPopup.
            return false;
        }

        async void CloseAllPopup()
        {
            await PopupNavigation.Instance.PopAllAsync();
        }
        
        private async void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
        }
    }
}

/*
 * A popup for confirming a mobile number by one-time code. It animates its controls in when it
 * appears and collapses its frame when it disappears. Sending requests a code for the typed
 * number; the response body is kept in OTP and the number in OtpMobile. Verifying compares the
 * typed code against that stored body and, on a match, PUTs the number with App.Email and updates
 * App state. Verify therefore depends on a prior successful send, because OTP stays null until
 * then.
 */
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Pages;
using System;
using System.Net.Http;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Savings
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MobilePopupPage : PopupPage
    {
        /// <summary>
        /// Raw response body from the send request. It is null until a send succeeds and is
        /// replaced by each later successful send.
        /// </summary>
        private string OTP { get; set; }
        /// <summary>
        /// The number the code was sent to. The update uses this value, not the text box, so
        /// editing the box after sending does not change which number is saved.
        /// </summary>
        private string OtpMobile { get; set; }
        /// <summary>
        /// Supplies the client, base URL and response slot used by both requests. Each call
        /// overwrites response.
        /// </summary>
        Models.Methods G_Obj = new Models.Methods();
        public MobilePopupPage()
        {
            InitializeComponent();
        }

        #region Animation inheritance
        protected override void OnAppearingAnimationBegin()
        {
            base.OnAppearingAnimationBegin();

            // Clears any height left by the hide animation so the frame sizes to its content again
            // when reopened.
            FrameContainer.HeightRequest = -1;

            if (IsAnimationEnabled)
            {
                // Start values that the end animation moves back to rest.
                CloseImage.Rotation = 30;
                CloseImage.Scale = 0.3;
                CloseImage.Opacity = 0;
                btnSend.Scale = 0.3;
                btnSend.Opacity = 0;
                txtMobile.TranslationX = txtOTP.TranslationX = -10;
                txtMobile.Opacity = txtOTP.Opacity = 0;
            }
            else
            {
                // With animation off, the end and disappear overrides return early, so the final
                // values are set here directly.
                CloseImage.Rotation = 0;
                CloseImage.Scale = 1;
                CloseImage.Opacity = 1;
                btnSend.Scale = 1;
                btnSend.Opacity = 1;
                txtMobile.TranslationX = txtOTP.TranslationX = 0;
                txtMobile.Opacity = txtOTP.Opacity = 1;
            }
        }

        protected override async Task OnAppearingAnimationEndAsync()
        {
            if (!IsAnimationEnabled)
                return;

            var translateLength = 400u;
            // The mobile box slides and fades at once, and the OTP box starts 200 ms later. The
            // lambda is invoked immediately so its Task joins the WhenAll.
            await Task.WhenAll(
                txtMobile.TranslateTo(0, 0, translateLength, Easing.SpringOut),
                txtMobile.FadeTo(1, 250),
                new Func<Task>(async () => {
                    await Task.Delay(200);
                    await Task.WhenAll(
                        txtOTP.TranslateTo(0, 0, translateLength, Easing.SpringOut),
                        txtOTP.FadeTo(1, 250));
                })()
            );

            // The close image and send button animate only after both text boxes have finished.
            await Task.WhenAll(
                CloseImage.FadeTo(1, 250),
                CloseImage.ScaleTo(1, 250, Easing.SpringOut),
                CloseImage.RotateTo(0, 250),
                btnSend.ScaleTo(1, 250),
                btnSend.FadeTo(1, 250)
            );
        }

        protected override async Task OnDisappearingAnimationBeginAsync()
        {
            if (!IsAnimationEnabled)
                return;

            // Bridges the callback-based Animate to await, so disappearing waits for the collapse
            // plus 300 ms.
            var taskSource = new TaskCompletionSource<bool>();

            var currentHeight = FrameContainer.Height;

            await Task.WhenAll(
                    txtMobile.FadeTo(0, 250),
                    txtOTP.FadeTo(0, 250),
                    btnSend.FadeTo(0, 250)
                );
            // Shrinks HeightRequest from the current height to 170 over 250 ms, stepping every 16
            // ms.
            FrameContainer.Animate(
                "HideAnimation",
                d => FrameContainer.HeightRequest = d,
                currentHeight,
                170,
                16,
                250,
                finished: async (d, b) =>
                {
                    await Task.Delay(300);

                    taskSource.TrySetResult(true);
                });

            await taskSource.Task;
        }

        #endregion

        /// <summary>
        /// Shows a loading popup for a fixed 2 seconds, then a success popup; no request is made
        /// here.
        /// </summary>
        async void OnLogin(object sender, System.EventArgs e)
        {
            var loadingPage = new LoadingPopupPage();
            await Navigation.PushPopupAsync(loadingPage);

            await Task.Delay(2000);

            await Navigation.RemovePopupPageAsync(loadingPage);

            await Navigation.PushPopupAsync(new LoginSuccessPopupPage());
        }

        void OnCloseButtonTapped(object sender, System.EventArgs e)
        {
            CloseAllPopup();
        }
        protected override bool OnBackgroundClicked()
        {
            CloseAllPopup();
            return false;
        }

        /// <summary>
        /// Fire-and-forget: callers continue before the popups are gone.
        /// </summary>
        async void CloseAllPopup()
        {
            await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAllAsync(true);
        }

        async void btnSendOTP_ClickedAsync(object sender, System.EventArgs e)
        {
            
            // Checks run in order: empty, then length, then numeric. For example, "98765 4321" has
            // 10 characters but fails the parse.
            if (string.IsNullOrEmpty(txtMobile.Text))
            {
                await DisplayAlert(App.RootName, "Mobile No Should Not be empty", "Ok");
                return;
            }
            else if (txtMobile.Text.ToString().Length != 10)
            {
                await DisplayAlert(App.RootName, "Mobile No must be 10 Characters", "Ok");
                return;
            }
            else if (double.TryParse(txtMobile.Text.ToString(), out double mbleno) == false)
            {
                await DisplayAlert(App.RootName, "Special Characters not allowed", "Ok");
                return;
            }
            var url = "usermaster/SendOTPSMS";
            var Data = url + "?" + "Mobile=" + txtMobile.Text.ToString();
            try
            {
                // On a non-success status, nothing is shown and OTP keeps its previous value.
                G_Obj.response = await G_Obj.client.GetAsync(G_Obj.URL + Data);

                if (G_Obj.response.IsSuccessStatusCode)
                {
                    
                    lblLoading.IsVisible = false;
                    lblLoading.IsRunning = false;
                    var Response = G_Obj.response.Content.ReadAsStringAsync().Result;
                    OTP = Convert.ToString(Response);
                    // The number is captured only after a successful response.
                    OtpMobile = txtMobile.Text.ToString();
                    return;

                }
            }
            catch(Exception ex)
            {
                lblLoading.IsVisible = false;
                lblLoading.IsRunning = false;
                await DisplayAlert("Error", "Something Went Wrong." + Environment.NewLine + " Please Try Again Later", "OK");

                return;
            }
        }

        async void btnVerifyOTP_ClickedAsync(object sender, System.EventArgs e)
        {
            if (string.IsNullOrEmpty(txtOTP.Text))
            {
                await DisplayAlert(App.RootName, "User Mobile No Not Exist", "Ok");
                return;
            }
            else if (OTP != null && OTP.Length >= 2 && txtOTP.Text == OTP.Substring(1, OTP.Length - 2))
            {
                var updateurl = "UserMaster/UpdateMobileNo";
                // Both values are escaped because they travel in the query string. The PUT body is
                // empty JSON.
                var URLData = updateurl + "?Email=" + Uri.EscapeDataString(App.Email.ToString()) + "&Mobile=" + Uri.EscapeDataString(OtpMobile);
                try
                {
                    G_Obj.response = await G_Obj.client.PutAsync(G_Obj.URL + URLData, new StringContent("", System.Text.Encoding.UTF8, "application/json"));

                    if (G_Obj.response.IsSuccessStatusCode)
                    {
                        // Success updates App state and closes every popup, including this one.
                        App.MobileNoUpdated = true;
                        App.Mobile = OtpMobile;
                        CloseAllPopup();

                    }
                    else
                    {
                        App.MobileNoUpdated = false;
                        await DisplayAlert(App.RootName, "Failed", "OK");
                    }
                }
                catch(Exception ex)
                {
                    await DisplayAlert("Error", "Something Went Wrong." + Environment.NewLine + " Please Try Again Later", "OK");

                    return;
                }
            }
            else
            {
                await DisplayAlert(App.RootName, "Invalid OTP", "OK");
                return;
            }
        }
    }
}

/*
 * Registers a new user in two steps on one page: the sign-up form is validated, an OTP is
 * requested for the mobile number, and then the account is created once the typed OTP matches.
 * When the page appears, it loads the state list into cmbState and keeps the parsed list in State.
 * The selection handler maps the chosen name back to a STATEMAST in costid, and its STATEID is
 * sent as COSTID at sign-up. OTP is filled by the send and resend handlers and read by the submit
 * handler, so sending must happen before submitting. All HTTP calls go through G_Obj, which holds
 * the client, the base URL and the last response.
 */
using Plugin.Connectivity;
using Rg.Plugins.Popup.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using Savings.Forms;
using System.Text.RegularExpressions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using static Savings.Forms.NewMemberJoin;

namespace Savings
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SignUp : ContentPage
    {
        /// <summary>
        /// Shared by every handler on this page; each request overwrites G_Obj.response, so a
        /// handler must read the response before another request starts.
        /// </summary>
        Models.Methods G_Obj = new Models.Methods();
        /// <summary>
        /// The state that is currently chosen. It starts as an empty STATEMAST, is set to the first
        /// loaded state on appear, and is replaced whenever the picker selection changes.
        /// </summary>
        STATEMAST costid = new STATEMAST();

        public SignUp()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Validates the form, checks that the mobile number is not already registered, asks the
        /// server to send an OTP, and then swaps the visible panel from slSignUp to slOTP. Any
        /// early return leaves the sign-up panel showing.
        /// </summary>
        private async void btnSignUp_Clicked(object sender, EventArgs e)
        {
            try
            {
                if (!CrossConnectivity.Current.IsConnected)
                {
                    await DisplayAlert(App.RootName, "Unstable Internet connection", "OK");
                    return;
                }

                // These first checks only test that fields are present or selected and run while
                // the page is still enabled, so these returns have nothing to re-enable.
                if (string.IsNullOrEmpty(txtName.Text))
                {
                    await DisplayAlert(App.RootName, "Please Enter Name", "OK");
                    return;
                }
                if (string.IsNullOrEmpty(txtMobile.Text))
                {
                    await DisplayAlert(App.RootName, "Please Enter Valid Mobile No.", "OK");
                    return;
                }

                var valid = txtEmail.Text;
                var Validemail = new Regex(@"^(([^<>()\[\]\\.,;:\s@""]+(\.[^<> ()\[\]\\.,;:\s@""]+)*)|("".+ ""))@((\[[0-9]{1,3}\.[0-9]{1,3}\.[0-9]{1,3}\.[0-9]{1,3}\])|(([a-zA-Z\-0-9]+\.)+[a-zA-Z]{2,}))$");

                if (!string.IsNullOrEmpty(txtEmail.Text))
                {
                    if (!Validemail.Match(valid).Success)
                    {
                        await DisplayAlert(App.RootName, "Please Enter Valid Email ID", "OK");
                        return;
                    }
                }
                else
                {
                    await DisplayAlert(App.RootName, "Please Enter Email ID", "OK");
                    return;
                }
                if (string.IsNullOrEmpty(txtPwd.Text))
                {
                    await DisplayAlert(App.RootName, "Please Enter Password", "OK");
                    return;
                }
                if (string.IsNullOrEmpty(txtConfirmPwd.Text))
                {
                    await DisplayAlert(App.RootName, "Please Enter Your Confirm Password", "OK");
                    return;
                }
                if (cmbState.SelectedItem == null)
                {
                    await DisplayAlert(App.RootName, "Please Select State", "OK");
                    return;
                }
                // From here on the page is disabled, so every failure branch below must set
                // Content.IsEnabled back to true before it returns.
                Content.IsEnabled = false;

                if (txtName.Text == "" || txtName.Text == null)   //name empty
                {
                    lblLoading.IsVisible = false;
                    lblLoading.IsRunning = false;
                    await DisplayAlert(App.RootName, "Invalid User Name", "OK");
                    Content.IsEnabled = true;
                    return;
                }
                // The mobile pattern allows an optional leading 0 or 1, then three digits starting
                // with 6 to 9 (optionally in parentheses), then three and four digits with
                // optional '-', ' ' or '.' separators. For example, "9876543210" passes and
                // "5876543210" fails on its first digit.
                if (txtMobile.Text == "" || txtMobile.Text == null || !Regex.IsMatch(txtMobile.Text, @"^[01]?[- .]?(\([6-9]\d{2}\)|[6-9]\d{2})[- .]?\d{3}[- .]?\d{4}$"))  //mobile empty
                {
                    lblLoading.IsVisible = false;
                    lblLoading.IsRunning = false;
                    await DisplayAlert(App.RootName, "Invalid Mobile No.", "OK");
                    Content.IsEnabled = true;
                    return;
                }

                // This adds a minimum of 10 characters to the pattern, so a number such as "1 987
                // 654 3210" passes both checks.
                if (txtMobile.Text.Length < 10)  //mobile lenth should be 10 digits
                {
                    lblLoading.IsVisible = false;
                    lblLoading.IsRunning = false;
                    await DisplayAlert(App.RootName, "Invalid Mobile No.", "OK");
                    Content.IsEnabled = true;
                    return;
                }

                var Inputemail = new Regex(@"^(([^<>()\[\]\\.,;:\s@""]+(\.[^<> ()\[\]\\.,;:\s@""]+)*)|("".+ ""))@((\[[0-9]{1,3}\.[0-9]{1,3}\.[0-9]{1,3}\.[0-9]{1,3}\])|(([a-zA-Z\-0-9]+\.)+[a-zA-Z]{2,}))$");
                var match = Inputemail.Match(txtEmail.Text);
                if (txtEmail.Text == "" || txtEmail.Text == null || !match.Success)    //Invalid email
                {
                    lblLoading.IsVisible = false;
                    lblLoading.IsRunning = false;
                    await DisplayAlert(App.RootName, "Invalid Email", "OK");
                    Content.IsEnabled = true;
                    return;
                }

                if (txtPwd.Text == "" || txtPwd.Text == null)   //password empty
                {
                    lblLoading.IsVisible = false;
                    lblLoading.IsRunning = false;
                    await DisplayAlert(App.RootName, "Invalid Password", "OK");
                    Content.IsEnabled = true;
                    return;
                }
                // Compares with the current culture, so the two passwords must match exactly,
                // including case.
                if (!string.Equals(txtPwd.Text, txtConfirmPwd.Text, StringComparison.CurrentCulture))   //password conf password not same
                {
                    lblLoading.IsVisible = false;
                    lblLoading.IsRunning = false;
                    await DisplayAlert(App.RootName, "Password Mismatch", "OK");
                    Content.IsEnabled = true;
                    return;
                }

                // Because the confirm password already equals the password at this point, this
                // rejects a password that is the same as the mobile number.
                if (string.Equals(txtMobile.Text, txtConfirmPwd.Text, StringComparison.CurrentCulture))   //mobile and password same
                {
                    lblLoading.IsVisible = false;
                    lblLoading.IsRunning = false;
                    await DisplayAlert(App.RootName, "Mobile No. and Password Should Not Be Same", "OK");
                    Content.IsEnabled = true;
                    return;
                }

                lblLoading.IsVisible = true;
                lblLoading.IsRunning = true;

                var Chkuname = G_Obj.GetApi("UserMaster/CheckUname?Uname=" + txtMobile.Text.ToString());
                // The server's reply is compared in its raw JSON form, quotes included, so only
                // the exact text "1" in quotes counts as an existing user.
                if (Chkuname == "\"1\"")
                {
                    lblLoading.IsVisible = false;
                    lblLoading.IsRunning = false;
                    await DisplayAlert(App.RootName, "User Mobile No. Already Exist", "Ok");
                    Content.IsEnabled = true;
                    return;
                }

                lblLoading.IsVisible = true;
                lblLoading.IsRunning = true;

                var path = "USERMASTER/OTP";
                // The mobile number goes into the query unescaped; tempName picks the SMS template
                // that the server uses for the OTP message.
                path = path + "?Mobile=" + txtMobile.Text.ToString() + "&tempName=SMS_AC_NEW";
                try
                {
                    G_Obj.response = await G_Obj.client.GetAsync(G_Obj.URL + path);
                    if (G_Obj.response.IsSuccessStatusCode)
                    {
                        lblLoading.IsVisible = false;
                        lblLoading.IsRunning = false;
                        var jsonStr = G_Obj.response.Content.ReadAsStringAsync().Result;
                        // Stores the raw response body, quotes included; btnSubOTP_Clicked strips
                        // the first and last characters before comparing.
                        OTP = Convert.ToString(jsonStr);
                        await DisplayAlert(App.RootName, "OTP has been sent ,Please Verify", "Ok");
                    }
                    else
                    {
                        lblLoading.IsVisible = false;
                        lblLoading.IsRunning = false;
                        await DisplayAlert(App.RootName, "Please Check Connection", "OK");
                        Content.IsEnabled = true;
                        return;
                    }
                }
                catch (Exception ex)
                {
                    lblLoading.IsVisible = false;
                    lblLoading.IsRunning = false;
                    await DisplayAlert("Error", "Something Went Wrong." + Environment.NewLine + " Please Try Again Later", "OK");
                    Content.IsEnabled = true;
                    return;
                }

                // Switching panels is the step that moves the user to OTP entry; it is reached
                // only after the OTP request succeeds.
                slSignUp.IsVisible = false;
                slOTP.IsVisible = true;
                if (txtEmail.Text == null)
                {
                    txtEmail.Text = "";
                }
                lblLoading.IsVisible = false;
                lblLoading.IsRunning = false;
                Content.IsEnabled = true;
            }
            catch (Exception ex)
            {
                lblLoading.IsVisible = false;
                lblLoading.IsRunning = false;
                await DisplayAlert("Error", "Something Went Wrong." + Environment.NewLine + " Please Try Again Later", "OK");
                Content.IsEnabled = true;
                return;
            }
        }

        /// <summary>
        /// Holds the last OTP response body. It stays null until an OTP request succeeds, and each
        /// resend replaces it, so only the newest code is accepted.
        /// </summary>
        string OTP { get; set; }
        /// <summary>
        /// Checks the typed OTP and, on a match, posts the sign-up data. A wrong code reveals the
        /// resend button instead.
        /// </summary>
        private async void btnSubOTP_Clicked(object sender, EventArgs e)
        {
            if (!CrossConnectivity.Current.IsConnected)
            {
                await DisplayAlert(App.RootName, "Unstable Internet Connection", "OK");
                return;
            }
            Content.IsEnabled = false;
            // Drops the first and last characters of the stored body. For example, a 6-character
            // body such as a quoted "4821" becomes Substring(1, 4), which is 4821. The Length > 2
            // test keeps the substring length at least 1.
            if (!string.IsNullOrEmpty(OTP) && OTP.Length > 2 && txtOTP.Text == OTP.Substring(1, OTP.Length - 2))
            {
                var path = "UserMaster/Signup";
                path = path + "?Pname=" + txtName.Text.ToString();
                path = path + "&Mobile=" + txtMobile.Text.ToString();
                // Email and password are escaped because they may contain characters such as '&'
                // or '+' that would break the query. Name and mobile are added as typed, and
                // txtName_TextChanged limits the name to letters, apostrophes and spaces.
                path = path + "&Email=" + Uri.EscapeDataString(txtEmail.Text.ToString());
                path = path + "&Pwd=" + Uri.EscapeDataString(txtPwd.Text.ToString());
                path = path + "&COSTID=" + costid.STATEID.ToString();
                try
                {
                    G_Obj.response = await G_Obj.client.PostAsync(G_Obj.URL + path, new StringContent("", System.Text.Encoding.UTF8, "application/json"));
                    if (G_Obj.response.IsSuccessStatusCode)
                    {
                        lblLoading.IsVisible = false;
                        lblLoading.IsRunning = false;
                        var jsonStr = G_Obj.response.Content.ReadAsStringAsync().Result;
                        await DisplayAlert(App.RootName, "Account Created Successfully", "OK");
                        var page = new Login();
                        // Replacing MainPage with a new navigation root removes this page from the
                        // stack, so Back cannot return to the sign-up form.
                        Application.Current.MainPage = new NavigationPage(page);
                    }
                    else
                    {
                        lblLoading.IsVisible = false;
                        lblLoading.IsRunning = false;
                        await DisplayAlert(App.RootName, "Please Check Connection", "OK");
                        Content.IsEnabled = true;
                    }
                }
                catch (Exception ex)
                {
                    lblLoading.IsVisible = false;
                    lblLoading.IsRunning = false;
                    await DisplayAlert("Error", "Something Went Wrong." + Environment.NewLine + " Please Try Again Later", "OK");
                    Content.IsEnabled = true;
                    return;
                }
            }
            else
            {
                // Shown only after a failed match, so the user can request a fresh code once the
                // first one is rejected.
                btnReSendOTP.IsVisible = true;
                await DisplayAlert(App.RootName, "Invalid OTP", "OK");
                Content.IsEnabled = true;
            }
            // Re-enables the page on every path, including after the success alert, before the
            // main page is swapped.
            Content.IsEnabled = true;
        }

        /// <summary>
        /// Requests a new OTP for the same mobile number and overwrites OTP. The button is disabled
        /// while the request is in flight so that repeated taps do not send several SMS messages.
        /// </summary>
        private async void btnReSendOTP_Clicked(object sender, EventArgs e)  //RESEND OTP
        {
            if (!CrossConnectivity.Current.IsConnected)
            {
                await DisplayAlert(App.RootName, "Unstable Internet connection", "OK");
                return;
            }
            btnReSendOTP.IsEnabled = false;
            lblLoading.IsVisible = true;
            lblLoading.IsRunning = true;

            var path = "USERMASTER/OTP";
            path = path + "?Mobile=" + txtMobile.Text.ToString() + "&tempName=SMS_AC_NEW";
            try
            {
                G_Obj.response = await G_Obj.client.GetAsync(G_Obj.URL + path);
                // Only a success status updates OTP and shows a message; otherwise the previous
                // code remains the one that will be accepted.
                if (G_Obj.response.IsSuccessStatusCode)
                {
                    lblLoading.IsVisible = false;
                    lblLoading.IsRunning = false;
                    var jsonStr = G_Obj.response.Content.ReadAsStringAsync().Result;
                    OTP = Convert.ToString(jsonStr);
                    await DisplayAlert(App.RootName, "OTP has been sent again,Please Verify", "Ok");
                }
            }
            catch (Exception ex)
            {
                lblLoading.IsVisible = false;
                lblLoading.IsRunning = false;
                await DisplayAlert("Error", "Something Went Wrong." + Environment.NewLine + " Please Try Again Later", "OK");
            }
            btnReSendOTP.IsEnabled = true;
        }

        /// <summary>
        /// Loads the state list each time the page appears and rebuilds the picker from scratch, so
        /// the names in the picker always come from the latest fetch.
        /// </summary>
        private async void ContentPage_AppearingAsync(object sender, EventArgs e)
        {
            if (!CrossConnectivity.Current.IsConnected)
            {
                await DisplayAlert(App.RootName, "Unstable Internet connection", "OK");
                return;
            }
            try
            {
                G_Obj.response = await G_Obj.client.GetAsync(G_Obj.URL + "Costcentre/GetStateMast");
                if (G_Obj.response.IsSuccessStatusCode)
                {
                    State = Newtonsoft.Json.JsonConvert.DeserializeObject<List<STATEMAST>>(Convert.ToString(G_Obj.response.Content.ReadAsStringAsync().Result));
                    // The selection is cleared before the items, so the picker is not left
                    // pointing at an entry that no longer exists.
                    cmbState.SelectedItem = null;
                    cmbState.Items.Clear();
                    foreach (STATEMAST s in State)
                    {
                        cmbState.Items.Add(s.STATENAME.ToString());
                    }
                    // An empty list leaves costid unchanged; otherwise the first state becomes the
                    // default until the user picks one.
                    if (State.Count > 0)
                    {
                        costid = State[0];
                    }
                }
            }
            catch (Exception ex)
            {
                await DisplayAlert("Error", "Something Went Wrong." + Environment.NewLine + " Please Try Again Later", "OK");
            }
            lblLoading.IsVisible = false;
            lblLoading.IsRunning = false;
        }

        private void BtnSignup_Clicked_1(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// The page is disabled while navigating, so a second tap cannot push NotificationPage
        /// twice.
        /// </summary>
        private async void ToolbarItem_Clicked(object sender, EventArgs e)
        {
            Content.IsEnabled = false;
            var page = new NotificationPage();
            await Navigation.PushAsync(page);
            Content.IsEnabled = true;
        }

        /// <summary>
        /// Maps the selected name back to its STATEMAST by exact name match, taking the first state
        /// if names repeat. Resetting costid first means a cleared picker or a missing list leaves
        /// an empty STATEMAST rather than the previous state.
        /// </summary>
        private void cmbState_SelectedIndexChanged(object sender, EventArgs e)
        {
            costid = new STATEMAST();
            if (cmbState.SelectedItem == null || State == null)
                return;
            costid = State.Where(s => s.STATENAME == cmbState.SelectedItem.ToString()).FirstOrDefault();
        }
        private void txtName_TextChanged(object sender, TextChangedEventArgs e)
        {
            // The character class allows letters, the apostrophe and the space. When a keystroke
            // breaks it, the last character is dropped; that assignment raises TextChanged again,
            // so "Ann5" is trimmed to "Ann" and then checked again.
            var ValidFirstName = Regex.IsMatch(e.NewTextValue, @"^[a-zA-Z' ']+$");
            if ((e.NewTextValue.Length > 0))
                ((Entry)sender).Text = ValidFirstName ? e.NewTextValue : e.NewTextValue.Remove(e.NewTextValue.Length - 1);
        }

        /// <summary>
        /// Subscribes here and unsubscribes in OnDisappearing so that the handlers are attached
        /// exactly once per appearance and do not pile up when the page is shown again.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();

            txtPwd.Focused += InputFocused;
            txtConfirmPwd.Focused += InputFocused;
            txtPwd.Unfocused += InputUnfocused;
            txtConfirmPwd.Unfocused += InputUnfocused;
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            txtPwd.Focused -= InputFocused;
            txtConfirmPwd.Focused -= InputFocused;
            txtPwd.Unfocused -= InputUnfocused;
            txtConfirmPwd.Unfocused -= InputUnfocused;

        }
        private void InputFocused(object sender, EventArgs args)
        {
            // Slides the whole content up 230 units over 250 ms while either password field has
            // focus.
            Content.LayoutTo(new Rectangle(0, -230, Content.Bounds.Width, Content.Bounds.Height), 250, Easing.Linear);
        }

        private void InputUnfocused(object sender, EventArgs args)
        {
            // Moves the content back to its original position when focus leaves a password field.
            Content.LayoutTo(new Rectangle(0, 0, Content.Bounds.Width, Content.Bounds.Height), 250, Easing.Linear);
        }

        /// <summary>
        /// Warns as soon as exactly 10 characters have been typed and they fail the same mobile
        /// pattern that sign-up uses. It only alerts and does not change the text;
        /// btnSignUp_Clicked still performs the binding check.
        /// </summary>
        private async void txtMobile_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (e.NewTextValue.Length == 10)
            {
                bool ValidMobileNos = Regex.IsMatch(e.NewTextValue, @"^[01]?[- .]?(\([6-9]\d{2}\)|[6-9]\d{2})[- .]?\d{3}[- .]?\d{4}$");
                if (e.NewTextValue.Length > 0 && !ValidMobileNos == true)
                {
                    await DisplayAlert("", "Invalid Mobile No.", "OK");
                }
            }
        }
    }
}

/*
 * Collects a member's contact and address details for joining a scheme and sends them to the
 * server. The constructor fills the form from App.userProfile and shows the scheme name and amount
 * it is given. btnJoin_Clicked checks connectivity and the fields, then posts the scheme id, the
 * amount and the details as JSON to JoinScheme/NewJoin under App.Mobile. Only a successful reply
 * replaces App.userProfile with the entered details and leaves the page; otherwise the page and
 * the old profile stay.
 */
using Newtonsoft.Json;
using Plugin.Connectivity;
using System;
using System.Net.Http;
using System.Text;
using System.Text.RegularExpressions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Savings.Forms
{
    /// <summary>
    /// The member's details for joining the chosen scheme with the chosen amount; the server
    /// opens the new scheme account, and the page goes back to JoinScheme, which returns home.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AddressInfo : ContentPage
    {
        Models.Methods G_Obj = new Models.Methods();
        /// <summary>
        /// Kept from the constructor and sent unchanged as SCHEMEID and AMOUNT; neither is checked
        /// on this page.
        /// </summary>
        string SchemeId;
        string Amount;

        public AddressInfo(string schemeId, string schemeName, string amount)
        {
            InitializeComponent();
            SchemeId = schemeId;
            Amount = amount;
            lblScheme.Text = schemeName;
            lblAmount.Text = "Amount : " + amount;
            // App.userProfile is read field by field, so it must be set before this page is built.
            App.UserProfile p = App.userProfile;
            txtName.Text = p.PNAME;
            txtAlterMobile.Text = p.ALTERMOBILENO;
            // A profile without an email shows App.Email instead, and whatever the field then
            // holds is sent as EMAILID.
            txtEmail.Text = p.EMAILID ?? App.Email;
            txtDoorNo.Text = p.DOORNO;
            txtAddress1.Text = p.ADDRESS1;
            txtAddress2.Text = p.ADDRESS2;
            txtArea.Text = p.AREA;
            txtCity.Text = p.CITY;
            txtPincode.Text = p.PINCODE;
            txtState.Text = p.STATE;
            txtCountry.Text = p.COUNTRY ?? "India";
        }

        private async void btnJoin_Clicked(object sender, EventArgs e)
        {
            // The checks run in this order and stop at the first failure, so the member sees one
            // alert at a time and nothing is sent until all pass.
            if (!CrossConnectivity.Current.IsConnected)
            {
                await DisplayAlert(App.RootName, "Unstable Internet connection", "OK");
                return;
            }
            if (string.IsNullOrWhiteSpace(txtName.Text))
            {
                await DisplayAlert(App.RootName, "Please Enter Name", "OK");
                return;
            }
            // The alternate number is optional: empty passes; otherwise it must be ten digits
            // starting with 6 to 9, so 9876543210 passes while 5876543210 and 987654321 are
            // rejected.
            if (!string.IsNullOrEmpty(txtAlterMobile.Text) && !Regex.IsMatch(txtAlterMobile.Text, @"^[6-9]\d{9}$"))
            {
                await DisplayAlert(App.RootName, "Invalid Mobile No.", "OK");
                return;
            }
            if (string.IsNullOrWhiteSpace(txtDoorNo.Text))
            {
                await DisplayAlert(App.RootName, "Please Enter Door No.", "OK");
                return;
            }
            if (string.IsNullOrWhiteSpace(txtAddress1.Text))
            {
                await DisplayAlert(App.RootName, "Please Enter Address", "OK");
                return;
            }
            if (string.IsNullOrWhiteSpace(txtCity.Text))
            {
                await DisplayAlert(App.RootName, "Please Enter City", "OK");
                return;
            }
            // The pincode must be exactly six digits with nothing around them: 600001 passes,
            // while 60001 or "600001 " is rejected.
            if (string.IsNullOrEmpty(txtPincode.Text) || !Regex.IsMatch(txtPincode.Text, @"^\d{6}$"))
            {
                await DisplayAlert(App.RootName, "Please Enter Valid Pincode", "OK");
                return;
            }
            if (string.IsNullOrWhiteSpace(txtState.Text))
            {
                await DisplayAlert(App.RootName, "Please Enter State", "OK");
                return;
            }
            if (string.IsNullOrWhiteSpace(txtCountry.Text))
            {
                await DisplayAlert(App.RootName, "Please Enter Country", "OK");
                return;
            }
            // Required fields are trimmed; the pincode and the optional fields go as typed, and an
            // optional field left empty may be null.
            App.UserProfile p = new App.UserProfile
            {
                PNAME = txtName.Text.Trim(),
                ALTERMOBILENO = txtAlterMobile.Text,
                EMAILID = txtEmail.Text,
                DOORNO = txtDoorNo.Text.Trim(),
                ADDRESS1 = txtAddress1.Text.Trim(),
                ADDRESS2 = txtAddress2.Text,
                AREA = txtArea.Text,
                CITY = txtCity.Text.Trim(),
                PINCODE = txtPincode.Text,
                STATE = txtState.Text.Trim(),
                COUNTRY = txtCountry.Text.Trim()
            };
            // The form is disabled while the post runs, so a second tap cannot send a second join;
            // both the reply path and the catch re-enable it before showing any alert.
            Content.IsEnabled = false;
            lblLoading.IsVisible = true;
            lblLoading.IsRunning = true;
            try
            {
                // Members taken from p keep their property names as JSON keys, so the body reads
                // SCHEMEID, AMOUNT, PNAME and so on through COUNTRY.
                string body = JsonConvert.SerializeObject(new
                {
                    SCHEMEID = SchemeId, AMOUNT = Amount, p.PNAME, p.ALTERMOBILENO, p.EMAILID, p.DOORNO,
                    p.ADDRESS1, p.ADDRESS2, p.AREA, p.CITY, p.PINCODE, p.STATE, p.COUNTRY
                });
                G_Obj.response = await G_Obj.client.PostAsync(G_Obj.URL + "JoinScheme/NewJoin?Mobileno=" + App.Mobile, new StringContent(body, Encoding.UTF8, "application/json"));
                lblLoading.IsVisible = false;
                lblLoading.IsRunning = false;
                Content.IsEnabled = true;
                // Any status that is not a success is reported as a connection problem, and
                // App.userProfile keeps its old value.
                if (G_Obj.response.IsSuccessStatusCode)
                {
                    App.userProfile = p;
                    await DisplayAlert(App.RootName, "Scheme Joined Successfully", "OK");
                    await Navigation.PopAsync();
                }
                else
                {
                    await DisplayAlert(App.RootName, "Please Check Connection", "OK");
                }
            }
            catch (Exception)
            {
                // An exception from the post lands here; the entered details stay on the form for
                // another try.
                lblLoading.IsVisible = false;
                lblLoading.IsRunning = false;
                Content.IsEnabled = true;
                await DisplayAlert("Error", "Something Went Wrong." + Environment.NewLine + " Please Try Again Later", "OK");
            }
        }
    }
}

using System;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Plugin.Connectivity;
using Plugin.Fingerprint.Abstractions;
using Plugin.Fingerprint;
using Xamarin.Essentials ;
using Newtonsoft.Json;
using Rg.Plugins.Popup.Services;
using Android.Telephony;
using System.Net.Http;
using Savings.Models;
using Android.Content;
using System.Resources;
using System.Reflection;
using Android.Content.PM;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Savings
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Login : ContentPage
    {
        readonly Savings.Models.Methods G_Obj = new Savings.Models.Methods();
        String AppVer = "";
        String Alert = "";

        public Login()
        {
            InitializeComponent();
            if (App.LOCKWEBSITE == "Y")
            {
                Application.Current.MainPage = new NavigationPage(new MaintenancePage());
            }
            if (string.IsNullOrEmpty(txtUserName.Text) && string.IsNullOrEmpty(txtPwd.Text))
            {
                FingerPrintAsync();
            }
           
            imgLogin.HeightRequest = (App.ScreenHeight * 21) / 100;
            lblLoading.IsRunning = true ;
        }

        private async void FingerPrintAsync()
        {
            try
            {
                if (!CrossConnectivity.Current.IsConnected)
                {
                     await DisplayAlert(App.RootName, "Unstable Internet connection", "OK");
                    return;
                }
                GetDet();
                if (await CrossFingerprint.Current.GetAvailabilityAsync() == FingerprintAvailability.Available)
                {
                    Context context = Android.App.Application.Context;
                    string x = Android.Provider.Settings.Secure.GetString(context.ContentResolver, Android.Provider.Settings.Secure.AndroidId);
                    string UUID = System.Convert.ToString(x);
                    G_Obj.response = await G_Obj.client.GetAsync(G_Obj.URL + "UserMaster/GetMobileUUID?UUID=" + UUID);
                    if (G_Obj.response.IsSuccessStatusCode)
                    {
                        string response = G_Obj.response.Content.ReadAsStringAsync().Result;
                        response = System.Convert.ToString(response);
                        App.Mobile = response.Replace('"', ' ').Trim();
                    }
                    if (!string.IsNullOrEmpty(App.Mobile))
                    {
                        G_Obj.response = await G_Obj.client.GetAsync(G_Obj.URL + "UserMaster/GetUUID?Mobile=" + App.Mobile);
                        if (G_Obj.response.IsSuccessStatusCode)
                        {
                            string response = G_Obj.response.Content.ReadAsStringAsync().Result;
                            response = System.Convert.ToString(response);
                            App.UUID = response.Replace('"', ' ').Trim();
                        }
                    }
                    else
                    {
                        App.UUID = "";
                    }
                    x = Android.Provider.Settings.Secure.GetString(context.ContentResolver, Android.Provider.Settings.Secure.AndroidId);
                    UUID = System.Convert.ToString(x);

                    if (string.IsNullOrEmpty(App.Mobile))
                    {
                        Content.IsVisible = true;
                        return;
                    }
                    if ((await CrossFingerprint.Current.AuthenticateAsync("Welcome " + Environment.NewLine + Environment.NewLine + "Touch the Sensor!")).Authenticated)
                    {
                        Savings.Master.Master M = new Savings.Master.Master();
                        Application.Current.MainPage = new NavigationPage(M);
                        
                    }
                    else
                    {
                        btnFP.IsVisible = true;
                        Content.IsVisible = true;
                        btnFP.IsEnabled = true;
                    }
                }
                else
                {
                    btnFP.IsVisible = false;
                }
            }
            catch
            {

            }

        }
        private async void GetDet()
        {
            if (!CrossConnectivity.Current.IsConnected)
            {
                await DisplayAlert(App.RootName, "Unstable Internet connection", "OK");
                return;
            }
            try
            {
                GetCompany();
            }
            catch(Exception ex)
            {
                await DisplayAlert("Error", "Something Went Wrong." + Environment.NewLine + " Please Try Again Later", "Ok");
            }

         }

        private async void GetRate()
        {
            App.Rate Rate = new App.Rate();
            try
            {
                
                G_Obj.response = await G_Obj.client.GetAsync(G_Obj.URL + "GetRate/GetRate");
                if (G_Obj.response.IsSuccessStatusCode)
                {
                    var response = G_Obj.response.Content.ReadAsStringAsync().Result;
                    
                    App.rate = JsonConvert.DeserializeObject<App.Rate>(Convert.ToString(response));
                }
            }
            catch (Exception ex)
            {
                 
            }
        }


        private async void GetCompany()
        {
            try
            {
                G_Obj.response = await G_Obj.client.GetAsync(G_Obj.URL + "Company/GetCompany");
                if (G_Obj.response.IsSuccessStatusCode)
                {
                    var response = G_Obj.response.Content.ReadAsStringAsync().Result;

                    App.cmpProfile = JsonConvert.DeserializeObject<App.CmpProfile>(Convert.ToString(response));
                    GetRate();


                }
            }
            catch (Exception ex)
            {
                await DisplayAlert("Error", "Something Went Wrong." + Environment.NewLine + " Please Try Again Later", "Ok");
            }
        }

        private async Task<bool> VersionCheckAsync()
        {
            try 
            {
                Context context = Android.App.Application.Context;
                var CurVer = context.PackageManager.GetPackageInfo(context.PackageName, PackageInfoFlags.MetaData).VersionName;
                int BuildNumber = System.Convert.ToInt32(context.PackageManager.GetPackageInfo(context.PackageName, PackageInfoFlags.MetaData).VersionCode.ToString ());
                AssemblyName an = Assembly.GetExecutingAssembly().GetName();
                String Ver = an.VersionCompatibility.ToString();
                string OldVer = "";

                String responseString = "";
                G_Obj.response = await G_Obj.client.GetAsync(G_Obj.URL + "Company/APPVERSION");
                if (G_Obj.response.IsSuccessStatusCode)
                {
                    responseString = Convert.ToString(G_Obj.response.Content.ReadAsStringAsync().Result);
                    responseString = responseString.Replace("/\"",""); 
                    responseString = responseString.Replace('"', ' ');
                    OldVer = responseString.Trim();
                }

                MsgPopup _MsgPopup = new MsgPopup(App.RootName, "Update new version from Google Play store.", App.ImagePlayUrl);

                string[] CurVer_AR = OldVer.ToString().Split(new char[] { '.' });
                if (BuildNumber > Convert.ToInt32 (CurVer_AR[0].ToString()))
                {

                    G_Obj.response = await G_Obj.client.GetAsync(G_Obj.URL + "Company/UPDATEAPPVERSION?appversion=" + BuildNumber.ToString ());
                    if (G_Obj.response.IsSuccessStatusCode)
                    {
                        responseString = Convert.ToString(G_Obj.response.Content.ReadAsStringAsync().Result);
                        responseString = responseString.Replace("/\"", "");
                        responseString = responseString.Replace('"', ' ');
                        OldVer = responseString.Trim();
                    }
                }
                 

                if (BuildNumber < Convert.ToInt32 (CurVer_AR[0].ToString()))
                {
                    
                    await PopupNavigation.Instance.PushAsync(_MsgPopup);
                    _MsgPopup.Disappearing += (sender, e) => { PopUpDisappear(this, null); };
                    return false;
                }
                return true;
            }
            catch (Exception e)
            {
                return true;
            }
        }


        private async void ContentPage_AppearingAsync(object sender, EventArgs e)
        {
            if (App.Mobile != "")
            {
                txtUserName.Text = App.Mobile;
            }
            bool storeevalueavailable = Preferences.ContainsKey("MobileNo");
            if (storeevalueavailable == true)
            {
                string storedevalue = Preferences.Get("MobileNo", "");
                txtUserName.Text = storedevalue.ToString();
            }


             
            if (App.LOCKWEBSITE == "Y")
            {
                string responseString = "";
                G_Obj.response = await G_Obj.client.GetAsync(G_Obj.URL + "SoftControl/GetSoftControl?CTL=LOCKWEBSITE_ALERT");
                if (G_Obj.response.IsSuccessStatusCode)
                {
                    responseString = Convert.ToString(G_Obj.response.Content.ReadAsStringAsync().Result);
                    Alert = JsonConvert.DeserializeObject<string>(responseString);
                }

            }
            lblLoading.IsVisible = false;
            lblLoading.IsRunning = false;
        }

        private async void PopUpDisappear(object sender, EventArgs e)
        {
        }

        private async void PopUpDisappearingAsync(object sender, EventArgs e)
        {
            App.Pwd = txtPwd.Text.ToString();
            if (!App.MobileNoUpdated)
            {
                await DisplayAlert(App.RootName, "Update Mobile No.", "OK");
                return;
            }
            
            try
            {
                Savings.Master.Master M = new Savings.Master.Master();
                await Navigation.PushModalAsync(new NavigationPage(M));
            }
            catch (Exception ex)
            {
                await DisplayAlert(App.RootName, "Something Went Wrong." + Environment.NewLine + " Please Try Again Later", "OK");
                Content.IsEnabled = true;
            }

        }


        public async void btnLogInClick(object sender, EventArgs e)
        {
            lblLoading.IsVisible = true;
            lblLoading.IsRunning = true;
            txtUserName.Text = txtUserName.Text.Trim();
            Content.IsEnabled = false;
            if (!CrossConnectivity.Current.IsConnected)
            {
                await DisplayAlert(App.RootName, "Unstable Internet connection", "OK");
                return;
            }
            if (App.LOCKWEBSITE == "Y")
            {
                await DisplayAlert(App.RootName, Alert, "OK");
                Content.IsEnabled = false;
                return;
            }
            Content.IsEnabled = false;
            btnLogIn.Focus();
            if (string.IsNullOrEmpty(txtUserName.Text))
            {
                await DisplayAlert(App.RootName, "UserName Or PassWord " + Environment.NewLine + "Should Not Be Empty ", "OK");
                Content.IsEnabled = true;
                return;
            }

            if (string.IsNullOrEmpty(txtPwd.Text))
            {
                await DisplayAlert(App.RootName, "UserName Or PassWord " + Environment.NewLine + "Should Not Be Empty ", "OK");
                Content.IsEnabled = true;
                return;
            }
            App.Mobile = txtUserName.Text.ToString().TrimStart().TrimEnd().Trim();
            App.Pwd = txtPwd.Text.ToString();
            if (!await VersionCheckAsync())
            {
                lblLoading.IsRunning = false;
                lblLoading.IsRunning = false;
                Content.IsEnabled = true;
                return;
            }

            try
            {
                App.MobileNoUpdated = true;
                if (G_Obj.GetApi("UserMaster/CheckUname?Uname=" + txtUserName.Text.ToString()) == "\"0\"")
                {
                    lblLoading.IsVisible = false;
                    lblLoading.IsRunning = false;
                    await DisplayAlert(App.RootName, "User Mobile No. Not Exist", "Ok");
                    Content.IsEnabled = true;
                    return;
                }
                else
                {

                   
                    String x = Android.Provider.Settings.Secure.GetString(Android.App.Application.Context.ContentResolver, Android.Provider.Settings.Secure.AndroidId);
                    String UUID = System.Convert.ToString(x);
                    String TOKEN = DependencyService.Get<IDeviceId>().GetDeviceId();
                    String URl = "UserMaster/UpdateUUID?UMOBILENO=" + App.Mobile;
                        String Send_Values = "";
                    Send_Values += "{";
                    Send_Values += "\"UUID\":\"" + UUID + "\"";
                    Send_Values += ",\"TOKEN\":\"" + TOKEN + "\"";
                    Send_Values += "}";
                    G_Obj.response = await G_Obj.client.PutAsync(G_Obj.URL + URl, new StringContent(Send_Values, Encoding.UTF8, "application/json"));
                    App.TOKEN = TOKEN;
                    if ((chkRem.IsChecked))
                    {
                        if(string.IsNullOrEmpty(txtUserName.Text) && string.IsNullOrEmpty(txtUserName.Text))
                        {

                        Preferences.Set("MobileNo", App.Mobile.TrimStart().TrimEnd().Trim());
                        Preferences.Set("Password", App.Pwd.TrimStart().TrimEnd().Trim());
                        }
                    }

                }
            }
            catch (Exception ex)
            {
                
            }
            string Result = "0";
            try
            {
                G_Obj.response = await G_Obj.client.GetAsync(G_Obj.URL + "UserMaster/Login?Uname=" + Uri.EscapeDataString(txtUserName.Text) + "&Pwd=" + Uri.EscapeDataString(txtPwd.Text));
                if (G_Obj.response.IsSuccessStatusCode)
                {
                    var response = G_Obj.response.Content.ReadAsStringAsync().Result;
                    Result = Convert.ToString(response);
                }
            }
            catch (Exception ex)
            {
                lblLoading.IsVisible = false;
                lblLoading.IsRunning = false;
                await DisplayAlert("Error", "Something Went Wrong." + Environment.NewLine + " Please Try Again Later", "OK");
            }
         
            if (Result == "\"1\"")
            {
                do
                {
                    G_Obj.response = await G_Obj.client.GetAsync(G_Obj.URL + "UserMaster/Mobileno?Uname=" + Uri.EscapeDataString(txtUserName.Text) + "&Pwd=" + Uri.EscapeDataString(txtPwd.Text));
                    if (G_Obj.response.IsSuccessStatusCode)
                    {
                        var response = G_Obj.response.Content.ReadAsStringAsync().Result;
                        Result = Convert.ToString(response);
                        App.Mobile =response.Replace('"', ' ').Trim();
                        break;
                    }

                } while (App.Mobile.Contains("@"));
              
                
                G_Obj.response = await G_Obj.client.PostAsync( G_Obj.URL + "UserMaster/LoginEntry" + "?Mobile=" + txtUserName.Text + "&Datetime=" + DateTime.Now.ToString(), new StringContent("", Encoding.UTF8, "application/json"));
               
                if (App.Mobile.ToString() == "0")
                {
                    App.Email = txtUserName.Text.ToString();
                    App.MobileNoUpdated= false;
                    MobilePopupPage Obj = new MobilePopupPage();
                    await PopupNavigation.Instance.PushAsync(Obj);
                    Obj.Disappearing += (sender1, e1) => { PopUpDisappearingAsync(this, null); };

                }
                else
                {




                    lblLoading.BindingContext = "Loading";
                    try
                    {


                        Savings.Master.Master M = new Savings.Master.Master();
                        Application.Current.MainPage = new NavigationPage(M);
                    }
                    catch (Exception ex)
                    {
                        await DisplayAlert(App.RootName, "Something Went Wrong." + Environment.NewLine + " Please Try Again Later", "OK");
                        lblLoading.IsVisible = false;
                        lblLoading.IsRunning = false;
                        Content.IsEnabled = true;
                    }
                }
                if (!txtUserName.Text.Contains("@"))
                {
                    App.Mobile = txtUserName.Text.ToString().TrimStart().TrimEnd().Trim();
                }
                App.Pwd = txtPwd.Text.ToString();
            }
            else
            {
                await DisplayAlert(App.RootName, "UserName Or PassWord " + Environment.NewLine + "Incorrect ", "OK");
                lblLoading.IsVisible = false;
                lblLoading.IsRunning = false;
                Content.IsEnabled = true;
            }
            lblLoading.IsVisible = false;
            lblLoading.IsRunning = false;
            Content.IsEnabled = true;
        }

        private async void btnSignUp_Clicked(object sender, EventArgs e)
        {
            if (!CrossConnectivity.Current.IsConnected)
            {
                await DisplayAlert(App.RootName, "Unstable Internet connection", "OK");
                return;
            }
            Content.IsEnabled = false;
            SignUp S = new SignUp();
            await Navigation.PushAsync(S);
            Content.IsEnabled = true;
        }

        void ShowPass(object sender, EventArgs e)
        {
            txtPwd.IsPassword = !txtPwd.IsPassword;
        }

        private async void ToolbarItem_Clicked(object sender, EventArgs e)
        {
            Savings.Forms.NotificationPage and = new Forms.NotificationPage();
            await Navigation.PushAsync(and);
        }

        private async void BtnForget_Clicked(object sender, EventArgs e)
        {
            if (!CrossConnectivity.Current.IsConnected)
            {
                await DisplayAlert(App.RootName, "Unstable Internet connection", "OK");
                return;
            }
            Content.IsEnabled = false;
            Forget A = new Forget();
            await Navigation.PushAsync(A);
            Content.IsEnabled = true;
        }

        private async void BtnNewuser_Clicked(object sender, EventArgs e)
        {
            if (!CrossConnectivity.Current.IsConnected)
            {
                await DisplayAlert(App.RootName, "Unstable Internet Connection", "OK");
                return;
            }
            Content.IsEnabled = false;
            SignUp S = new SignUp();
            await Navigation.PushAsync(S);
            Content.IsEnabled = true;
        }

        private async void QuickPay_Clicked(object sender, EventArgs e)
        {
            await DisplayAlert("Lorbetro", "QuickPay Under construction", "Ok");
        }

        private async void RateChart_Clicked(object sender, EventArgs e)
        {
            Content.IsEnabled = false;
            RateChart R = new RateChart();
            await Navigation.PushAsync(R);
            Content.IsEnabled = true;
        }

        private async void Location_Clicked(object sender, EventArgs e)
        {
            Content.IsEnabled = false;
            MapCustom map = new MapCustom();
            await Navigation.PushAsync(map);
            Content.IsEnabled = true;
        }

        private async void More_Clicked(object sender, EventArgs e)
        {
            Content.IsEnabled = false;
            More M = new More();
            await Navigation.PushAsync(M);
            Content.IsEnabled = true;
        }

        private void btnFPClick(object sender, EventArgs e)
        {
            Content.IsEnabled = false;
            FingerPrintAsync();
            Content.IsEnabled = true;
        }
    }
}

using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using Xamarin.Forms;

namespace Com.Telsalin.PG
{
        /// <summary>
        /// Lazily created singleton whose theme, exit-confirmation and order-id settings apply to
        /// every later DoPayment call until they are changed again.
        /// </summary>
        public class CFPaymentService
        {

                /// <summary>
                /// Keys the caller puts in InputParams. DoPayment requires appId, orderId,
                /// orderAmount, customerName, customerPhone and customerEmail, and any other key
                /// present is also posted with the form.
                /// </summary>
                public const string ParamAppId = "appId";
                public const string ParamOrderId = "orderId";
                public const string ParamOrderAmount = "orderAmount";
                public const string ParamOrderNote = "orderNote";
                public const string ParamCustomerName = "customerName";
                public const string ParamCustomerPhone = "customerPhone";
                public const string ParamCustomerEmail = "customerEmail";
                public const string ParamNotifyUrl = "notifyUrl";
                public const string ParamPaymentModes = "paymentModes";
                public const string ParamOrderCurrency = "orderCurrency";
                public const string ParamVendorSplit = "vendorSplit";

                public const string ParamPaymentOption = "paymentOption";
                public const string ParamCardNumber = "card_number";
                public const string ParamCardHolder = "card_holder";
                public const string ParamCardExpiryMonth = "card_expiryMonth";
                public const string ParamCardExpiryYear = "card_expiryYear";
                public const string ParamCardCvv = "card_cvv";
                public const string ParamBankCode = "paymentCode";
                public const string ParamWalletCode = "paymentCode";
                public const string ParamEmiCode = "paymentCode";
                public const string ParamUpiVpa = "upi_vpa";

                /// <summary>
                /// Created on first access to Instance and kept for the life of the process.
                /// </summary>
                private static CFPaymentService instance = null;

                public static CFPaymentService Instance {
                        get {
                                if (instance == null) { instance = new CFPaymentService(); }
                                CFPaymentScreen.getImageSource(true);
                                CFPaymentScreen.getImageSource(false);
            return instance; }
                }

                /// <summary>
                /// Defaults handed to each payment screen. They are copied when DoPayment runs, so
                /// changing them while a screen is open does not affect that screen.
                /// </summary>
                Color ThemeColor = Color.Accent;
                bool IsTextWhite = true;
                bool ConfirmOnExit = true;
                bool ShowOrderId = false;
        CFPaymentService()
        {}

        /// <summary>
        /// Does nothing visible on success until the modal page opens. On failure,
        /// Result.OnComplete receives a FAILED fragment and no page is pushed. Environment is
        /// passed through unchanged; only the exact value "PROD" selects the production endpoint.
        /// </summary>
        public void DoPayment(INavigation Navigation, Dictionary<string, string> InputParams, string Token, string Environment, IPaymentResult Result)
        {
            var Params = new string[] { ParamAppId, ParamOrderId, ParamOrderAmount, ParamCustomerName, ParamCustomerPhone, ParamCustomerEmail };
            // Short-circuit order matters: ValidateParams dereferences InputParams, so the null
            // check in ValidateInput must run first.
            if (ValidateInput(InputParams, Token, Result) && ValidateParams(Params, InputParams, Result))
            {
                Navigation.PushModalAsync(new CFPaymentScreen(Environment, Token, InputParams, Result, ThemeColor, IsTextWhite, ConfirmOnExit, ShowOrderId));
            }
        }

        /// <summary>
        /// An empty token passes; only null is rejected. If both arguments are null, only the token
        /// message is reported, because the token is checked first.
        /// </summary>
        private bool ValidateInput(Dictionary<string, string> InputParams, string Token, IPaymentResult result)
                {
                        if (Token == null)
                        {
                                result.OnComplete(CFPaymentScreen.getFailureResponseWithMessage("Token is not present"));
                                return false; }

                        if (InputParams == null)
                        {
                                result.OnComplete(CFPaymentScreen.getFailureResponseWithMessage("InputParams are not present"));
                                return false; }

                        return true; }

                /// <summary>
                /// Checks key presence only, not values, so an empty orderId passes here and is
                /// then dropped from the form by CheckAndAdd. It stops at the first missing key.
                /// For example, with no customerEmail the callback gets
                /// "txStatus":"FAILED","txMsg":"customerEmail is not present".
                /// </summary>
                private bool ValidateParams(string[] Params, Dictionary<string, string> InputParams, IPaymentResult result)
                {
                        foreach (string key in Params)
                        {
                                if (!InputParams.ContainsKey(key))
                                {
                                        result.OnComplete(CFPaymentScreen.getFailureResponseWithMessage(key + " is not present"));
                                        return false; }
                        }
                        return true; }

                /// <summary>
                ///If you want to change the UI according to your app so that the payment screen blends nicely with your app, use this 
                /// </summary>
        public void SetTheme(Color ToolbarColor, bool IsTextWhite)
        {
            ThemeColor = ToolbarColor;
            this.IsTextWhite = IsTextWhite;
        }

        public void SetConfirmOnExit(bool ConfirmOnExit)
        {
            this.ConfirmOnExit = ConfirmOnExit;
        }

        public void ShowOrderID(bool ShowOrderID)
        {
            ShowOrderId = ShowOrderID;
        }

        /// <summary>
        /// Modal page that posts the order form in a WebView and turns the WebView's final
        /// redirect, or a user cancel, into a callback on the IPaymentResult before popping itself.
        /// </summary>
        internal class CFPaymentScreen : ContentPage
        {
            //We use this variable to store the mode of operation, passed from the dopayment method
            readonly string Stage;

            //both the input params and the token are passed from the dopayment method
            readonly Dictionary<string, string> InputParams;
            readonly string Token;
            //webview that loads the payment form
            WebView browser;
            //object of interface
            readonly IPaymentResult result;

                Color ThemeColor = Color.Accent;
                bool IsTextLight = true;
                bool showCancelDialog = true;

                /// <summary>
                /// Stage holds the environment name from DoPayment. The form HTML is built before
                /// the layout so the WebView can load it immediately. The page is a vertical stack:
                /// a coloured bar holding the back button and, optionally, the order id, followed
                /// by the WebView filling the rest.
                /// </summary>
                public CFPaymentScreen(string Stage, string Token, Dictionary<string, string> InputParams, IPaymentResult result, Color BackgroundColor, bool isTextLight, bool showCancelDialog, bool showOrderId)
            {
                this.Stage = Stage;
                this.InputParams = InputParams;
                this.Token = Token;
                this.result = result;
                        ThemeColor = BackgroundColor;
                        IsTextLight = isTextLight;
                        this.showCancelDialog = showCancelDialog;

                var src = new HtmlWebViewSource
                {
                    Html = CreateForm()
                };


                StackLayout toplayout = new StackLayout
                {
                    Orientation = StackOrientation.Vertical,
                    VerticalOptions = LayoutOptions.Fill,
                    HorizontalOptions = LayoutOptions.Fill,
                    BackgroundColor = Color.White
                };

                StackLayout barLayout = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    BackgroundColor = ThemeColor,
                    HeightRequest = getHeight(),
                    MinimumHeightRequest = getHeight()
                };

                barLayout.Children.Add(getBackButton());

                if (showOrderId)
                {
                    // Safe to index directly when the page comes from DoPayment, because
                    // ValidateParams already required orderId.
                    string orderId = InputParams[CFPaymentService.ParamOrderId];
                    var label = new Label
                    {
                        Text = ("#" + orderId),
                        VerticalOptions = LayoutOptions.EndAndExpand,
                        HorizontalOptions = LayoutOptions.Start,
                        Margin = new Thickness(8, 12, 12, 14),
                        TextColor = isTextLight ? Color.White : Color.Black,
                        FontSize = 16,
                    };
                    barLayout.Children.Add(label);
                }

                //Layout3
                toplayout.Children.Add(barLayout);

                //Layout No 4
                browser = new WebView
                {
                    Source = src,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    HorizontalOptions = LayoutOptions.FillAndExpand
                };

                browser.Navigating += (sender, e) =>
                {
                    if (e.Url.StartsWith("custom-mob-sdk://"))
                    {
                        e.Cancel = true;
                        // Splits at the first occurrence of TransactionResponse into at most two
                        // parts, so a later occurrence stays inside the payload.
                        var stringArray = e.Url.Split(new[] { "TransactionResponse" }, 2, StringSplitOptions.None);
                        if (stringArray.Length > 1)
                        {
                            // URL-decodes the part after the marker and strips every "#{" and
                            // every "}", leaving a brace-less fragment in the same shape as the
                            // failure and cancel responses. For example, a tail that decodes to
                            // #{"txStatus":"SUCCESS"} yields "txStatus":"SUCCESS". Closing braces
                            // inside values are removed too.
                            result.OnComplete(WebUtility.UrlDecode(stringArray[1]).Replace("#{", "").Replace("}", ""));
                        }
                        else
                        {
                            // Without the marker, everything after the first 37 characters of the
                            // URL is decoded and returned as is.
                            result.OnComplete(WebUtility.UrlDecode(e.Url.Substring(37)));
                        }
                        // The page closes itself after reporting, so the caller should not pop it
                        // again.
                        Navigation.PopModalAsync();
                    }
                };

                toplayout.Children.Add(browser);

                Content = toplayout;
            }

            /// <summary>
            /// iOS gets a text-plus-image "Back" button, while Android and every other platform get
            /// an image-only button. All variants route clicks to the same handler as the hardware
            /// back key.
            /// </summary>
            View getBackButton()
            {
                ///This returns a back button suited to the platform
                switch (Device.RuntimePlatform)
                {
                    case Device.iOS:
                        Button buttonIos = new Button
                        {
                            Text = "Back",
                            TextColor = IsTextLight ? Color.White : Color.Black,
                            FontSize = 16,
                            ImageSource = getImageSource(IsTextLight),
                            BackgroundColor = Color.Transparent,
                            HeightRequest = 48,
                            VerticalOptions = LayoutOptions.EndAndExpand,
                            HorizontalOptions = LayoutOptions.Start,
                            Padding = new Thickness(12, 12, 12, 12),
                        };
                        buttonIos.Clicked += OnBackClicked;
                        return buttonIos;

                    case Device.Android:
                        ImageButton button = new ImageButton
                        {
                            Source = getImageSource(IsTextLight),
                            BackgroundColor = Color.Transparent,
                            HeightRequest = 48,
                            VerticalOptions = LayoutOptions.EndAndExpand,
                            HorizontalOptions = LayoutOptions.Start,
                            Padding = new Thickness(12, 12, 12, 12)
                        };
                        button.Clicked += OnBackClicked;
                        return button;

                    default:
                        ImageButton button2 = new ImageButton
                        {
                            Source = getImageSource(IsTextLight),
                            BackgroundColor = Color.Transparent,
                            HeightRequest = 48,
                            VerticalOptions = LayoutOptions.EndAndExpand,
                            HorizontalOptions = LayoutOptions.Start,
                            Padding = new Thickness(12, 12, 12, 12)
                        };
                        button2.Clicked += OnBackClicked;
                        return button2;
                }
            }

            /// <summary>
            /// Static so it can be called without a page. The arrow colour follows the text-colour
            /// flag: white when light text is requested, black otherwise. iOS uses its own icon
            /// pair, and Android and other platforms share one. The images are loaded from remote
            /// URIs.
            /// </summary>
            public static ImageSource getImageSource(bool IsTextLight)
            {
                //returns image source for the back buttons
                switch (Device.RuntimePlatform)
                {
                    case Device.iOS:
                        return IsTextLight ? ImageSource.FromUri(new Uri("https://images.payments.example/appicons/round_arrow_back_ios_white.png"))
                            : ImageSource.FromUri(new Uri("https://images.payments.example/appicons/round_arrow_back_ios_black.png"));
                    case Device.Android:
                        return IsTextLight ? ImageSource.FromUri(new Uri("https://images.payments.example/appicons/round_arrow_back_white.png"))
                           : ImageSource.FromUri(new Uri("https://images.payments.example/appicons/round_arrow_back_black.png")); }
                return IsTextLight ? ImageSource.FromUri(new Uri("https://images.payments.example/appicons/round_arrow_back_white.png"))
                    : ImageSource.FromUri(new Uri("https://images.payments.example/appicons/round_arrow_back_black.png"));
            }

            /// <summary>
            /// Toolbar heights per platform: 84 on iOS, 50 on Android, 64 elsewhere.
            /// </summary>
            double getHeight()
            {
                switch (Device.RuntimePlatform)
                {
                    case Device.iOS:
                        return 84;
                    case Device.Android:
                        return 50;
                }
                return 64;
            }

            void OnBackClicked(object sender, EventArgs args)
            {
                OnBackButtonPressed();
            }

            /// <summary>
            /// Any Stage other than "PROD", including null, falls to the test endpoint. The body's
            /// onload submits the form as soon as the WebView renders it, so the user never sees
            /// the raw form.
            /// </summary>
            string CreateForm()
            {
                string url;
                switch (Stage)
                {

                    case "PROD":
                        url = "https://www.payments.example/checkout/post/submit";
                        break;
                    default:
                        url = "https://test.payments.example/billpay/checkout/post/submit";
                        break;
                }
                // The token, each key and each value are HTML-encoded so quotes or angle brackets
                // in them cannot break out of the single-quoted attributes.
                string form = "<html><body onload='document.order.submit()'>" + "<form name='order' action='" + url + "' method='post'>" + "<input type='hidden' name='tokenData' value='" + WebUtility.HtmlEncode(Token) + "'>";
                foreach (string key in InputParams.Keys)
                {
                    form += CheckAndAdd(InputParams, key);
                }

                // The source field is appended after the caller's fields, so both are posted if
                // the caller also supplied a source key.
                form += "<input type='hidden' name='source' value='custom-mob-sdk'/>" + "<input type='hidden' name='hideHeader' value='1'/>" + "</form></body></html>";
                return form;
            }

            /// <summary>
            /// Returns an empty string for zero-length values, so empty fields are omitted from the
            /// post instead of being sent blank.
            /// </summary>
            string CheckAndAdd(Dictionary<string, string> inputParams, string key)
            {
                if (inputParams[key].Length > 0)
                {
                    return "<input type='hidden' name='" + WebUtility.HtmlEncode(key) + "' value='" + WebUtility.HtmlEncode(inputParams[key]) + "'/>";
                }
                return "";
            }

                #region back buttons config

                /// <summary>
                /// Returning true marks the back press as handled, so the platform never pops the
                /// page on its own. The WebView's own history is unwound first, and only when there
                /// is nothing to go back to does the page offer, or perform, a cancel.
                /// </summary>
                protected override bool OnBackButtonPressed()
                {
                        if (browser.CanGoBack)
                        {
                                browser.GoBack();
                        }
                        else
                        {
                    if (showCancelDialog)
                    {
                        OnCancelAlertYesNoClicked();
                    }
                    else
                    {
                        returnCancelResponse();
                    }
                }

                        return true;
                }

                /// <summary>
                /// async void because it is fired from a synchronous handler. Answering No leaves
                /// the page open with no callback.
                /// </summary>
                async void OnCancelAlertYesNoClicked()
                {
                        bool answer = await DisplayAlert("Cancel Transaction?", "Are you sure you want to cancel this transaction", "Yes", "No");
                        if (answer) { returnCancelResponse(); }
                }

                #endregion

                /// <summary>
                /// Reports the cancel before closing the page, so the caller has its result by the
                /// time the modal is gone.
                /// </summary>
                void returnCancelResponse()
                {
                        result.OnComplete(getCancelledResponse());
                        this.Navigation.PopModalAsync(); }


        /// <summary>
        /// The message is inserted without escaping, so a quote in it ends up inside the fragment.
        /// No surrounding braces are added, which matches the stripped success payload.
        /// </summary>
        public static string getFailureResponseWithMessage(string message) { return "\"txStatus\":\"FAILED\",\"txMsg\":\"" + message + "\""; }

        /// <summary>
        /// Relies on orderId being present in InputParams, which ValidateParams guarantees for
        /// pages opened through DoPayment.
        /// </summary>
        string getCancelledResponse()
        {
            string orderId = InputParams[CFPaymentService.ParamOrderId];
            return "\"orderId\":\"" + orderId + "\",\"txStatus\":\"CANCELLED\",\"txMsg\":\"Transaction cancelled by the user.\"";
        }
        }
    
        }

        /// <summary>
        /// Receives every outcome, whether failure, cancel or gateway response, as a single string
        /// of comma-separated quoted key/value pairs without enclosing braces.
        /// </summary>
        public interface IPaymentResult
        {
                void OnComplete(string result);
        }
}

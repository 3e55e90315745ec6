/*
 * Drives the payment library on its own, without the server, the gateway or AppTest. Pay wraps an
 * empty page in a TestPhone, calls CFPaymentService.Instance.DoPayment on the phone's UI thread
 * and collects what the library hands back through IPaymentResult.OnComplete. The checkout opens
 * as the one modal page. Tests read its posted HTML form, fake the gateway's redirect through the
 * WebView's Navigating event, and expect the modal stack empty again once a result is reported.
 * Refused input reports a failure without opening the checkout.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using Com.Telsalin.PG;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xunit;

namespace Savings.Tests
{
    // J22: the payment library, through CFPaymentService.Instance.DoPayment as a page calls it.
    public class PaymentLibraryTests
    {
        /// <summary>
        /// Keeps every OnComplete string in order, so a test can assert exactly one result, or
        /// none.
        /// </summary>
        class Result : IPaymentResult
        {
            public List<string> Received = new List<string>();
            public void OnComplete(string result) => Received.Add(result);
        }

        /// <summary>
        /// Each call builds a new dictionary, so a test can remove a key without touching the
        /// others; orderNote is deliberately empty.
        /// </summary>
        static Dictionary<string, string> Order() => new Dictionary<string, string>
        {
            ["appId"] = "APP1", ["orderId"] = "ORD7", ["orderAmount"] = "500", ["orderCurrency"] = "INR",
            ["orderNote"] = "", ["customerName"] = "Asha", ["customerPhone"] = "9876543210", ["customerEmail"] = "asha@mail.example"
        };

        /// <summary>
        /// Returns the phone as well as the result so the test can inspect the modal stack and
        /// press back or answer dialogs.
        /// </summary>
        static (TestPhone phone, Page host, Result result) Pay(Dictionary<string, string> order, string token, string environment)
        {
            var phone = TestPhone.WithPage(new ContentPage { Title = "Pay" });
            var result = new Result();
            phone.Ui(() => CFPaymentService.Instance.DoPayment(phone.Host.Navigation, order, token, environment, result));
            return (phone, phone.Host, result);
        }

        [Fact]
        public void CheckoutPostsTheOrderAndReportsTheGatewaysRedirect()
        {
            var (phone, host, result) = Pay(Order(), "tok-1", "TEST");
            // Single also asserts that exactly one modal page, the checkout, is open.
            var checkout = phone.Ui(() => Application.Current.NavigationProxy.ModalStack.Single());
            var html = ((HtmlWebViewSource)phone.Ui(() => TestPhone.Find<WebView>(checkout).Single().Source)).Html;

            Assert.Contains("action='https://test.payments.example/billpay/checkout/post/submit'", html);
            // Reads each name/value pair of the form's fields with a regex and HTML-decodes the
            // value; ToDictionary throws if a field name repeats.
            var posted = Regex.Matches(html, "name='([^']*)' value='([^']*)'").ToDictionary(m => m.Groups[1].Value, m => WebUtility.HtmlDecode(m.Groups[2].Value));
            Assert.Equal("tok-1", posted["tokenData"]);
            Assert.Equal("custom-mob-sdk", posted["source"]);
            Assert.Equal("asha@mail.example", posted["customerEmail"]);
            // The empty orderNote is left out of the form rather than posted blank.
            Assert.False(posted.ContainsKey("orderNote"));

            // The redirect carries an URL-encoded fragment that starts with # and holds the JSON
            // of the outcome.
            var payload = WebUtility.UrlEncode("#{\"orderId\":\"ORD7\",\"txStatus\":\"SUCCESS\"}");
            phone.Ui(() => TestPhone.Find<WebView>(checkout).Single().SendNavigating(
                new WebNavigatingEventArgs(WebNavigationEvent.NewPage, null, "custom-mob-sdk://TransactionResponse" + payload)));
            // Idle lets the queued UI work run before the result and the modal stack are checked.
            phone.Idle();

            // The library reports the JSON fields without the leading # and the braces, and closes
            // the checkout.
            Assert.Equal(new[] { "\"orderId\":\"ORD7\",\"txStatus\":\"SUCCESS\"" }, result.Received);
            Assert.Empty(phone.Ui(() => Application.Current.NavigationProxy.ModalStack));
        }

        [Fact]
        public void OnlyTheExactProductionEnvironmentPostsToProduction()
        {
            var (phone, _, _) = Pay(Order(), "tok-1", "PROD");
            // With "PROD" the form posts to the production host instead of the test host.
            var html = ((HtmlWebViewSource)phone.Ui(() => TestPhone.Find<WebView>(Application.Current.NavigationProxy.ModalStack.Single()).Single().Source)).Html;
            Assert.Contains("action='https://www.payments.example/checkout/post/submit'", html);
        }

        [Theory]
        [InlineData(null, "Token is not present")]
        [InlineData("appId", "appId is not present")]
        [InlineData("orderId", "orderId is not present")]
        [InlineData("orderAmount", "orderAmount is not present")]
        [InlineData("customerName", "customerName is not present")]
        [InlineData("customerPhone", "customerPhone is not present")]
        [InlineData("customerEmail", "customerEmail is not present")]
        public void MissingInputFailsWithoutOpeningTheCheckout(string missingKey, string message)
        {
            var order = Order();
            if (missingKey != null) order.Remove(missingKey);
            // A null missingKey stands for a missing token: the order stays whole and the token is
            // null; every other case removes one key and passes "tok".
            var (phone, _, result) = Pay(order, missingKey == null ? null : "tok", "TEST");

            // The failure carries only txStatus and txMsg with no orderId, and no checkout page is
            // opened.
            Assert.Equal(new[] { "\"txStatus\":\"FAILED\",\"txMsg\":\"" + message + "\"" }, result.Received);
            Assert.Empty(phone.Ui(() => Application.Current.NavigationProxy.ModalStack));
        }

        [Fact]
        public void MissingParamsFail()
        {
            var (phone, _, result) = Pay(null, "tok", "TEST");
            // A null order dictionary is refused with its own message.
            Assert.Equal(new[] { "\"txStatus\":\"FAILED\",\"txMsg\":\"InputParams are not present\"" }, result.Received);
        }

        [Fact]
        public void BackAsksBeforeCancelling()
        {
            var (phone, _, result) = Pay(Order(), "tok-1", "TEST");
            phone.Back();
            // Back on the checkout asks for confirmation first, and answering No reports nothing
            // and keeps the checkout open.
            Assert.Equal("Cancel Transaction?", PhonePlatform.Dialog.Title);
            phone.Answer("No");
            Assert.Empty(result.Received);

            phone.Back();
            phone.Answer("Yes");
            // Confirming reports CANCELLED with the order's id and closes the checkout.
            Assert.Equal(new[] { "\"orderId\":\"ORD7\",\"txStatus\":\"CANCELLED\",\"txMsg\":\"Transaction cancelled by the user.\"" }, result.Received);
            Assert.Empty(phone.Ui(() => Application.Current.NavigationProxy.ModalStack));
        }
    }
}

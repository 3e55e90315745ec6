using Android.Content;
using Savings.Models;
using Xamarin.Forms;

[assembly: Dependency(typeof(Savings.Droid.AppPaymentService))]
namespace Savings.Droid
{
    /// <summary>
    /// Opens the gateway's UPI link in the phone's UPI app. The payment then goes on in that app,
    /// so the answer is PENDING; without a UPI app on the phone it is FAILED.
    /// </summary>
    public class AppPaymentService : IAppPaymentService
    {
        public string UpiIntentPay(string amount)
        {
            try
            {
                Intent intent = new Intent(Intent.ActionView, Android.Net.Uri.Parse(amount));
                Android.App.Application.Context.StartActivity(intent);
                return "PENDING";
            }
            catch (ActivityNotFoundException)
            {
                return "FAILED";
            }
        }
    }
}

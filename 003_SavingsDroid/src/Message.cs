/*
 * Each call makes and shows one toast on the application context, long for LongTime and short for
 * ShortTime, and returns without waiting.
 */
using Android.Widget;
using Xamarin.Forms;

[assembly: Dependency(typeof(Savings.Droid.Message))]
namespace Savings.Droid
{
    /// <summary>Shows the app's messages as Android toasts.</summary>
    public class Message : IMessage
    {
        public void LongTime(string Message)
        {
            Toast.MakeText(Android.App.Application.Context, Message, ToastLength.Long).Show();
        }

        public void ShortTime(string Message)
        {
            Toast.MakeText(Android.App.Application.Context, Message, ToastLength.Short).Show();
        }
    }
}

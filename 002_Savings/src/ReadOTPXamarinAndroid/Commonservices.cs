/*
 * Forwards a shared-code call to whichever IListenToSmsRetriever implementation DependencyService
 * provides.
 */
using Xamarin.Forms;

namespace Savings.ReadOTPXamarinAndroid
{
	public static class CommonServices
	{
		public static void ListenToSmsRetriever()
		{
			// Does nothing if none is registered.
			DependencyService.Get<IListenToSmsRetriever>()?.ListenToSmsRetriever();
		}
	}

	public interface IListenToSmsRetriever
	{
		void ListenToSmsRetriever();
	}
}

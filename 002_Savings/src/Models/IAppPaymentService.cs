/*
 * Contract for a service that starts a UPI intent payment for an amount and returns a string
 * result.
 */
namespace Savings.Models
{
    public interface IAppPaymentService
    {
        string UpiIntentPay(string amount);

    }
}

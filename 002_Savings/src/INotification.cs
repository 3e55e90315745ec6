/*
 * Contracts for platform services that post a notification and return a device identifier.
 */
namespace Savings
{
    public interface INotification
    {
        void CreateNotification(string title, string message);
    }

    public interface IDeviceId
    {
        string GetDeviceId();
    }
}

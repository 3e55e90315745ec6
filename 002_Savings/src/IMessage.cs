/*
 * Contract for platform code that shows a message for a long or short time.
 */
namespace Savings
{
    public interface IMessage
    {
        void LongTime(string Message);
        void ShortTime(string Message);
    }
}

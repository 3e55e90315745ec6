/*
 * Checks app start-up: a plain Start lands on Login with its fields and links, the server's
 * LOCKWEBSITE switch holds the app on a maintenance screen until Retry, and a start from a
 * notification opens the notifications page.
 */
using Xunit;

namespace Savings.Tests
{
    // J01: splash → MainActivity → App → Login; maintenance lock; start from a notification.
    public class StartTests : AppTest
    {
        [Fact]
        public void TheLauncherOpensLoginWithTheSplashGoneFromHistory()
        {
            var screen = Start();
            Assert.Contains("== Login ==", screen);
            foreach (var shown in new[] { "[Mobile/Email: ]", "[Password: ]", "[ ] Remember me", "(Sign In)", "(Forgot Password?)", "(New user?)", "\\uF201", "\\uF3C5", "\\uF141" })
                Assert.Contains(shown, screen);
            // Start also leaves App.rate.GRate at "6525.00", compared as text.
            Assert.Equal("6525.00", App.rate.GRate);

            // Back from Login reaches the phone's home screen, so no splash remains behind it.
            Assert.Contains("home screen", Do("back"));
        }

        [Fact]
        public void ALockedServerShowsMaintenanceUntilRetryFindsItUnlocked()
        {
            // While LOCKWEBSITE is "Y", each Retry shows maintenance again; Login appears on the
            // first Retry after it becomes "N".
            Control("LOCKWEBSITE", "Y");
            Assert.Contains("Under Maintenance", Start());

            Assert.Contains("Under Maintenance", Do("tap Retry"));

            Control("LOCKWEBSITE", "N");
            Assert.Contains("== Login ==", Do("tap Retry"));
        }

        [Fact]
        public void ANotificationOpensTheNotifications()
        {
            Assert.Contains("== NotificationPage", Start(fromNotification: true));
        }
    }
}

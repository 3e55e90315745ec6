/*
 * Checks the signed-in home screen, its side menu, the change-password page and the support popup
 * by reading the text the phone renders. Each test signs in the default member through SignIn and
 * then drives the app with Do, which fails the test on any command the phone answers with
 * "error:". Where a password change should or should not stick, the test also reads the member
 * record on the server, holding the lock on Server.Data.
 */
using Xunit;

namespace Savings.Tests
{
    // J12 home, J13 change password, J14 support contact.
    public class HomeTests : AppTest
    {
        [Fact]
        public void HomeShowsTheRatesTheTilesAndTheMenu()
        {
            // SignIn returns the screen shown after tapping Sign In, so this is the home page;
            // each rate is checked as two consecutive lines, the label and then its two-decimal
            // value.
            var home = SignIn();
            Assert.Contains("Gold :\n6525.00\nSilver :\n82.50", home);
            foreach (var tile in new[] { "PayDue", "JoinScheme", "Ledger", "Terms And Conditions" })
                Assert.Contains(tile, home);

            // The menu text must carry both the signed-in mobile number and the support number,
            // each under its own label.
            var menu = Do("menu");
            Assert.Contains("-- menu --", menu);
            Assert.Contains("Melralio Jewellers\n", menu);
            Assert.Contains("9876543210", menu);
            Assert.Contains("Customer Support\n9840012345", menu);
        }

        [Fact]
        public void AChangedPasswordSignsInAndTheOldOneNoLonger()
        {
            SignIn();
            Do("menu", "tap Change Password", "type Existing Password Gold@2024", "type New Password Gold@2025", "type Confirm Password Gold@2025");
            // Saving shows an alert, and answering it lands on Login, so a successful change ends
            // the session.
            Assert.Contains("Password Changed.", Do("tap Save"));
            Assert.Contains("== Login ==", Do("answer OK"));

            // SignIn calls Start, which quits the phone and relaunches it on the same data folder,
            // so each sign-in here is a fresh launch against the server's new password.
            Assert.Contains("Incorrect", SignIn("9876543210", "Gold@2024"));
            Assert.Contains("== detail ==", SignIn("9876543210", "Gold@2025"));
        }

        [Fact]
        public void ChangePasswordChecksEachFieldBeforeSaving()
        {
            SignIn();
            Do("menu", "tap Change Password");
            // Each Save shows one alert for the first failing check, and the next step answers it
            // before fixing that field, so the assertions follow the order in which the page
            // checks the fields.
            Assert.Contains("Existing Password Required!", Do("tap Save"));
            Assert.Contains("Existing Password does not match", Do("answer OK", "type Existing Password wrong", "tap Save"));
            Assert.Contains("New Password Required!", Do("answer OK", "type Existing Password Gold@2024", "tap Save"));
            Assert.Contains("Confirm Password Required!", Do("answer ok", "type New Password Gold@2025", "tap Save"));
            Assert.Contains("New Password Must Not be your Old Password", Do("answer ok", "type New Password Gold@2024", "type Confirm Password Gold@2024", "tap Save"));
            // Confirm still holds the old password from the step before, so changing only New
            // Password makes the two fields differ.
            Assert.Contains("New Password does not match", Do("answer OK", "type New Password Gold@2025", "tap Save"));
            Do("answer OK");
            // After every refusal the server must still hold the original password.
            lock (Server.Data) Assert.Equal("Gold@2024", Server.Data.FindMember("9876543210").PWD);
        }

        [Fact]
        public void ARefusedChangeSaysNothingChanged()
        {
            SignIn();
            Do("menu", "tap Change Password", "type Existing Password Gold@2024", "type New Password Gold@2025", "type Confirm Password Gold@2025");
            // The member is removed on the server just before Save, so the server refuses the
            // change; the page must stay on changepassword without the success alert.
            lock (Server.Data) Server.Data.Members.Remove(Server.Data.FindMember("9876543210"));
            var screen = Do("tap Save");
            Assert.DoesNotContain("Password Changed.", screen);
            Assert.Contains("== changepassword ==", screen);
        }

        [Fact]
        public void SupportOpensTheCallAndMailPopup()
        {
            SignIn();
            var popup = Do("menu", "tap Customer Support");
            Assert.Contains("-- popup phonepop --", popup);
            Assert.Contains("care@melralio.example", popup);
            // The phone reports each URI it is asked to open as a "phone opened:" line, here a
            // tel: link for the tapped number.
            Assert.Contains("phone opened: tel:9840012345", Do("tap 9840012345"));
        }
    }
}

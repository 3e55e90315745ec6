/*
 * Drives the app through sign-in scenarios by sending scripted steps through Do, SignIn and Start,
 * and searching the screen text each returns. Server.Data is read or changed only while holding
 * its lock, to check what the server recorded (logins, OTPs, members) or to set APPVERSION before
 * signing in.
 */
using System.Linq;
using Xunit;

namespace Savings.Tests
{
    // J02 sign in, J03 remember me, J04 fingerprint sign-in.
    public class SignInTests : AppTest
    {
        [Fact]
        public void AMemberSignsInByMobileAndReachesHome()
        {
            // With no arguments, the sign-in ends on the detail screen and records exactly one
            // login with mobile 9876543210; Single throws if there are zero or several.
            var home = SignIn();
            Assert.Contains("== detail ==", home);
            Assert.Contains("PayDue", home);
            lock (Server.Data) Assert.Equal("9876543210", Server.Data.Logins.Single().Mobile);
        }

        [Fact]
        public void SignInRefusesEmptyUnknownWrongAndOffline()
        {
            // The fields keep their typed text between attempts, so the final attempt reuses the
            // mobile 9876543210 from the third attempt and only replaces the password.
            Start();
            Assert.Contains("UserName Or PassWord  Should Not Be Empty", Do("tap Sign In"));
            Assert.Contains("User Mobile No. Not Exist", Do("answer OK", "type Mobile/Email 9000000000", "type Password x", "tap Sign In"));
            Assert.Contains("UserName Or PassWord  Incorrect", Do("answer Ok", "type Mobile/Email 9876543210", "type Password wrong", "tap Sign In"));
            // The connection alert appears although the password is still the wrong one from the
            // previous attempt.
            Assert.Contains("Unstable Internet connection", Do("answer OK", "network off", "tap Sign In"));
            Assert.Contains("== detail ==", Do("answer OK", "network on", "type Password Gold@2024", "tap Sign In"));
        }

        [Fact]
        public void ANewerAppVersionAsksForTheUpdateInsteadOfSigningIn()
        {
            // The server's APPVERSION is set to "2" before signing in, so the update popup shows,
            // the app stays on Login and no login is recorded.
            lock (Server.Data) Server.Data.APPVERSION = "2";
            var screen = SignIn();
            Assert.Contains("-- popup MsgPopup --", screen);
            Assert.Contains("Update new version from Google Play store.", screen);
            Assert.Contains("== Login ==", screen);
            lock (Server.Data) Assert.Empty(Server.Data.Logins);
        }

        [Fact]
        public void AnEmailMemberWithoutMobileAddsOneByOtpThenReachesHome()
        {
            var screen = SignIn("arun.kumar@example.com", "Silver@2024");
            Assert.Contains("-- popup MobilePopupPage --", screen);
            Do("type txtMobile 9000011111", "tap Generate OTP");
            string otp;
            // Otps is keyed by the mobile the code was generated for, so the test can type the
            // real code.
            lock (Server.Data) otp = Server.Data.Otps["9000011111"];

            // The mobile the OTP went to is the one kept, though the field is edited afterwards.
            Assert.Contains("== detail ==", Do("type txtMobile 9000022222", "type OTP " + otp, "tap Verify OTP"));
            lock (Server.Data) Assert.Equal("9000011111", Server.Data.FindMember("arun.kumar@example.com").MOBILENO);
            // App.Mobile also holds the first number, not the one left in the field.
            Assert.Equal("9000011111", App.Mobile);
        }

        [Fact]
        public void AnEmailSignInWhoseMobileCannotBeFetchedStopsWithAnError()
        {
            // The link returned by Break counts requests, showing UserMaster/Mobileno is asked
            // three times; the wait of 3500 lets them finish before the error alert shows.
            var link = Break("UserMaster/Mobileno");
            SignIn("arun.kumar@example.com", "Silver@2024");
            Assert.Contains("Something Went Wrong.", Do("wait 3500"));
            Assert.Equal(3, link.Asked("UserMaster/Mobileno"));
            Assert.Contains("== Login ==", Do("answer OK"));
        }

        [Fact]
        public void RememberMeKeepsTheMobileForTheNextStart()
        {
            Start();
            // Quitting right after Sign In means the mobile has to come back from Preferences on
            // the next Start.
            Do("type Mobile/Email 9876543210", "type Password Gold@2024", "check Remember me", "tap Sign In", "quit");
            Assert.Equal("9876543210", Xamarin.Essentials.Preferences.Get("MobileNo", ""));
            Assert.Contains("[Mobile/Email: 9876543210]", Start());
        }

        [Fact]
        public void WithoutRememberMeNoMobileIsStoredInPreferences()
        {
            SignIn();
            Phone.Quit();
            Assert.False(Xamarin.Essentials.Preferences.ContainsKey("MobileNo"));
        }

        [Fact]
        public void APhoneThatSignedInBeforeSignsInByFingerprint()
        {
            // One earlier sign-in is enough for the next Start to open the fingerprint prompt.
            SignIn();
            var screen = Start();
            Assert.Contains("** fingerprint: Welcome", screen);

            Do("finger fail");
            Assert.Contains("** fingerprint: Welcome", Do("tap \\uF577"));
            Assert.Contains("== detail ==", Do("finger ok"));
        }
    }
}

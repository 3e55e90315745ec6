/*
 * Covers sign-up and forgotten-password flows: the tests fill forms with scripted steps, read the
 * OTP the server stored for a mobile, and check each alert in turn. Each refusal alert is
 * dismissed with an answer step before the next attempt. Stored member fields are checked under
 * the lock on Server.Data, for example that a refused password reset leaves PWD unchanged.
 */
using Xunit;

namespace Savings.Tests
{
    // J05 sign up, J06 forgotten password.
    public class SignUpTests : AppTest
    {
        /// <summary>
        /// Returns the OTP the server holds for this mobile; it must be called only after a step
        /// that sends one.
        /// </summary>
        string Otp(string mobile)
        {
            lock (Server.Data) return Server.Data.Otps[mobile];
        }

        /// <summary>
        /// Opens the sign-up form from a fresh Start and fills every field with valid values
        /// (matching passwords, a state picked), leaving Sign Up untapped so each test chooses the
        /// next step.
        /// </summary>
        void FillSignUp(string mobile)
        {
            Start();
            Do("tap New user?", "type Name Ravi Kumar", "type Mobile " + mobile, "type Email ravi@mail.example",
               "type Password pass1", "type Confirm Password pass1", "pick Select State* Karnataka");
        }

        [Fact]
        public void ANewMemberSignsUpWithTheOtpAndThenSignsIn()
        {
            FillSignUp("9988776655");
            // The first Sign Up only sends the OTP, and the empty Enter OTP field shows once the
            // alert is answered; only the second Sign Up, with the code, creates the account.
            Assert.Contains("OTP has been sent ,Please Verify", Do("tap Sign Up"));
            Assert.Contains("[Enter OTP: ]", Do("answer Ok"));
            Assert.Contains("Account Created Successfully", Do("type Enter OTP " + Otp("9988776655"), "tap Sign Up"));
            Assert.Contains("== Login ==", Do("answer OK"));
            // The member stored under the new mobile must carry COSTID "29".
            lock (Server.Data) Assert.Equal("29", Server.Data.FindMember("9988776655").COSTID);

            Assert.Contains("== detail ==", Do("type Mobile/Email 9988776655", "type Password pass1", "tap Sign In"));
        }

        [Fact]
        public void SignUpChecksEachFieldInOrder()
        {
            Start();
            Do("tap New user?");
            // Each row builds on the rows before it, so the form gains one valid field per row and
            // the alert names the next rule to fail. For example, after the Name row the mobile is
            // still empty, giving "Please Enter Valid Mobile No.".
            var steps = new[]
            {
                ("wait 0", "Please Enter Name"),
                ("type Name Ravi Kumar", "Please Enter Valid Mobile No."),
                ("type Mobile 9988776655", "Please Enter Email ID"),
                ("type Email ravi", "Please Enter Valid Email ID"),
                ("type Email ravi@mail.example", "Please Enter Password"),
                ("type Password pass1", "Please Enter Your Confirm Password"),
                ("type Confirm Password pass2", "Please Select State"),
                ("pick Select State* Karnataka", "Password Mismatch"),
                ("type Password 9988776655", "Mobile No. and Password Should Not Be Same"),
            };
            // The "wait 0" row changes nothing, so the first tap meets the empty form and gets the
            // name alert.
            foreach (var (step, alert) in steps)
            {
                // Before the last row, the confirm field is also set to 9988776655, so the
                // passwords match and the only rule left failing is password equal to mobile.
                if (step == "type Password 9988776655") Do("type Confirm Password 9988776655");
                Assert.Contains(alert, Do(step, "tap Sign Up"));
                Do("answer OK");
            }
            // With a matching password pair that differs from the mobile, the remaining failures
            // come from the mobile itself: first an eight-digit number, then 9876543210, which the
            // server already holds.
            Do("type Mobile 12345678", "type Password pass1", "type Confirm Password pass1");
            Assert.Contains("Invalid Mobile No.", Do("tap Sign Up"));
            Assert.Contains("User Mobile No. Already Exist", Do("answer OK", "type Mobile 9876543210", "tap Sign Up"));
        }

        [Fact]
        public void AWrongOtpOffersResendAndOnlyTheNewOtpCreatesTheAccount()
        {
            FillSignUp("9988776655");
            // Answering the OTP-sent alert is what reveals the Enter OTP field.
            Do("tap Sign Up", "answer Ok");
            var first = Otp("9988776655");
            Assert.Contains("Invalid OTP", Do("type Enter OTP 000000", "tap Sign Up"));
            Assert.Contains("OTP has been sent again,Please Verify", Do("answer OK", "tap ReSend OTP"));
            var second = Otp("9988776655");
            // Resending replaces the stored code, and the next step shows the first code is then
            // refused.
            Assert.NotEqual(first, second);
            Assert.Contains("Invalid OTP", Do("answer Ok", "type Enter OTP " + first, "tap Sign Up"));
            Assert.Contains("Account Created Successfully", Do("answer OK", "type Enter OTP " + second, "tap Sign Up"));
        }

        [Fact]
        public void AForgottenPasswordIsReplacedAfterTheOtp()
        {
            Start();
            Do("tap Forgot Password?", "type Mobile No 9876543210", "tap Send OTP");
            Do("type OTP " + Otp("9876543210"), "tap Check OTP", "type New PassWord Gold@2030", "type Confirm PassWord Gold@2030");
            Assert.Contains("Password changed.", Do("tap Confirm"));
            Assert.Contains("== Login ==", Do("answer OK"));

            // After the change, the old password yields the Incorrect alert and only the new one
            // signs in.
            Assert.Contains("Incorrect", SignIn("9876543210", "Gold@2024"));
            Assert.Contains("== detail ==", SignIn("9876543210", "Gold@2030"));
        }

        [Fact]
        public void ForgetRefusesAnInvalidOrUnknownMobileAWrongOtpAndUnmatchedPasswords()
        {
            Start();
            Do("tap Forgot Password?");
            // The checks run in stages: a two-digit mobile, an unknown mobile, then a wrong OTP
            // for a known mobile, each dismissed before the next.
            Assert.Contains("Enter The Valid Mobile No.", Do("type Mobile No 12", "tap Send OTP"));
            Assert.Contains("User Mobile No Not Exist", Do("answer OK", "type Mobile No 9000000001", "tap Send OTP"));
            Assert.Contains("Invalid OTP", Do("answer Ok", "type Mobile No 9876543210", "tap Send OTP", "type OTP 1", "tap Check OTP"));
            // The real code passes Check OTP, so the remaining refusals come from the password
            // fields: both empty, then a2 not matching a1.
            Do("answer OK", "type OTP " + Otp("9876543210"), "tap Check OTP");
            Assert.Contains("PassWord Should  Not Empty", Do("tap Confirm"));
            Assert.Contains("Password Mismatch", Do("answer OK", "type New PassWord a1", "type Confirm PassWord a2", "tap Confirm"));
            // After all these refusals, the stored password is still the original.
            lock (Server.Data) Assert.Equal("Gold@2024", Server.Data.FindMember("9876543210").PWD);
        }
    }
}

/*
 * Covers joining a savings scheme: pick a scheme on JoinScheme, choose an amount from a choice
 * dialog, fill in the address page and tap Join. Address() brings a signed-in member to that
 * address page so the validation test can start there. The last check counts the member's accounts
 * on the server, holding its lock.
 */
using Xunit;

namespace Savings.Tests
{
    // J19 join a scheme.
    public class JoinSchemeTests : AppTest
    {
        /// <summary>
        /// Signs in, picks the scheme, opens the amount choice and answers 1000, then returns the
        /// address page.
        /// </summary>
        string Address()
        {
            SignIn();
            Do("tap JoinScheme", "tap Velli Sembu 6", "tap Select Scheme Amount");
            return Do("answer 1000");
        }

        [Fact]
        public void AMemberJoinsASchemeThatThenShowsInPayDue()
        {
            SignIn();
            var list = Do("tap JoinScheme");
            Assert.Contains("Swarna Nidhi 11 |", list);
            Assert.Contains("Velli Sembu 6 |", list);
            // The amount dialog renders as a single "** choose:" line listing each amount and then
            // Cancel.
            Assert.Contains("** choose: Select Amount  [500] [1000] [2000] [Cancel]", Do("tap Velli Sembu 6", "tap Select Scheme Amount"));
            // Cancel and back both leave the member on JoinScheme without choosing an amount.
            Assert.Contains("== JoinScheme", Do("answer Cancel"));
            Assert.Contains("== JoinScheme", Do("tap Select Scheme Amount", "back"));

            var address = Do("tap Select Scheme Amount", "answer 1000");
            Assert.Contains("Velli Sembu 6\nAmount : 1000", address);
            Do("type Name Priya Raman", "type Door No. 12", "type Address Line 1 Anna Salai", "type City Chennai", "type Pincode 600002", "type State Tamil Nadu");
            Assert.Contains("Scheme Joined Successfully", Do("tap Join"));
            Assert.Contains("== detail ==", Do("answer OK"));
            // The joined scheme then shows in PayDue as payable at the chosen amount of 1000.
            Assert.Contains("Velli Sembu 6 | 1000 | Priya Raman | Click to Pay", Do("tap PayDue"));
        }

        [Fact]
        public void AddressInfoAsksForEachRequiredDetail()
        {
            Address();
            // Each Join reports only the first missing or bad field, so the fields are filled in
            // the order the page checks them.
            Assert.Contains("Please Enter Name", Do("tap Join"));
            // Alternate Mobile may stay empty, but a five-digit number is refused; the next step
            // types it with no value to empty it again.
            Assert.Contains("Invalid Mobile No.", Do("answer OK", "type Name Priya Raman", "type Alternate Mobile 12345", "tap Join"));
            Assert.Contains("Please Enter Door No.", Do("answer OK", "type Alternate Mobile", "tap Join"));
            Assert.Contains("Please Enter Address", Do("answer OK", "type Door No. 12", "tap Join"));
            Assert.Contains("Please Enter City", Do("answer OK", "type Address Line 1 Anna Salai", "tap Join"));
            // A four-digit pincode is refused; the six-digit one in the next step passes.
            Assert.Contains("Please Enter Valid Pincode", Do("answer OK", "type City Chennai", "type Pincode 6000", "tap Join"));
            Assert.Contains("Please Enter State", Do("answer OK", "type Pincode 600002", "tap Join"));
            // Country is typed with no value so that it is empty and its check is reached.
            Assert.Contains("Please Enter Country", Do("answer OK", "type State Tamil Nadu", "type Country", "tap Join"));
            Do("answer OK");
            // The refused Joins must not have added an account, so the member still has 5.
            lock (Server.Data) Assert.Equal(5, Server.Data.FindMember("9876543210").Accounts.Count);
        }
    }
}

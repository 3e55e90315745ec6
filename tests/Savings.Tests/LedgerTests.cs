/*
 * Checks the Ledger list of a member's schemes and the paid instalment rows of one scheme. It also
 * covers a ledger request that fails and is asked again only after the alert is answered, an
 * instalment paid through the gateway that then shows up, and the Terms page, which a server
 * control switches between built-in text and a web page.
 */
using Xunit;

namespace Savings.Tests
{
    // J20 ledger, J21 terms.
    public class LedgerTests : AppTest
    {
        [Fact]
        public void TheLedgerListsTheSchemesAndTheirPaidInstalments()
        {
            SignIn();
            var schemes = Do("tap Ledger");
            Assert.Contains("== PaymentHistory \"Ledger\"", schemes);
            Assert.Contains("Swarna Nidhi 11 | View Details | Priya Raman", schemes);
            Assert.Contains("GOLD12A-1005", schemes);

            var rows = Do("tap GOLD11-1001");
            // Each paid instalment renders as one "- n |" line with its labels in between; the
            // date part accepts any dd-MM-yyyy date.
            Assert.Matches(@"- 1 \| Date \| Receipt No\. \| Amount \| Total Amount \| \d\d-\d\d-\d{4} \| 10001 \| 2000\.00 \| 2000\.00 \| CASH \| Rate \| Weight\(g\) \| 6180\.00 \| 0\.324", rows);
            Assert.Contains("- 2 |", rows);
            // This scheme has exactly two paid instalments, so no third row may appear.
            Assert.DoesNotContain("- 3 |", rows);
        }

        [Fact]
        public void AFailingLedgerIsAskedAgainOnlyOnceTheAlertIsAnswered()
        {
            SignIn();
            // Break comes after SignIn, so only the pages opened from now on talk to the server
            // through the failing link.
            var link = Break("Ledger/GetLiveSchemes");
            Assert.Contains("This takes longer than Usual", Do("tap Ledger"));
            // The page asks once and then waits: after the link heals, only answering the alert
            // brings the second request.
            Assert.Equal(1, link.Asked("Ledger/GetLiveSchemes"));
            link.Failing = new string[0];
            Assert.Contains("Swarna Nidhi 11 | View Details | Priya Raman", Do("answer Ok"));
            Assert.Equal(2, link.Asked("Ledger/GetLiveSchemes"));
        }

        [Fact]
        public void APaidInstalmentShowsInTheLedger()
        {
            // This window leaves payments unblocked, unlike the whole-day window that PaymentTests
            // sets to block them.
            Control("APP_MAIN_TIME", "23:59:59,00:00:00");
            // Each order the gateway creates is marked paid as soon as it exists, so the checkout
            // succeeds.
            Gateway.OrderCreated += order => Gateway.MarkPaid(order);
            SignIn();
            // Ticks instalment 3 and pays through Others, then waits 2500 ms for the result page
            // before going back.
            Do("tap PayDue", "tap GOLD11-1001", "check 3", "tap Others", "tap Pay", "wait 2500", "back");
            var rows = Do("tap Ledger", "tap GOLD11-1001");
            // The new row 3 is dated today with a receipt number of the form 100nn, and its total
            // is 6000, the running sum of three 2000 instalments.
            Assert.Matches(@"- 3 \| Date \| Receipt No\. \| Amount \| Total Amount \| " + System.DateTime.Today.ToString("dd-MM-yyyy") + @" \| 100\d\d \| 2000\.00 \| 6000\.00 \| CREDIT_CARD", rows);
        }

        [Fact]
        public void TermsShowTheBuiltInTextOrTheWebPage()
        {
            SignIn();
            var text = Do("tap Terms And Conditions");
            Assert.Contains("Closure Benefits", text);
            Assert.DoesNotContain("web:", text);

            // The control is changed after sign-in, and reopening Terms shows the web page instead
            // of the text.
            Control("TERMSPAGE_TYPE", "N");
            var web = Do("back", "tap Terms And Conditions");
            Assert.Contains("web: http://www.melralio.example/terms", web);
            Assert.DoesNotContain("Closure Benefits", web);
        }
    }
}

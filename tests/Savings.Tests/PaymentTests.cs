/*
 * Covers paying dues: PayDue lists the live schemes, picking one opens PayDueFor with instalment
 * boxes, Pay runs a checkout, and a receipt page follows once its wait is over. The constructor
 * sets a maintenance window that leaves payments open, and one test overrides it to block them.
 * Whether a checkout ends paid depends on the gateway: only tests that mark each new order paid
 * through OrderCreated get SUCCESS, the rest get FAILED. End checks read the account's ledger on
 * the server, holding its lock.
 */
using System.Linq;
using Xunit;

namespace Savings.Tests
{
    // J15 pay dues, J16 choose instalments, J17 pay, J18 payment status.
    public class PaymentTests : AppTest
    {
        /// <summary>
        /// Runs before each test, so every test starts outside the payment block.
        /// </summary>
        public PaymentTests() => Control("APP_MAIN_TIME", "23:59:59,00:00:00");

        /// <summary>
        /// Signs in and returns the PayDueFor screen for GOLD11-1001.
        /// </summary>
        string Dues()
        {
            SignIn();
            return Do("tap PayDue", "tap GOLD11-1001");
        }

        [Fact]
        public void PayDueListsTheLiveSchemesWithTheirStatus()
        {
            SignIn();
            var list = Do("tap PayDue");
            // Each row ends with the scheme's state: payable, already paid, or waiting for
            // authorization.
            Assert.Contains("Swarna Nidhi 11 | 2000 | Priya Raman | Click to Pay", list);
            Assert.Contains("Velli Sembu 6 | 1000 | Priya Raman | Already Paid", list);
            Assert.Contains("Swarna Nidhi 11 | 1000 | Priya Raman | Authorization Pending", list);
            Assert.Contains("== PayDueFor", Do("tap GOLD11-1001"));
        }

        [Fact]
        public void ASchemeWithoutAWeightLedgerFlagIsListedAsAnAmountLedger()
        {
            // With WEIGHTLEDGER cleared on every scheme, both PayDue and Ledger must still list
            // the scheme, and Ledger shows it as View Details.
            lock (Server.Data) foreach (var scheme in Server.Data.Schemes) scheme.WEIGHTLEDGER = null;
            SignIn();
            Assert.Contains("Swarna Nidhi 11 | 2000 | Priya Raman | Click to Pay", Do("tap PayDue"));
            Assert.Contains("Swarna Nidhi 11 | View Details | Priya Raman", Do("back", "tap Ledger"));
        }

        [Fact]
        public void AFailingServerIsAskedAgainAfterAPauseOrOnceTheAlertIsAnswered()
        {
            SignIn();
            var link = Break("PayDue/GetLiveSchemes", "PayDue/GetallMissingData");
            // A failing scheme list shows a toast and asks once; it then asks again by itself
            // after a pause, shown by the second request within the 4000 ms wait.
            Assert.Contains("toast: Please Wait! We are fetching your Details", Do("tap PayDue"));
            Assert.Equal(1, link.Asked("PayDue/GetLiveSchemes"));
            link.Failing = new[] { "PayDue/GetallMissingData" };
            Assert.Contains("GOLD11-1001", Do("wait 4000"));
            Assert.Equal(2, link.Asked("PayDue/GetLiveSchemes"));

            // A failing instalment request instead shows an alert, and it is asked again only
            // after the alert is answered.
            Assert.Contains("This takes longer than Usual", Do("tap GOLD11-1001"));
            Assert.Equal(1, link.Asked("PayDue/GetallMissingData"));
            link.Failing = new string[0];
            Assert.Contains("Advance | Month | Amount | 3 |", Do("answer Ok"));
            Assert.Equal(2, link.Asked("PayDue/GetallMissingData"));

            // A dropped connection gives "Something Went Wrong." rather than the retry alert.
            link.Dropping = new[] { "PayDue/GetallMissingData" };
            Assert.Contains("Something Went Wrong.", Do("back", "tap GOLD11-1001"));
        }

        [Fact]
        public void PayDueRefusesPaidMaturedPendingAndUnverifiedSchemes()
        {
            SignIn();
            Do("tap PayDue");
            // Each refused scheme shows its own alert, and each alert is answered before the next
            // tap.
            Assert.Contains("This Month Already Paid", Do("tap SILVER6-1002"));
            Assert.Contains("Already Paid Or Matured Scheme", Do("answer Ok", "tap GOLD12A-1003"));
            Assert.Contains("Authorized Pending", Do("answer Ok", "tap Authorization Pending"));
            Assert.Contains("Your Previous Payment Not Verified Kindly Wait for Sometime", Do("answer Ok", "tap GOLD12A-1005"));
        }

        [Fact]
        public void InstalmentsAreTickedInOrderAndAddUp()
        {
            Dues();
            // Ticking instalment 4 before 3 is refused, so instalments are ticked from the current
            // one upward.
            Assert.Contains("Select Current Installment", Do("check 4"));
            var ticked = Do("answer OK", "check 3", "check 4");
            // Two instalments of 2000 each make a payable amount of 4000.
            Assert.Contains("Selected\n2\nPayable Amount\n4000", ticked);
            // Pay with no payment type chosen is refused.
            Assert.Contains("Please Select Payment type", Do("tap Pay"));
            // Unticking 4 leaves one instalment and 2000.
            Assert.Contains("Selected\n1\nPayable Amount\n2000", Do("answer OK", "check 4"));
        }

        [Fact]
        public void PaymentsAreBlockedInsideTheMaintenanceWindow()
        {
            // A window from 00:00:00 to 23:59:59 blocks payments all day, and Pay shows the
            // PAYMENTBLOCK_ALERT text and stays on PayDueFor.
            Control("APP_MAIN_TIME", "00:00:00,23:59:59");
            Control("PAYMENTBLOCK_ALERT", "Payments resume at 6 am.");
            Dues();
            var blocked = Do("check 3", "tap Others", "tap Pay");
            Assert.Contains("** alert: Notification / Payments resume at 6 am.", blocked);
            Assert.Contains("== PayDueFor", blocked);
        }

        [Fact]
        public void AnUnpaidCheckoutIsRecordedAsFailedAndShowsTheReceipt()
        {
            Dues();
            // Nothing marks this order paid, so the checkout ends failed with the Failed
            // animation, and the receipt appears after the wait.
            var paying = Do("check 3", "check 4", "tap Others", "tap Pay");
            Assert.Contains("(animation: Failed.json)", paying);
            var receipt = Do("wait 2500");
            Assert.Contains("== ReceiptPage", receipt);
            Assert.Contains("Status\nFAILED", receipt);
            Assert.Contains("Amount\n4000", receipt);
            Assert.Contains("Advance(s)\n3,4", receipt);
            Assert.Contains("== detail ==", Do("back"));
            // The failed payment adds no ledger rows, so the account keeps its two.
            lock (Server.Data) Assert.Equal(2, Server.Data.FindAccount("GOLD11-1001", out _).Ledger.Count);
        }

        [Fact]
        public void APaidCheckoutGivesReceiptsAndMarksTheInstalmentsPaid()
        {
            Gateway.OrderCreated += order => Gateway.MarkPaid(order);
            Dues();
            Do("check 3", "check 4", "tap Others", "tap Pay");
            var receipt = Do("wait 2500");
            Assert.Contains("Status\nSUCCESS", receipt);
            Assert.Matches("Receipt No\n100[0-9][0-9]\n", receipt);
            Assert.Contains("Advance(s)\n3,4", receipt);

            var list = Do("back", "tap PayDue");
            // The account now shows 4 paid instalments worth 8000, which is 4 × 2000.
            Assert.Contains("GOLD11-1001 | 4 | 8000", list);
            lock (Server.Data) Assert.Equal(new[] { 1, 2, 3, 4 }, Server.Data.FindAccount("GOLD11-1001", out _).Ledger.Select(r => r.INSTALLMENT).OrderBy(i => i));
        }

        [Fact]
        public void UpiWithoutAUpiAppIsRecordedAsFailedAndBothShowInTheStatusTab()
        {
            Dues();
            // The first payment, through Others, ends failed; then instalment 3 is tried again
            // through UPI, which the phone cannot complete, so it fails too.
            Do("check 3", "tap Others", "tap Pay", "wait 2500", "back");
            Do("tap PayDue", "tap GOLD11-1001", "check 3", "tap UPI", "tap Pay");
            var receipt = Do("wait 2500");
            Assert.Contains("Status\nFAILED", receipt);
            Assert.Contains("Payment Mode\nUPI", receipt);

            var status = Do("back", "tap PayDue", "tap TRANVIEW");
            // The TRANVIEW tab must list both failed attempts for instalment 3; lines containing
            // SAVSEED are left out of the count, so exactly two matching lines remain.
            Assert.Equal(2, status.Split('\n').Count(l => l.Contains("GOLD11-1001 | 3 | SAV") && !l.Contains("SAVSEED") && l.EndsWith("FAILED")));
        }
    }
}

/*
 * Checks the screens reachable from the launch screen without signing in (rate chart, branch map,
 * More, contact us) and the notification list, which needs a member. Server soft controls set with
 * Control change what these screens show. Icon buttons are tapped by the escaped text of their
 * glyph, which the phone matches as it stands. Links, calls and mails never leave the phone: each
 * opened URI shows as a "phone opened:" line, in the order of the taps.
 */
using Xunit;

namespace Savings.Tests
{
    // J07 rate chart, J08 branch map, J09 More, J10 contact us, J11 notifications.
    public class InfoScreenTests : AppTest
    {
        [Fact]
        public void TheRateChartShowsThePageTheServerNames()
        {
            Control("RATE_URL", "rates.melralio.example/today");
            Start();
            var screen = Do("tap \\uF201");
            Assert.Contains("== RateChart", screen);
            Assert.Contains("web: http://rates.melralio.example/today", screen);
        }

        [Fact]
        public void TheMapAsksForLocationAndPinsEveryBranch()
        {
            Start();
            Do("tap \\uF3C5");
            // Denying location must leave a message and no "map:" line at all.
            var refused = Do("answer Deny");
            Assert.Contains("Map need device location permission", refused);
            Assert.DoesNotContain("map:", refused);

            // Back and reopen asks again; this time two prompts are answered in turn, OK and then
            // Allow, before the map appears.
            Do("back", "tap \\uF3C5");
            var map = Do("answer OK", "answer Allow");
            // The map centres on the first branch and pins every branch, in the order the server
            // lists them.
            Assert.Contains("map: centre 13.0418,80.2341; pins: T. Nagar Showroom (13.0418,80.2341); R.S. Puram Showroom (11.0089,76.9503); Jayanagar Showroom (12.925,77.5938)", map);
            // Tapping a city recentres the map on that branch's pin.
            Assert.Contains("map: centre 11.0089,76.9503;", Do("tap Coimbatore"));
        }

        [Fact]
        public void MoreCallsAndOpensTheCompanysLinks()
        {
            Start();
            var more = Do("tap \\uF141");
            Assert.Contains("©" + System.DateTime.Now.Year + " Melralio Jewellers.", more);
            var opened = Do("tap Call", "tap facebbok", "tap insta", "tap gmail");
            Assert.Contains("phone opened: tel:04428150000\nphone opened: https://www.facebook.com/melralio.jewellers\nphone opened: https://www.instagram.com/melralio.jewellers\nphone opened: mailto:care@melralio.example", opened);
            Assert.Contains("== ContactUs", Do("tap Address Book"));
        }

        [Fact]
        public void ContactUsListsBranchesAndFiltersThemByCityOrState()
        {
            Start();
            var branches = Do("tap \\uF141", "tap Address Book");
            Assert.Contains("Chennai |", branches);
            Assert.Contains("Bengaluru |", branches);

            // The search box filters by city regardless of case: lowercase "coimbatore" still
            // finds the Coimbatore row.
            var byCity = Do("type txtsearch coimbatore");
            Assert.Contains("Coimbatore |", byCity);
            Assert.DoesNotContain("Chennai |", byCity);

            // After Sort By State the same box filters by state, and the partial word "Tamil"
            // keeps the Chennai and Coimbatore branches while it drops Bengaluru.
            var byState = Do("pick Sort By State", "type txtsearch Tamil");
            Assert.Contains("Chennai |", byState);
            Assert.Contains("Coimbatore |", byState);
            Assert.DoesNotContain("Bengaluru |", byState);

            var option = Do("tap Coimbatore");
            Assert.Contains("-- popup ContactOption --", option);
            // The ContactOption popup's three labels open tel:, sms: and mailto: URIs for the
            // branch that was tapped.
            Assert.Contains("phone opened: tel:04222540000\nphone opened: sms:04222540000\nphone opened: mailto:rspuram@melralio.example",
                Do("tap lblcall", "tap lblmessage", "tap lblmail"));
        }

        [Fact]
        public void ContactUsListsTheCompaniesWhenTheServerSaysSo()
        {
            // With APP_CONTACTUS set to "N" the page lists companies instead of branches.
            Control("APP_CONTACTUS", "N");
            Start();
            var companies = Do("tap \\uF141", "tap Address Book");
            Assert.Contains("Melralio Gold & Diamonds", companies);
            Assert.DoesNotContain("Coimbatore |", companies);

            var option = Do("tap Melralio Gold & Diamonds");
            Assert.Contains("-- popup ContactOption --", option);
            // A company entry must open the same popup without the app reporting that it threw.
            Assert.DoesNotContain("!! the app threw", option);
        }

        [Fact]
        public void TheBellListsTheMembersNotificationsAndOpensOne()
        {
            SignIn();
            var list = Do("tap notification");
            Assert.Contains("== NotificationPage", list);
            Assert.Contains("Gold rate today", list);
            Assert.Contains("Bridal week", list);

            // Tapping a notification opens a popup that shows its full text.
            var detail = Do("tap Gold rate today");
            Assert.Contains("-- popup NotificationDet --", detail);
            Assert.Contains("22 carat gold is Rs 6525 a gram today.", detail);
        }
    }
}

/*
 * Covers the password eye and pages that no navigation in the app reaches. Show pushes such a page
 * on the phone's looper onto the main page's navigation stack and returns the rendered screen, so
 * the test opens each page directly and goes back before the next.
 */
using System;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xunit;

namespace Savings.Tests
{
    // J23 show/hide password, and the pages nothing opens, shown as the test opens them.
    public class OtherPagesTests : AppTest
    {
        [Fact]
        public void TheEyeShowsAndHidesAPassword()
        {
            Start();
            // The masked field shows one star per character here, six for six letters, and each
            // eye tap flips between masked and plain.
            Assert.Contains("[Password: ******] (eye: hidden)", Do("type Password secret"));
            Assert.Contains("[Password: secret] (eye: shown)", Do("eye Password"));
            Assert.Contains("[Password: ******] (eye: hidden)", Do("eye Password"));
        }

        /// <summary>
        /// The page is built inside the looper call, and PushAsync is started but not awaited
        /// before the screen is read.
        /// </summary>
        string Show(Func<Page> page)
        {
            Phone.Phone.Looper.Invoke(() => { Application.Current.MainPage.Navigation.PushAsync(page()); });
            return Phone.Screen();
        }

        [Fact]
        public void PagesThatLoadServerDataListIt()
        {
            SignIn();
            var offers = Show(() => new Savings.Forms.Offers());
            Assert.Contains("(image https://images.melralio.example/offers/bridal.jpg)", offers);
            Assert.Contains("(image https://images.melralio.example/offers/scheme.jpg)", offers);

            Do("back");
            Assert.Contains("web: http://www.melralio.example/privileged", Show(() => new Savings.Forms.Privileged()));

            Do("back");
            var map = Show(() => new Savings.MapDemo());
            Assert.Contains("pins: T. Nagar Showroom (13.0418,80.2341); R.S. Puram Showroom (11.0089,76.9503); Jayanagar Showroom (12.925,77.5938)", map);

            Do("back");
            // CustomerContact is a popup, so it is pushed through PopupNavigation rather than
            // Show.
            Phone.Phone.Looper.Invoke(() => { PopupNavigation.Instance.PushAsync(new Savings.Forms.CustomerContact()); });
            var contact = Phone.Screen();
            // Each contact value follows its escaped icon line, phone first and then mail.
            Assert.Contains("-- popup CustomerContact --\n\\uF095\n9840012345\n\\uF658\ncare@melralio.example", contact);
        }
    }
}

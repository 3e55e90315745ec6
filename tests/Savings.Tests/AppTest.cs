using System;
using System.Collections.Generic;
using System.IO;
using DeviceStandIn;
using PaymentGateway;
using SavingsApi;
using Xunit;

namespace Savings.Tests
{
    /// <summary>
    /// The app on a fresh phone, as ./start joins it: the server and gateway stand-ins on free
    /// loopback ports, then the phone launches the app from the launcher.
    /// </summary>
    public abstract class AppTest : IDisposable
    {
        protected readonly SavingsApiServer Server = SavingsApiServer.Start("http://127.0.0.1:0");
        protected readonly PaymentGatewayServer Gateway = PaymentGatewayServer.Start("http://127.0.0.1:0");
        protected readonly string DataFolder = Path.Combine(Path.GetTempPath(), "phone-" + Guid.NewGuid().ToString("N"));
        protected Session Phone;
        readonly List<FlakyLink> links = new List<FlakyLink>();

        protected AppTest()
        {
            Environment.SetEnvironmentVariable("SAVINGS_API_URL", Server.Url);
            Environment.SetEnvironmentVariable("PAYMENTS_API_URL", Gateway.Url);
            Environment.SetEnvironmentVariable("DEVICE_HOSTS", "test.payments.example=" + Gateway.Url + ",www.payments.example=" + Gateway.Url);
        }

        protected void Control(string name, string value)
        {
            lock (Server.Data) Server.Data.SoftControls[name] = value;
        }

        /// <summary>Starts the app on this test's phone; a second start is the same phone again.</summary>
        protected string Start(bool fromNotification = false)
        {
            Phone?.Quit();
            Phone = Session.Start(DataFolder, fromNotification);
            return Phone.Screen();
        }

        /// <summary>Runs the commands, failing on one the phone refuses, and answers the screen.</summary>
        protected string Do(params string[] commands)
        {
            foreach (var command in commands)
            {
                var output = Phone.Run(command);
                Assert.False(output.StartsWith("error:"), command + " → " + output);
            }
            return Phone.Screen();
        }

        /// <summary>Puts a bad link between the server and the pages opened from now on.</summary>
        protected FlakyLink Break(params string[] failing)
        {
            var link = new FlakyLink(Server.Url, failing);
            links.Add(link);
            Environment.SetEnvironmentVariable("SAVINGS_API_URL", link.Url);
            return link;
        }

        protected string SignIn(string user = "9876543210", string password = "Gold@2024")
        {
            Start();
            if (Phone.Phone.FingerPrompt != null) Do("back");
            return Do("type Mobile/Email " + user, "type Password " + password, "tap Sign In");
        }

        public void Dispose()
        {
            Phone?.Quit();
            links.ForEach(l => l.Dispose());
            Server.Dispose();
            Gateway.Dispose();
        }
    }
}

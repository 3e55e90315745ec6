// Stand-in for the host around the phone: a console program that switches the phone on,
// launches the app as Android does, and reads the person's commands from standard input, one a
// line (see the README's "Start" section). It prints each command after "> " and what it shows.
using System;

namespace DeviceStandIn
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            var session = Session.Start(fromNotification: Array.IndexOf(args, "--notification") >= 0);
            Console.WriteLine("phone on; the app is running. Commands: screen, type, tap, check, pick, eye, answer, menu, back, finger, network, wait, quit");
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                if (line.Trim().Length == 0) continue;
                Console.WriteLine("> " + line.Trim());
                var output = session.Run(line);
                if (output.Length > 0) Console.WriteLine(output);
                if (line.Trim() == "quit") return 0;
            }
            session.Quit();
            return 0;
        }
    }
}

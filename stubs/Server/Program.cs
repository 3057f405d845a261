// Stand-in for the game's server: the command that runs it (settings from arguments or environment, Ctrl-C stops it).
using System;
using System.Globalization;
using System.Threading;

namespace TELNELIN.Server
{
    static class Program
    {
        static string Setting(string[] args, string option, string variable, string fallback)
        {
            int i = Array.IndexOf(args, option);
            return i >= 0 && i + 1 < args.Length ? args[i + 1] : Environment.GetEnvironmentVariable(variable) ?? fallback;
        }

        static void Main(string[] args)
        {
            int port = int.Parse(Setting(args, "--port", "TELNELIN_SERVER_PORT", "8080"), CultureInfo.InvariantCulture);
            string minimumClientVersion = Setting(args, "--min-version", "TELNELIN_MIN_CLIENT_VERSION", "1.0.0");
            bool purchaseValidation = bool.Parse(Setting(args, "--purchase-validation", "TELNELIN_PURCHASE_VALIDATION", "false"));
            using (ServerStandIn server = new ServerStandIn(port, minimumClientVersion, purchaseValidation))
            using (ManualResetEventSlim stop = new ManualResetEventSlim())
            {
                Console.CancelKeyPress += (sender, e) => { e.Cancel = true; stop.Set(); };
                server.log = Console.WriteLine;
                server.Start();
                Console.WriteLine("TELNELIN server stand-in listening on http://127.0.0.1:" + port + "/api");
                stop.Wait();
            }
        }
    }
}

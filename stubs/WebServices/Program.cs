// Stand-in for the hosts of the app's web services: command-line entry point of the stand-in server.
using System;
using System.IO;
using Microsoft.AspNetCore.Builder;

namespace StandIn.WebServices
{
    internal static class Program
    {
        private const string Usage =
            "Usage: WebServices [--urls http://127.0.0.1:PORT] [--data FOLDER] [--events FILE]\n" +
            "  --urls    address to listen on, 127.0.0.1 only (default " + Server.DefaultUrl + ")\n" +
            "  --data    folder with zipcodes.csv, professionals.json, events.json (default: data beside the program)\n" +
            "  --events  event locations file served at /events (default: DATA/events.json)";

        public static int Main(string[] args)
        {
            string url = Server.DefaultUrl;
            string dataFolder = null;
            string eventsFile = null;

            for (int i = 0; i < args.Length; i++)
            {
                string name = args[i];
                string value = null;
                int eq = name.IndexOf('=');
                if (name.StartsWith("--", StringComparison.Ordinal) && eq > 0)
                {
                    value = name.Substring(eq + 1);
                    name = name.Substring(0, eq);
                }

                if (name == "--help" || name == "-h")
                {
                    Console.WriteLine(Usage);
                    return 0;
                }

                if (name != "--urls" && name != "--data" && name != "--events")
                {
                    Console.Error.WriteLine("Unknown argument: " + args[i]);
                    Console.Error.WriteLine(Usage);
                    return 2;
                }

                if (value == null)
                {
                    if (i + 1 >= args.Length)
                    {
                        Console.Error.WriteLine("Missing value for " + name);
                        Console.Error.WriteLine(Usage);
                        return 2;
                    }
                    value = args[++i];
                }

                // Only one address is kept, and Build later checks that it is 127.0.0.1. ASP.NET
                // Core's own --urls setting takes a semicolon-separated list.
                if (name == "--urls") url = value;
                else if (name == "--data") dataFolder = value;
                else eventsFile = value;
            }

            WebApplication app;
            try
            {
                app = Server.Build(url, dataFolder, eventsFile);
            }
            catch (Exception e) when (e is ArgumentException || e is IOException || e is FormatException)
            {
                Console.Error.WriteLine(e.Message);
                return 2;
            }

            app.Run();
            return 0;
        }
    }
}

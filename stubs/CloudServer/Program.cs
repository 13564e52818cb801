// Stand-in for the cloud server of DMSi (sign-in service and STOMP broker, see CloudServer.cs): the
// console program that runs it on 127.0.0.1 until Ctrl+C.
using System;
using System.Collections.Generic;
using System.Threading;

namespace CloudStandIn
{
    public static class Program
    {
        /// <summary>
        /// CloudServer.exe [--port 8090] [--user NAME:PASSWORD]… [--access-code CODE:USER]… [--country AU]
        /// [--company TOPIC:NAME]…; without --user, --access-code or --company: user demo:demo, access code
        /// DEMO-ACCESS-CODE for demo, company demo:Demo Company.
        /// </summary>
        public static int Main(string[] args)
        {
            var server = new CloudServer(8090);
            try
            {
                for (var i = 0; i < args.Length; i++)
                {
                    var value = i + 1 < args.Length ? args[i + 1] : throw new ArgumentException("Missing value of " + args[i]);
                    var pair = value.Split(new[] { ':' }, 2);
                    switch (args[i++])
                    {
                        case "--port":
                            server.Port = int.Parse(value);
                            break;
                        case "--user":
                            server.Users[pair[0]] = pair[1];
                            break;
                        case "--access-code":
                            server.AccessCodes[pair[0]] = pair[1];
                            break;
                        case "--country":
                            server.Country = value;
                            break;
                        case "--company":
                            server.Companies.Add(new KeyValuePair<string, string>(pair[0], pair[1]));
                            break;
                        default:
                            throw new ArgumentException("Unknown option " + args[i - 1]);
                    }
                }
            }
            catch (Exception exc) when (exc is ArgumentException || exc is FormatException || exc is IndexOutOfRangeException)
            {
                Console.Error.WriteLine(exc.Message);
                Console.Error.WriteLine("Usage: CloudServer.exe [--port 8090] [--user NAME:PASSWORD]... [--access-code CODE:USER]... [--country AU] [--company TOPIC:NAME]...");
                return 2;
            }

            if (server.Users.Count == 0 && server.AccessCodes.Count == 0)
            {
                server.Users["demo"] = "demo";
                server.AccessCodes["DEMO-ACCESS-CODE"] = "demo";
            }

            if (server.Companies.Count == 0)
            {
                server.Companies.Add(new KeyValuePair<string, string>("demo", "Demo Company"));
            }

            server.Logged += line => Console.WriteLine(DateTime.Now.ToString("HH:mm:ss.fff ") + line);
            server.Start();
            Console.WriteLine($"Settings for DMSi: ZENNETRAAuthUrl=http://127.0.0.1:{server.Port}{CloudServer.AuthBasePath}  WebSocketServerUrl=ws://127.0.0.1:{server.Port}/{{REGION}}/websocket");

            var stop = new ManualResetEventSlim();
            Console.CancelKeyPress += (sender, e) =>
            {
                e.Cancel = true;
                stop.Set();
            };
            stop.Wait();
            server.Stop();
            return 0;
        }
    }
}

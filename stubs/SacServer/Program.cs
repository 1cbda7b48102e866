/*
 * Stands in for the SAC (SOGEI) certificate service, which can't be reached here. Starts the SOAP
 * endpoint of SacServer.cs on 127.0.0.1: SacServer [port] [private key PEM] [users JSON]; the
 * defaults are port 8095 and sac_key.pem and users.json beside the program.
 */
using System;
using System.IO;

static class Program
{
    static int Main(string[] args)
    {
        int port = args.Length > 0 ? int.Parse(args[0]) : 8095;
        string keyPath = args.Length > 1 ? args[1] : Path.Combine(AppContext.BaseDirectory, "sac_key.pem");
        string usersPath = args.Length > 2 ? args[2] : Path.Combine(AppContext.BaseDirectory, "users.json");
        using (var server = SacServer.Start(port, keyPath, usersPath))
        {
            Console.WriteLine("SAC stand-in listening on " + server.Url + " (Enter to stop)");
            Console.ReadLine();
        }
        return 0;
    }
}

// Stand-in for the SAC (SOGEI) certificate service, run alone: starts the SOAP endpoint
// (SacServer.cs) on 127.0.0.1.
// Usage: dotnet run --project stubs/SacServer -- [--port 8082] [--key stubs/SacServer/sac_key.pem] [--users stubs/SacServer/users.json] [--state FILE]
// With --state, the certificates received are kept in FILE across runs.
using System;
using System.Threading;

static class Program
{
    static int Main(string[] args)
    {
        var port = 8082;
        var key = SacServer.DefaultKeyPath;
        var users = SacServer.DefaultUsersPath;
        string state = null;
        for (var i = 0; i + 1 < args.Length; i += 2)
        {
            if (args[i] == "--port")
                port = int.Parse(args[i + 1]);
            else if (args[i] == "--key")
                key = args[i + 1];
            else if (args[i] == "--users")
                users = args[i + 1];
            else if (args[i] == "--state")
                state = args[i + 1];
        }
        using var server = SacServer.Start(port, key, users, state);
        Console.WriteLine($"SAC stand-in listening on {server.Url} (users {users}); Ctrl+C to stop");
        var stop = new ManualResetEventSlim();
        Console.CancelKeyPress += (s, e) => { e.Cancel = true; stop.Set(); };
        stop.Wait();
        return 0;
    }
}

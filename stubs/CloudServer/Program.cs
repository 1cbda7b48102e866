// Stand-in for the cyriLia cloud, run alone: starts the server (CloudServer.cs) on 127.0.0.1.
// Usage: dotnet run --project stubs/CloudServer -- [--port 8081] [--seed stubs/CloudServer/seed.json] [--state FILE]
// With --state, access tokens and posted entries are kept in FILE across runs.
using System;
using System.Threading;

static class Program
{
    static int Main(string[] args)
    {
        var port = 8081;
        var seed = CloudServer.Cloud.DefaultSeedPath;
        string state = null;
        for (var i = 0; i + 1 < args.Length; i += 2)
        {
            if (args[i] == "--port")
                port = int.Parse(args[i + 1]);
            else if (args[i] == "--seed")
                seed = args[i + 1];
            else if (args[i] == "--state")
                state = args[i + 1];
        }
        using var cloud = CloudServer.Cloud.Start(port, seed, state);
        Console.WriteLine($"cyriLia cloud stand-in listening on {cloud.Url} (seed {seed}); Ctrl+C to stop");
        var stop = new ManualResetEventSlim();
        Console.CancelKeyPress += (s, e) => { e.Cancel = true; stop.Set(); };
        stop.Wait();
        return 0;
    }
}

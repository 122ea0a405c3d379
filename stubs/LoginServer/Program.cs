// Stand-in for the game's login server, as a console program:
//   dotnet run --project stubs/LoginServer -- PORT
// listens on 127.0.0.1:PORT (a free one below 32768 when PORT is 0 or missing) until Ctrl+C.
using System;
using System.Threading;

public static class Program
{
    public static int Main(string[] args)
    {
        int port = 0;
        if (args.Length > 0 && !int.TryParse(args[0], out port))
        {
            Console.Error.WriteLine("usage: LoginServer PORT");
            return 1;
        }
        LoginServer server = new LoginServer();
        server.LoginReceived += rec => Console.WriteLine("login " + rec);
        server.Start(port);
        Console.WriteLine("LoginServer listening on 127.0.0.1:" + server.Port);

        ManualResetEventSlim done = new ManualResetEventSlim();
        Console.CancelKeyPress += (s, e) => { e.Cancel = true; done.Set(); };
        done.Wait();
        server.Stop();
        return 0;
    }
}

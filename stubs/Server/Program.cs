// Stand-in for the game server and the update server, as a console program: `Server FOLDER PORT` serves FOLDER on
// 127.0.0.1:PORT until it is stopped.
using System;
using System.Threading;

public static class Program
{
    public static void Main(string[] args)
    {
        FileServer server = new FileServer();
        server.served += Console.WriteLine;
        server.Start(args[0], int.Parse(args[1]));
        Console.WriteLine("serving " + args[0] + " on http://127.0.0.1:" + args[1]);
        Thread.Sleep(Timeout.Infinite);
    }
}

// A plain stand-in for the game's server: dotnet run --project stubs/SmartFoxServer -- [port]
using System;
using System.Threading;

namespace SmartFoxServer
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            var server = new GameServer(args.Length > 0 ? int.Parse(args[0]) : 9933);
            server.Start();
            Console.WriteLine("Game server stand-in on 127.0.0.1:" + server.Port + ", zone " + GameServer.Zone);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}

// Stand-in for the game's server: the console start (options --port N, --operate-time MS).
using System;
using System.Threading;

namespace GameServer
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            int port = 8000;
            int operateTime = 30000;
            for (int i = 0; i + 1 < args.Length; i++)
            {
                if (args[i] == "--port")
                {
                    port = int.Parse(args[i + 1]);
                }
                else if (args[i] == "--operate-time")
                {
                    operateTime = int.Parse(args[i + 1]);
                }
            }
            new Server(operateTime).Start(port);
            Console.WriteLine("GameServer listening on 127.0.0.1:" + port);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
